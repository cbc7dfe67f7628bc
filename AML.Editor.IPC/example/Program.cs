// The calling program's side of the channel: starts the editor on a file, sends each command,
// prints each reply, sends a note and closes.
using System;
using System.Threading;
using AML.Editor.IPC;

namespace AML.Editor.IPC.Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("usage: <file.aml> [Command=argument ...]");
				return 1;
			}
			var replies = new CountdownEvent(args.Length - 1);
			var channel = new CommunicationChannel("Example", args[0], reply =>
			{
				Console.WriteLine(reply.Command + " -> " + reply.Result);
				replies.Signal();
			}, () => Console.WriteLine("Editor disconnected"));
			if (!channel.IsConnected)
			{
				Console.WriteLine("Editor not started: " + channel.ErrorMessage);
				return 1;
			}
			for (int i = 1; i < args.Length; i++)
			{
				string[] parts = args[i].Split(new[] { '=' }, 2);
				channel.SendCommand((EditorComandEnum)Enum.Parse(typeof(EditorComandEnum), parts[0]), parts.Length > 1 ? parts[1] : null);
			}
			replies.Wait(TimeSpan.FromSeconds(30));
			channel.SendNote("Example done");
			channel.Close();
			return 0;
		}
	}
}
