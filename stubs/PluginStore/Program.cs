// Stand-in for the system plug-in store, which these machines cannot reach. It serves a folder as
// the store's repository: the contents of a path as the repository contents API lists them (any
// repository id), and each file's bytes at its download_url.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PluginStore
{
    public static class Program
    {
        const string Files = "files/";

        /// <summary>
        /// Usage: PluginStore &lt;folder&gt; &lt;port&gt;; serves until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            Start(args[0], int.Parse(args[1]));
            Console.WriteLine($"serving {Path.GetFullPath(args[0])} at http://localhost:{args[1]}/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves the folder on the port of this machine until the returned listener is closed.
        /// </summary>
        public static HttpListener Start(string folder, int port)
        {
            var root = Path.GetFullPath(folder);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    using (var response = context.Response)
                        Answer(root, context.Request, response);
                }
            });
            return listener;
        }

        static void Answer(string root, HttpListenerRequest request, HttpListenerResponse response)
        {
            var requested = Uri.UnescapeDataString(request.Url.AbsolutePath);
            var baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + "/";
            var download = requested.StartsWith("/" + Files);
            var contents = requested.IndexOf("/contents", StringComparison.Ordinal);
            var relative = download ? requested.Substring(Files.Length + 1)
                : requested.Contains("/repositories/") && contents >= 0 ? requested.Substring(contents + "/contents".Length).Trim('/') : null;
            var full = relative == null ? null : Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
            byte[] body;
            if (full == null || !File.Exists(full) && !Directory.Exists(full))
            {
                response.StatusCode = 404;
                response.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes("{\"message\":\"Not Found\"}");
            }
            else if (download)
            {
                body = File.ReadAllBytes(full);
            }
            else
            {
                // A file path gives a one-entry array here, while the contents API this serves
                // answers a request for a single file with one object instead of an array.
                var entries = File.Exists(full) ? new[] { full } : Directory.GetFileSystemEntries(full).OrderBy(e => e, StringComparer.Ordinal).ToArray();
                response.ContentType = "application/json; charset=utf-8";
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(entries.Select(e => Entry(root, e, baseUrl))));
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        static object Entry(string root, string full, string baseUrl)
        {
            var path = full.Substring(root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
            var isFile = File.Exists(full);
            // Entries carry only these five fields, without the sha, size and links of the
            // contents API. Directory listings also carry each file's base64 content, which that
            // API includes only when a single file is requested.
            return new
            {
                name = Path.GetFileName(full),
                path,
                type = isFile ? "file" : "dir",
                download_url = isFile ? baseUrl + Files + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)) : null,
                content = isFile ? Convert.ToBase64String(File.ReadAllBytes(full)) : null
            };
        }
    }
}
