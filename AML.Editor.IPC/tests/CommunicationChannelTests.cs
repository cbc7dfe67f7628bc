/*
 * Runs the channel against a real editor process and against bare anonymous pipes. The tests check
 * three things: replies to queued commands arrive in order, the editor side sees a disconnect when
 * the host's end closes, and a program that cannot start leaves the channel unconnected with an
 * error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using Xunit;

namespace AML.Editor.IPC.Tests
{
	public class CommunicationChannelTests
	{
		/// <summary>
		/// Path of an AMLEditor executable in the test output folder; the tests give it to the
		/// channel through AML_EDITOR_PATH.
		/// </summary>
		static readonly string StandIn = Path.Combine(AppContext.BaseDirectory, "AMLEditor");

		[Fact]
		public void QueuedCommandsAreAnsweredInTurn()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".aml");
			File.WriteAllText(file, "<CAEXFile xmlns='http://www.dke.de/CAEX'><InstanceHierarchy Name='Plant'><InternalElement Name='Line1' ID='e1'/></InstanceHierarchy></CAEXFile>");
			Environment.SetEnvironmentVariable("AML_EDITOR_PATH", StandIn);
			var replies = new List<ResponseMessage>();
			// The count is two, one signal per reply; the reply callback can run on another
			// thread, which is why the list is locked.
			var done = new CountdownEvent(2);
			var channel = new CommunicationChannel("Test", file, r => { lock (replies) replies.Add(r); done.Signal(); }, () => { });
			Assert.True(channel.IsConnected, channel.ErrorMessage);
			channel.SendCommand(EditorComandEnum.SelectByPathCommand, "Plant/Line1");
			channel.SendCommand(EditorComandEnum.SelectByIdCommand, "missing");
			Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
			channel.Close();

			Assert.Equal(EditorComandEnum.SelectByPathCommand, replies[0].Command.CommandType);
			Assert.Equal("Plant/Line1", replies[0].Command.Arguments);
			Assert.Equal("Success", replies[0].Result);
			Assert.Equal(EditorComandEnum.SelectByIdCommand, replies[1].Command.CommandType);
			// An id that matches nothing is answered with a result starting "Error: " instead of
			// ending the channel.
			Assert.StartsWith("Error: ", replies[1].Result);
		}

		[Fact]
		public void HostClosingBeforeSyncDisconnectsEditorSide()
		{
			var toEditor = new AnonymousPipeServerStream(PipeDirection.Out);
			var fromEditor = new AnonymousPipeServerStream(PipeDirection.In);
			var disconnected = new ManualResetEventSlim();
			// The two client handles are joined by ":::", the one the editor side reads from first
			// and the one it writes to second.
			new CommunicationChannel("Test").ConnectToPipe(toEditor.GetClientHandleAsString() + ":::" + fromEditor.GetClientHandleAsString(), m => { }, disconnected.Set);
			// Closing the host's writing end before any exchange makes the editor side see the
			// pipe end and call its disconnect callback.
			toEditor.Dispose();
			Assert.True(disconnected.Wait(TimeSpan.FromSeconds(30)));
		}

		[Fact]
		public void EditorThatCannotStartLeavesChannelUnconnected()
		{
			// When the path names no file, the constructor does not throw; it reports failure
			// through IsConnected and ErrorMessage.
			Environment.SetEnvironmentVariable("AML_EDITOR_PATH", StandIn + ".missing");
			var channel = new CommunicationChannel("Test", null, r => { }, () => { });
			Assert.False(channel.IsConnected);
			Assert.False(string.IsNullOrEmpty(channel.ErrorMessage));
		}
	}
}
