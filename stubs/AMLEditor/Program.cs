// Stand-in for the editor program (the host program, not rebuilt): started by the IPC channel, it
// attaches to the pipes and answers each command from the file it has open.
using System;
using System.Threading;
using AML.Editor.IPC;

namespace AMLEditor
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new EditorHost();
            int id = Array.FindIndex(args, CommunicationChannel.IsConnectionString);
            // The file comes before the connection id, or alone when the stand-in is started by hand.
            int file = id < 0 ? 0 : id - 1;
            if (file >= 0 && file < args.Length) host.Open(args[file]);
            if (id < 0 || id + 2 >= args.Length)
            {
                Console.WriteLine("AMLEditor stand-in: no connection id with a name and pipe handles given.");
                return 0;
            }
            var done = new ManualResetEventSlim();
            var channel = new CommunicationChannel(args[id + 1]);
            channel.ConnectToPipe(args[id + 2], message =>
            {
                if (message.Note != null) Console.WriteLine("Note: " + message.Note);
                if (message.Command != null) channel.SendResponse(host.Answer(message.Command));
            }, done.Set);
            done.Wait();
            return 0;
        }
    }
}
