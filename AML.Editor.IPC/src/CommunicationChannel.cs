/*
 * Carries line-delimited JSON between a host process and the editor over a pair of anonymous
 * pipes. The public constructor sets up the host side: it creates both pipes, launches the editor
 * with the pipe handles on its command line, writes SYNC, and starts a thread that reads
 * responses. ConnectToPipe sets up the editor side: it opens the handles it was given, skips input
 * up to SYNC, then passes each later line to a callback. On the host, commands go out one at a
 * time, and later ones wait in a queue until a response that carries a command arrives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text.RegularExpressions;
using System.Threading;

namespace AML.Editor.IPC
{
	public class CommunicationChannel
	{
		/// <summary>
		/// Fallback executable, used when the AML_EDITOR_PATH environment variable is not set.
		/// </summary>
		const string editorPath = @"D:\Daten\bravoto\AML\DataFrom080921\AutomationMLEditor\AMLEditor\bin\Debug\AMLEditor.exe";
		
		AnonymousPipeServerStream outGoingServerPipe;
		AnonymousPipeServerStream inComingServerPipe;
		PipeStream clientIn;
		PipeStream clientOut;
		readonly Process pipeClient;
		string incomingHandle;
		string outgoingHandle;
		CommandSendDelegate sendCallback;
		readonly StreamWriter ssw;
		StreamWriter csw;
		/// <summary>
		/// Decides which writer SendText uses: ssw on the host side, csw on the editor side.
		/// </summary>
		bool serverMode;
		// WaitForPipeDrain exists on Windows only; elsewhere a flushed line has already gone out.
		static readonly bool canDrain = Environment.OSVersion.Platform == PlatformID.Win32NT;
		readonly CommandResponseDelegate responseCallback;

		internal void SendResponse(ResponseMessage response)
		{
			SendText(response.ToString(), ref msgError);
		}
		DisconnectDelegate disconnectCallback;
		/// <summary>
		/// Marker argument passed to the launched editor; IsConnectionString compares a trimmed
		/// argument against it.
		/// </summary>
		internal static string ConnectionID="A6C0F0DE5B0C4F04A3B92BC156BA3E3C";

        string msgError;
		/// <summary>
		/// The command that is waiting for its response; null means the next SendCommand is written
		/// at once. Guarded by the _pendingCommands lock.
		/// </summary>
		SendMessage _sended = null;
		public string ErrorMessage
		{
			get { return msgError; }
			private set { msgError = value; }
		}
		/// <summary>
		/// Commands that arrive while another is in flight; SendPending sends them in first-in,
		/// first-out order.
		/// </summary>
		readonly List<EditorCommand> _pendingCommands = new List<EditorCommand>();
		public bool IsConnected { get; private set; }
		public string Name { get; }

		internal CommunicationChannel(string pipeName)
		{
			
			Name = pipeName;
		}

		internal static bool IsConnectionString(string argument)
		{
			return (argument.Trim() == ConnectionID);
		}

		private static string StripQuotes(string value)
		{
			return value?.Replace("\"", string.Empty);
		}

		/// <summary>
		/// Returns the two client handles joined by ":::", outgoing first. ConnectToPipe splits
		/// them back, so the editor's incoming pipe is the host's outgoing one.
		/// </summary>
		private string StartPipeServer()
		{
			serverMode = true;
			outGoingServerPipe = new AnonymousPipeServerStream(
				PipeDirection.Out,
				HandleInheritability.Inheritable);
			inComingServerPipe = new AnonymousPipeServerStream(
				PipeDirection.In,
				HandleInheritability.Inheritable);
			return outGoingServerPipe.GetClientHandleAsString()
				   + ":::" +
				   inComingServerPipe.GetClientHandleAsString();
		}

		public delegate void CommandResponseDelegate(ResponseMessage message);

		public CommunicationChannel(string pipeName, string filePath, CommandResponseDelegate responseCallback, DisconnectDelegate disconnectEvent)
		{
			this.responseCallback = responseCallback;
			disconnectCallback = disconnectEvent;
			//Start editor
			Name = pipeName;
			IsConnected = true;
			serverMode = true;
			// Quotes are stripped so a name or path cannot close its own quoted argument. With
			// file "a.aml" and name "X", the arguments are "a.aml", then ConnectionID, then "X",
			// then the out:::in handles. Without a file, the path argument is left out.
			string safeName = StripQuotes(Name);
			string startArgs = string.IsNullOrEmpty(filePath) ? ConnectionID+" \""+safeName+"\" "+StartPipeServer() : "\"" + StripQuotes(filePath) + "\" "+ConnectionID + " \""+safeName + "\" " + StartPipeServer();
			try
			{
				pipeClient = new Process();
				pipeClient.StartInfo.FileName = Environment.GetEnvironmentVariable("AML_EDITOR_PATH") ?? editorPath;
				pipeClient.StartInfo.Arguments = startArgs;
				pipeClient.StartInfo.UseShellExecute = false;
				pipeClient.Start();
			}
			catch (Exception e)
			{
				// If the launch fails, the channel stays unconnected and no reader thread starts,
				// so the caller must check IsConnected and ErrorMessage.
				ErrorMessage = e.Message;
				IsConnected = false;
				return;
			}

			//Send command
			outGoingServerPipe.DisposeLocalCopyOfClientHandle();
			inComingServerPipe.DisposeLocalCopyOfClientHandle();

			ssw = new StreamWriter(outGoingServerPipe)
			{
				AutoFlush = true
			};
			// The editor-side reader discards everything before this line, so it marks where real
			// messages begin.
			ssw.WriteLine("SYNC");
			if (canDrain) outGoingServerPipe.WaitForPipeDrain();
			var thread = new Thread(() =>
			{
				using (var sr = new StreamReader(inComingServerPipe))
				{
					while (IsConnected && inComingServerPipe.IsConnected)
					{
						string line = sr.ReadLine();
						// End of stream: the editor has gone.
						if (line == null) break;
						ResponseMessage rm = ResponseMessage.Create(line);
						responseCallback?.Invoke(rm);
						// Only a response that echoes a command completes the in-flight command;
						// the next queued command is then sent after a short pause.
						if (rm.Command != null)
						{
							Thread.Sleep(100);
							SendPending();
						}
					}
				}

				// Reached at end of stream or after Close; the disconnect callback runs on this
				// reader thread.
				IsConnected = false;
				disconnectEvent.Invoke();
			});
			thread.Start();
		}

		public void SendCommand(EditorComandEnum commandType, string commandArguments)
		{
			EditorCommand command = new EditorCommand(commandType, commandArguments);
			SendCommand(command);
		}

		/// <summary>
		/// Three quick calls send the first command and queue the other two, and each later
		/// response releases one of them.
		/// </summary>
		public void SendCommand(EditorCommand command)
		{
			SendMessage sm = new SendMessage{ Command = command};
            lock (_pendingCommands)
            {
				if (_sended == null)
				{
					SendText(sm.ToString(), ref msgError);
					_sended = sm;
				}
				else
				{
					_pendingCommands.Add(sm.Command);
				}
			}
			
		}

		/// <summary>
		/// Runs on the reader thread. The lock is re-entrant for the same thread, so the nested
		/// SendCommand sees _sended as null and sends the head of the queue.
		/// </summary>
		private void SendPending()
		{
			lock (_pendingCommands)
			{
				_sended = null;
				if (_pendingCommands.Count > 0)
				{
					EditorCommand first = _pendingCommands[0];
					_pendingCommands.RemoveAt(0);
					SendCommand(first);
				}
			}
			
		}

		/// <summary>
		/// Notes bypass the queue and are sent at once, even while a command is waiting for its
		/// response.
		/// </summary>
		public bool SendNote(string msg)
		{
			SendMessage sm = new SendMessage();
			sm.Note= msg;
			return SendText(sm.ToString(),ref msgError);

		}

		/// <summary>
		/// On the host, a write failure is reported through errMsg and a false result.
		/// </summary>
		private bool SendText(string msg, ref string errMsg)
		{
			
			if (serverMode)
			{
				try
				{
					ssw.WriteLine(msg);
					if (canDrain) outGoingServerPipe.WaitForPipeDrain();
					return true;
				}
				catch (Exception e)
				{
					errMsg = e.Message;
					return false;
				}
			}

			try
			{
				csw.WriteLine(msg);
				if (canDrain) clientOut.WaitForPipeDrain();
			}
			catch (Exception)
			{
				// ignored
			}
			return true;
		}
		
		public delegate void DisconnectDelegate();

		internal delegate void CommandSendDelegate(SendMessage message);

		internal void ConnectToPipe(string clientHandles, CommandSendDelegate sendCallback, DisconnectDelegate disconnectEvent)
		{
			// Expects the format from StartPipeServer; with fewer than two parts, handles[1]
			// throws.
			string[] handles = Regex.Split(clientHandles, ":::");
			incomingHandle = handles[0];
			outgoingHandle = handles[1];

			this.sendCallback = sendCallback;
			disconnectCallback = disconnectEvent;

			IsConnected = true;
			serverMode = false;
			// The pipes and csw are created on the new thread, not before this method returns.
			var thread = new Thread(() =>
			{
				clientIn = new AnonymousPipeClientStream(PipeDirection.In, incomingHandle);

				clientOut = new AnonymousPipeClientStream(PipeDirection.Out, outgoingHandle);
				csw = new StreamWriter(clientOut)
				{
					AutoFlush = true
				};
				using (var sr = new StreamReader(clientIn))
				{

					string line;
					// Skips any lines the host wrote before SYNC.
					do
					{
						line = sr.ReadLine();
						// ReadLine returns null at end of stream: the host closed before SYNC.
						if (line == null || line.StartsWith("SYNC"))
						{
							break;
						}
					} while (IsConnected);

					while (IsConnected && clientIn.IsConnected)
					{
						line = sr.ReadLine();
						// End of stream: the host has closed the channel.
						if (line == null) break;
						sendCallback?.Invoke(SendMessage.Create(line));
					}

					IsConnected = false;
					disconnectEvent.Invoke();
				}
			});
			thread.Start();
		}

		/// <summary>
		/// Clearing IsConnected first lets the reader loops stop after their current read; errors
		/// while closing are swallowed.
		/// </summary>
		public void Close()
		{
			try
			{
				IsConnected = false;
				pipeClient?.Close();
				outGoingServerPipe?.Close();
				inComingServerPipe?.Close();
				clientOut?.Close();
				clientIn?.Close();
				ssw?.Close();
				csw?.Close();
			}
			catch
			{
				// ignored
			}
		}
	}
}
