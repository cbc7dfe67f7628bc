/*
 * Reads the plug-in catalog from a repository through the GitHub API and downloads a chosen
 * plug-in's archive and metadata into a local folder. ReadPlugIns lists the PlugIns directory,
 * deserializes each entry's XML metadata into a PluginViewModel and stores the archive URL as its
 * FilePath. DownloadPlugIn later passes the plug-in's FilePath to DownloadPluginFile, which
 * extracts the archive and saves Metadata.xml. The remaining-request count, the reset time and a
 * notified flag are static and shared by every instance: IsReady gates both entry points,
 * ReadPlugIns lowers the count per request, and NotifyRateLimit builds a one-time message when the
 * count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Aml.Editor.PlugInManager.ViewModels;
using Octokit;

namespace Aml.Editor.PlugInManager.Loader
{
    public class GitHubPluginInspector
    {
        /// <summary>
        /// Remaining API requests as last reported, then lowered locally per request; null means
        /// unknown and never counts as exhausted.
        /// </summary>
        private static int? _howManyRequestsDoIHaveLeft;
        /// <summary>
        /// Set once the limit message has been produced, so the message is given only once until
        /// IsReady clears the flag.
        /// </summary>
        private static bool _notified;
        private static DateTimeOffset? _whenDoesTheLimitReset;
        private readonly GitHubClient _client;
        private readonly string _source;

        /// <summary>
        /// The source URI is the API base address, and its original text appears in error messages.
        /// </summary>
        public GitHubPluginInspector(Uri source)
        {
            _source = source.OriginalString;
            _client = new GitHubClient(new ProductHeaderValue("QuaviFen-Editor"), source);
        }

        /// <summary>
        /// Downloads into a per-plug-in subfolder of plugInFolder and records that folder. It then
        /// points FilePath at an entry with the same file name found there; if there is none,
        /// FilePath keeps its URL. Returns false with a message when rate-limited or on any
        /// failure.
        /// </summary>
        internal bool DownloadPlugIn(PluginViewModel plugin, string plugInFolder, out string message)
        {
            message = "";
            if (!IsReady())
            {
                NotifyRateLimit(out message);
                return false;
            }
            try
            {
                string targetFolder = plugInFolder;
                if (DownloadPluginFile(plugin.FilePath, ref targetFolder, out message))
                {
                    plugin.DownloadFolder = targetFolder;
                    DirectoryInfo info = new DirectoryInfo(targetFolder);
                    FileSystemInfo target =
                        info.EnumerateFileSystemInfos(Path.GetFileName(plugin.FilePath)).FirstOrDefault();
                    if (target != null)
                    {
                        plugin.FilePath = target.FullName;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                message = "error accessing plugIn store at " + _source + ":\n" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocks only while the count is exactly zero and a known reset time has not yet passed.
        /// For example, zero requests left with the reset ten minutes away gives false; once the
        /// reset passes it gives true, even before the count is refreshed. A true result also
        /// rearms the one-time message.
        /// </summary>
        public static bool IsReady()
        {
            if (_whenDoesTheLimitReset.HasValue &&
                (DateTimeOffset.UtcNow - _whenDoesTheLimitReset.Value).TotalMilliseconds <= 0 &&
                _howManyRequestsDoIHaveLeft == 0)
            {
                return false;
            }
            _notified = false;
            return true;
        }

        public bool DownloadPluginFile(string downloadLink, ref string folder, out string message)
        {
            message = "";
            // The last directory segment of the link, split on backslash and colon, names the
            // subfolder; a link ending in /Foo/Foo.zip gives Foo.
            string subFolder = Path.GetDirectoryName(downloadLink)?.Split(new[] { "\\", ":" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            if (!string.IsNullOrEmpty(subFolder))
            {
                folder = Path.Combine(folder, subFolder);
                // The subfolder is created if needed and emptied first, because extracting onto
                // existing files fails. When no subfolder name is found, the given folder is used
                // without clearing.
                DirectoryInfo info = Directory.CreateDirectory(folder);
                foreach (FileInfo file in info.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo directory in info.GetDirectories())
                {
                    directory.Delete(true);
                }
            }

            using (WebClient wClient = new WebClient())
            {
                try
                {
                    // This callback applies process-wide to ServicePointManager connections and
                    // accepts a server certificate only when there are no policy errors.
                    ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;

                    using (MemoryStream ms = new MemoryStream(wClient.DownloadData(downloadLink)))
                    {
                        ms.Seek(0L, SeekOrigin.Begin);
                        using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Read, true))
                        {
                            archive.ExtractToDirectory(folder);
                        }
                    }

                    try
                    {
                        // Metadata.xml is fetched from beside the archive by swapping the file
                        // name, so .../Foo/Foo.zip becomes .../Foo/Metadata.xml. Loading it into
                        // an XmlDocument first makes a malformed file fail here rather than be
                        // saved.
                        var link = downloadLink.Replace(Path.GetFileName(downloadLink), "Metadata.xml");
                        using (MemoryStream ms = new MemoryStream(wClient.DownloadData(link)))
                        {
                            XmlDocument doc = new XmlDocument();
                            ms.Seek(0L, SeekOrigin.Begin);
                            doc.Load(ms);
                            doc.Save(Path.Combine(folder, "Metadata.xml"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A metadata failure returns false even though the archive has already
                        // been extracted into the folder.
                        message = "error reading plugIn meta data from " + _source + ":\n" + ex.Message;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    message = "error download plugIn meta data from " + _source + ":\n" + ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns whatever was read before an error or the rate limit stopped it, with the reason
        /// in message.
        /// </summary>
        public List<PluginViewModel> ReadPlugIns(out string message)
        {
            List<PluginViewModel> result = new List<PluginViewModel>();
            message = "";
            if (!IsReady())
            {
                NotifyRateLimit(out message);
                return result;
            }
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = ValidateRemoteCertificate;

                // Lists the PlugIns folder on the master branch of a fixed repository id and
                // treats each entry as a plug-in folder; Result blocks until the request
                // completes.
                IReadOnlyList<RepositoryContent> contents = _client.Repository.Content.GetAllContentsByRef(125719807L, "PlugIns", "master").Result;
                // Only this call refreshes the rate-limit figures; later requests only adjust the
                // count locally.
                ApiInfo info = _client.GetLastApiInfo();
                _howManyRequestsDoIHaveLeft = info?.RateLimit?.Remaining;
                _whenDoesTheLimitReset = info?.RateLimit?.Reset;
                DataContractSerializer serializer = new DataContractSerializer(typeof(PluginViewModel));
                foreach (RepositoryContent content in contents)
                {
                    IReadOnlyList<RepositoryContent> pluginContents =
                        _client.Repository.Content.GetAllContents(125719807L, content.Path).Result;
                    // Decrementing a null count leaves it null, so an unknown limit never stops
                    // the loop.
                    _howManyRequestsDoIHaveLeft--;
                    // Example: with two requests left after the listing, this folder lowers the
                    // count to one and its metadata to zero, and the check after the metadata then
                    // returns the partial list.
                    if (NotifyRateLimit(out message))
                    {
                        return result;
                    }
                    // The first .zip and the first .xml by download URL are used. A folder without
                    // XML metadata is skipped and costs only its listing request.
                    RepositoryContent zipContent =
                        pluginContents.FirstOrDefault(c => !string.IsNullOrEmpty(c.DownloadUrl) && c.DownloadUrl.EndsWith(".zip"));
                    RepositoryContent metadataContent =
                        pluginContents.FirstOrDefault(c => !string.IsNullOrEmpty(c.DownloadUrl) && c.DownloadUrl.EndsWith(".xml"));
                    if (metadataContent != null)
                    {
                        IReadOnlyList<RepositoryContent> metadataContents =
                            _client.Repository.Content.GetAllContents(125719807L, metadataContent.Path).Result;
                        _howManyRequestsDoIHaveLeft--;
                        if ((metadataContents.Count == 1) && (metadataContents[0].Content != null))
                        {
                            XmlReaderSettings settings = new XmlReaderSettings
                            {
                                IgnoreComments = true,
                                IgnoreWhitespace = true
                            };
                            using (XmlReader reader = XmlReader.Create(new StringReader(metadataContents[0].Content), settings))
                            {
                                PluginViewModel plugIn = serializer.ReadObject(reader) as PluginViewModel;
                                if (plugIn != null)
                                {
                                    // Without an archive in the folder, FilePath becomes null.
                                    plugIn.FilePath = zipContent?.DownloadUrl;
                                }
                                result.Add(plugIn);
                            }
                        }
                        if (NotifyRateLimit(out message))
                        {
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of the blocking Result calls arrive as AggregateException, and its
                // message is used here as it stands.
                message = "error accessing plugIn store at " + _source + ":\n" +
                          ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Returns true whenever the count is exactly zero but fills message only the first time.
        /// The reset moment is shown in local time as now plus the remaining span, and an unknown
        /// reset leaves the time blank.
        /// </summary>
        private static bool NotifyRateLimit(out string message)
        {
            message = "";
            if (_howManyRequestsDoIHaveLeft == 0)
            {
                if (_notified)
                {
                    return true;
                }
                _notified = true;
                TimeSpan? timeSpan =
                    _whenDoesTheLimitReset - DateTimeOffset.UtcNow;
                message = string.Format(" Access to system plugIn store currently not possible. Try again at {0}",
                    DateTime.Now + timeSpan);
                return true;
            }
            return false;
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain,
            SslPolicyErrors policyErrors) => policyErrors == SslPolicyErrors.None;
    }
}
