// Stand-in for the editor program (the host program, not rebuilt): the host of the editor's API
// for plug-ins, the document it has open and the answers it gives to the commands of the IPC channel.
using System;
using System.Linq;
using System.Xml.Linq;
using AML.Editor.API;
using AML.Editor.API.Commanding;
using AML.Editor.IPC;

namespace AMLEditor
{
    public class EditorHost
    {
        XDocument document;
        string openError;

        public AML.Editor.API.AMLEditor Editor { get; }

        public EditorHost()
        {
            Editor = new AML.Editor.API.AMLEditor();
            var section = Editor.Settings.AddSection("AMLEditor");
            section.AddSetting("Program", Environment.ProcessPath);
            section.AddSetting("WorkingDirectory", Environment.CurrentDirectory);
            AML.Editor.API.AMLEditor.CommandInvocation += OnCommandInvocation;
            Editor.ActiveDocumentChanged += (s, e) => Console.WriteLine("ActiveDocumentChanged: " + e.ActiveDocument?.FilePath);
            Editor.CommandExecuted += (s, e) => Console.WriteLine("CommandExecuted: " + e.Comand + " " + e.CommandArgument);
        }

        public void Open(string filePath)
        {
            Editor.OpenAMLDocument(filePath);
        }

        void OnCommandInvocation(object sender, CommandExecutionEventArgs e)
        {
            // The event is static: only the editor the request was raised on carries it out.
            if (sender != Editor || !(e is AMLEditorCommandExecutedEventArgs request)) return;
            if (Editor.CancelExecution(new AMLEditorCommandExecutingEventArgs(request.Comand, request.CommandArgument, Editor.ActiveDocument)))
            {
                openError = request.Comand + " was cancelled";
                return;
            }
            AMLDocument opened = null;
            if (request.Comand == AMLEditorComandType.OpenDocument)
            {
                string filePath = (string)request.CommandArgument;
                try
                {
                    document = XDocument.Load(filePath);
                }
                catch (Exception ex)
                {
                    openError = ex.Message;
                    return;
                }
                opened = new AMLDocument(filePath);
            }
            else
            {
                document = null;
            }
            openError = null;
            Editor.ActiveDocument = opened;
            request.Document = opened;
            Editor.EndExecution(request);
        }

        public ResponseMessage Answer(EditorCommand command)
        {
            var response = new ResponseMessage { Command = command };
            response.ErrorMessage = Check(command);
            response.Success = response.ErrorMessage == null;
            return response;
        }

        // Returns null when the command can be carried out on the open file, else the reason.
        string Check(EditorCommand command)
        {
            string argument = command.Arguments ?? string.Empty;
            switch (command.CommandType)
            {
                case EditorComandEnum.OpenDocumentCommand:
                    Open(argument);
                    return openError;
                case EditorComandEnum.LoadChangedFilesAlways:
                    return null;
            }
            if (document == null) return openError ?? "No document is open";
            switch (command.CommandType)
            {
                case EditorComandEnum.ExpandByIDCommand:
                case EditorComandEnum.SelectByIdCommand:
                    return document.Descendants().Any(e => (string)e.Attribute("ID") == argument)
                        ? null : "No element with ID " + argument;
                case EditorComandEnum.SetActiveHierarchyCommand:
                    return document.Root.Elements().Any(e => e.Name.LocalName == "InstanceHierarchy" && (string)e.Attribute("Name") == argument)
                        ? null : "No instance hierarchy named " + argument;
                default:
                    var found = new[] { document.Root }.AsEnumerable();
                    foreach (string name in argument.Split('/'))
                        found = found.Elements().Where(e => (string)e.Attribute("Name") == name);
                    return found.Any() ? null : "No element at path " + argument;
            }
        }
    }
}
