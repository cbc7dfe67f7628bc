/*
 * Drives the editor's open and close commands and checks the events they raise, in which order,
 * and with which documents. It also checks that a cancelled command does nothing, and that
 * settings are read by section and then by key. Each test writes its own temporary AML file, so
 * the tests share no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AMLEditor;
using Xunit;

namespace AML.Editor.API.Tests
{
    public class AMLEditorTests
    {
        static string NewFile()
        {
            // A new GUID name gives each call its own file in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".aml");
            // A bare CAEX root element is enough for the editor to open the file as a document.
            File.WriteAllText(file, "<CAEXFile xmlns='http://www.dke.de/CAEX'/>");
            return file;
        }

        [Fact]
        public void OpenThenCloseRaisesBothEvents()
        {
            var host = new EditorHost();
            var editor = AMLEditor.AMLApplication;
            // The host's editor is the same instance as the static AMLApplication, so handlers
            // attached to either reach one editor.
            Assert.Same(host.Editor, editor);
            var changed = new List<AMLDocument>();
            var executed = new List<AMLEditorCommandExecutedEventArgs>();
            editor.ActiveDocumentChanged += (s, e) => changed.Add(e.ActiveDocument);
            editor.CommandExecuted += (s, e) => executed.Add(e);
            string file = NewFile();

            editor.OpenAMLDocument(file);
            Assert.Equal(file, editor.ActiveDocument.FilePath);
            editor.CloseActiveDocument();

            Assert.Null(editor.ActiveDocument);
            // ActiveDocumentChanged fires twice: first with the opened document, then with null
            // after the close; d?.FilePath maps that null to null.
            Assert.Equal(new[] { file, null }, changed.ConvertAll(d => d?.FilePath));
            Assert.Equal(AMLEditorComandType.OpenDocument, executed[0].Comand);
            Assert.Equal(file, executed[0].CommandArgument);
            Assert.Equal(file, executed[0].Document.FilePath);
            Assert.Equal(AMLEditorComandType.CloseDocument, executed[1].Comand);
            // After the close there is no active document, so the executed event carries no
            // document.
            Assert.Null(executed[1].Document);
        }

        [Fact]
        public void CancelledOpenLeavesNoDocument()
        {
            var editor = new EditorHost().Editor;
            int executed = 0;
            // The handler cancels only OpenDocument; the test expects no active document and no
            // CommandExecuted, so a cancelled command runs neither its work nor the executed
            // event.
            editor.CommandExecuting += (s, e) => e.Cancel = e.Comand == AMLEditorComandType.OpenDocument;
            editor.CommandExecuted += (s, e) => executed++;
            editor.OpenAMLDocument(NewFile());
            Assert.Null(editor.ActiveDocument);
            Assert.Equal(0, executed);
        }

        [Fact]
        public void SecondOpenReplacesActiveDocument()
        {
            var editor = new EditorHost().Editor;
            string first = NewFile(), second = NewFile();
            AMLDocument before = null;
            editor.OpenAMLDocument(first);
            // The handler is attached after the first open, so it sees only the second; at
            // CommandExecuting time e.Document is still the first file's document.
            editor.CommandExecuting += (s, e) => before = e.Document;
            editor.OpenAMLDocument(second);
            Assert.Equal(first, before.FilePath);
            Assert.Equal(second, editor.ActiveDocument.FilePath);
        }

        [Fact]
        public void SettingsAreReadBySectionAndKey()
        {
            var settings = new EditorHost().Editor.Settings;
            // Settings are indexed first by section and then by key; here the test expects the
            // AMLEditor section's WorkingDirectory to equal the current directory.
            Assert.Equal(Environment.CurrentDirectory, settings["AMLEditor"]["WorkingDirectory"]);
            Assert.Contains("AMLEditor", settings.Sections.Keys);
            // A missing key and a missing section both read as null rather than throwing.
            Assert.Null(settings["AMLEditor"]["Absent"]);
            Assert.Null(settings["Absent"]);
        }
    }
}
