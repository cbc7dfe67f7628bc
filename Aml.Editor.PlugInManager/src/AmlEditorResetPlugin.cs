/*
 * A plug-in whose only state is IsActive. Its Activate and Terminate relay commands both call
 * SetActive, which sets the flag and then raises PluginActivated or PluginTerminated. Each command
 * can execute only in the opposite state. The file-path, selection and publish notifications do
 * nothing.
 */
using System;
using System.Collections.Generic;
using Aml.Editor.Plugin.Contracts;
using Aml.Engine.CAEX;

namespace Aml.Editor.PlugInManager
{
    /// <summary>
    /// The default plug-in that the manager always lists, mainly for testing it: it only switches
    /// between active and terminated.
    /// </summary>
    public class AmlEditorResetPlugin : IAMLEditorPlugin
    {
        public AmlEditorResetPlugin()
        {
            // The CanExecute predicate !IsActive offers Activate only while the plug-in is
            // inactive; Terminate has the reverse predicate.
            this.ActivatePlugin = new PluginCommand { Command = new RelayCommand<object>(p => this.SetActive(true), p => !this.IsActive), CommandName = "Activate" };
            this.TerminatePlugin = new PluginCommand { Command = new RelayCommand<object>(p => this.SetActive(false), p => this.IsActive), CommandName = "Terminate" };
            this.Commands = new List<PluginCommand> { this.ActivatePlugin, this.TerminatePlugin };
        }

        public string DisplayName => "AutomationML Editor Reset";
        public List<PluginCommand> Commands { get; }
        public PluginCommand ActivatePlugin { get; }
        public PluginCommand TerminatePlugin { get; }
        public bool IsActive { get; private set; }
        public bool IsAutoActive { get; set; }
        public bool IsReactive => false;
        public bool IsReadonly => true;
        public string PackageName => "Aml.Editor.PlugInManager";

        public event EventHandler PluginActivated;
        public event EventHandler PluginTerminated;

        public void ChangeAMLFilePath(string amlFilePath)
        {
        }

        public void ChangeSelectedObject(CAEXBasicObject selectedObject)
        {
        }

        /// <summary>
        /// Any command other than Activate goes to Terminate; the file path is passed as the
        /// parameter, but both lambdas ignore it.
        /// </summary>
        public void ExecuteCommand(PluginCommandsEnum command, string amlFilePath)
        {
            (command == PluginCommandsEnum.Activate ? this.ActivatePlugin : this.TerminatePlugin).Command.Execute(amlFilePath);
        }

        public void PublishAutomationMLFileAndObject(string amlFilePath, CAEXBasicObject selectedObject)
        {
        }

        private void SetActive(bool active)
        {
            // The flag is set before the event is raised, so handlers read the new state.
            this.IsActive = active;
            (active ? this.PluginActivated : this.PluginTerminated)?.Invoke(this, EventArgs.Empty);
        }
    }
}
