// Stand-in for the editor program (the host program, not rebuilt): the document it has open and
// the answers it gives to the commands of 001's channel.
using System;
using System.Linq;
using System.Xml.Linq;
using AML.Editor.IPC;

namespace AMLEditor
{
    public class EditorHost
    {
        XDocument document;
        string openError;

        public void Open(string filePath)
        {
            try
            {
                document = XDocument.Load(filePath);
                openError = null;
            }
            catch (Exception e)
            {
                openError = e.Message;
            }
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
