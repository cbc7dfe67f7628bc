// Stand-in for the maker's WPF base for plug-in views, which may not be fetched: a UserControl
// that is an editor view, with its Activate and Terminate commands.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Aml.Editor.Plugin.Contracts;
using Aml.Engine.CAEX;

namespace Aml.Editor.Plugin.WPFBase
{
    /// <summary>
    /// The base of a plug-in view.
    /// </summary>
    public abstract class PluginControlBase : UserControl, IAMLEditorView
    {
        protected PluginControlBase()
        {
            ActivatePlugin = new PluginCommand { Command = new RelayCommand<object>(ActivateCommandExecute, ActivateCommandCanExecute), CommandName = "Activate" };
            TerminatePlugin = new PluginCommand { Command = new RelayCommand<object>(TerminateCommandExecute, TerminateCommandCanExecute), CommandName = "Terminate" };
            Commands = new List<PluginCommand> { ActivatePlugin, TerminatePlugin };
        }

        public PluginCommand ActivatePlugin { get; }
        public PluginCommand TerminatePlugin { get; }
        public List<PluginCommand> Commands { get; }
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        public bool IsAutoActive { get; set; }
        public ImageSource PaneImage { get; set; }
        public virtual bool CanClose => true;
        public abstract DockPositionEnum InitialDockPosition { get; }
        public abstract bool IsReactive { get; protected set; }
        public abstract bool IsReadonly { get; protected set; }
        public abstract string PackageName { get; }

        public event EventHandler PluginActivated;
        public event EventHandler PluginTerminated;

        public abstract void ChangeAMLFilePath(string amlFilePath);
        public abstract void ChangeSelectedObject(CAEXBasicObject selectedObject);
        public abstract void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject);

        public void ExecuteCommand(PluginCommandsEnum command, string amlFilePath)
        {
            var pluginCommand = command == PluginCommandsEnum.Activate ? ActivatePlugin : TerminatePlugin;
            pluginCommand.Command.Execute(amlFilePath);
        }

        protected virtual bool ActivateCommandCanExecute(object parameter) => !IsActive;

        protected virtual void ActivateCommandExecute(object parameter)
        {
            IsActive = true;
            PluginActivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A view can be terminated while it can close.
        /// </summary>
        protected virtual bool TerminateCommandCanExecute(object parameter) => CanClose;

        protected virtual void TerminateCommandExecute(object parameter)
        {
            IsActive = false;
            PluginTerminated?.Invoke(this, EventArgs.Empty);
        }
    }
}
