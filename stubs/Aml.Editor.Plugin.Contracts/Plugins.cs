// Stand-in for the maker's plug-in contract, which may not be fetched: the interfaces that the
// editor's plug-ins implement, with the members their callers use.
using System;
using System.Collections.Generic;
using System.IO;
using Aml.Engine.CAEX;

namespace Aml.Editor.Plugin.Contracts
{
    /// <summary>
    /// A plug-in of the editor.
    /// </summary>
    public interface IAMLEditorPlugin
    {
        string DisplayName { get; }
        List<PluginCommand> Commands { get; }
        PluginCommand ActivatePlugin { get; }
        PluginCommand TerminatePlugin { get; }
        bool IsActive { get; }
        bool IsAutoActive { get; set; }
        bool IsReactive { get; }
        bool IsReadonly { get; }
        string PackageName { get; }
        void ChangeAMLFilePath(string amlFilePath);
        void ChangeSelectedObject(CAEXBasicObject selectedObject);
        void ExecuteCommand(PluginCommandsEnum command, string amlFilePath);
        void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject);
        event EventHandler PluginActivated;
        event EventHandler PluginTerminated;
    }

    /// <summary>
    /// A plug-in that the editor shows as a pane.
    /// </summary>
    public interface IAMLEditorView : IAMLEditorPlugin
    {
        bool CanClose { get; }
        DockPositionEnum InitialDockPosition { get; }
    }

    /// <summary>
    /// A plug-in that holds views and announces each one it adds.
    /// </summary>
    public interface IAMLEditorViewCollection : IAMLEditorPlugin, IList<IAMLEditorView>
    {
        event EventHandler<IAMLEditorView> ViewAdded;
    }

    /// <summary>
    /// A plug-in that views documents referenced from AutomationML objects.
    /// </summary>
    public interface IAMLEditorExternalsPlugin : IAMLEditorPlugin
    {
        bool IsExternalsViewer { get; }
        string MIMEType { get; }
        void ViewExternal(RefURIAttributeType attribute, string filePath);
        void ViewExternal(RefURIAttributeType attribute, Stream memoryStream);
    }

    /// <summary>
    /// The metadata a plug-in exports with MEF.
    /// </summary>
    public interface IAMLEditorPluginMetadata
    {
        string DisplayName { get; }
        string Author { get; }
        string Description { get; }
    }

    /// <summary>
    /// The commands the editor sends a plug-in.
    /// </summary>
    public enum PluginCommandsEnum
    {
        Activate,
        Terminate
    }

    /// <summary>
    /// Where the editor docks a view first.
    /// </summary>
    public enum DockPositionEnum
    {
        Center
    }
}
