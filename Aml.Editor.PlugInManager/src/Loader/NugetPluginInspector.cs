/*
 * Turns the packages of a NuGet source into plug-in entries and fetches one package's assemblies
 * into a folder. ReadPlugIns stores each package id in FilePath. DownloadPlugIn reads that id
 * back, extracts the files, and then replaces FilePath with a local assembly path. Both methods
 * block on the async NuGet calls through .Result. Neither throws; each writes an error into its
 * out report instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Aml.Editor.PlugInManager.ViewModels;
using NuGet.Common;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;

namespace Aml.Editor.PlugInManager.Loader
{
    /// <summary>
    /// Lists and downloads the plug-ins of a NuGet feed, a local folder or a remote one. A
    /// plug-in's FilePath is its package id there.
    /// </summary>
    public static class NugetPluginInspector
    {
        /// <summary>
        /// A file URI passes its local path, so a plain folder of packages serves as a feed; any
        /// other URI passes its absolute form.
        /// </summary>
        private static SourceRepository Repository(Uri uri) =>
            NuGet.Protocol.Core.Types.Repository.Factory.GetCoreV3(uri.IsFile ? uri.LocalPath : uri.AbsoluteUri);

        public static List<PluginViewModel> ReadPlugIns(Uri uri, out string report)
        {
            report = null;
            try
            {
                var search = Repository(uri).GetResourceAsync<PackageSearchResource>().Result;
                // An empty search term with prerelease excluded lists the feed's packages,
                // skipping none and taking at most 100; a package without a title is shown by its
                // id.
                return search.SearchAsync("", new SearchFilter(false), 0, 100, NullLogger.Instance, CancellationToken.None).Result
                    .Select(p => new PluginViewModel
                    {
                        Name = string.IsNullOrEmpty(p.Title) ? p.Identity.Id : p.Title,
                        Author = p.Authors,
                        Description = p.Description,
                        Version = p.Identity.Version.Version,
                        FilePath = p.Identity.Id
                    }).ToList();
            }
            catch (Exception e)
            {
                // On failure the caller gets an empty list, never null, and the report names the
                // feed.
                report = "error reading plugIn feed " + uri + ":\n" + e.Message;
                return new List<PluginViewModel>();
            }
        }

        /// <summary>
        /// Puts the package's assemblies for this framework into a folder named after the package.
        /// </summary>
        public static bool DownloadPlugIn(Uri uri, PluginViewModel plugin, string downloadFolder, out object report)
        {
            report = null;
            try
            {
                var finder = Repository(uri).GetResourceAsync<FindPackageByIdResource>().Result;
                using (var cache = new SourceCacheContext())
                using (var stream = new MemoryStream())
                {
                    // The plug-in's System.Version is turned into a NuGetVersion; a false result
                    // means that id and version are not in the feed.
                    if (!finder.CopyNupkgToStreamAsync(plugin.FilePath, new NuGetVersion(plugin.Version), stream, cache, NullLogger.Instance, CancellationToken.None).Result)
                    {
                        report = "plugIn " + plugin.FilePath + " " + plugin.Version + " not found at " + uri;
                        return false;
                    }
                    // The copy left the stream at its end, so it is rewound before the archive
                    // reader reads it.
                    stream.Position = 0;
                    using (var reader = new PackageArchiveReader(stream))
                    {
                        // This picks the lib group whose framework is nearest to .NET Framework
                        // 4.8; when none fits, lib is null and nothing is extracted.
                        var lib = NuGetFrameworkUtility.GetNearest(reader.GetLibItems(), NuGetFramework.Parse("net48"));
                        var target = Path.Combine(downloadFolder, plugin.FilePath);
                        Directory.CreateDirectory(target);
                        // Each file is written by its name alone, so files from subfolders of the
                        // lib group all land directly in the target folder.
                        foreach (var item in lib?.Items ?? Enumerable.Empty<string>())
                            reader.ExtractFile(item, Path.Combine(target, Path.GetFileName(item)), NullLogger.Instance);
                        plugin.DownloadFolder = plugin.DirPath = target;
                        // Example: package Foo downloaded into C:\dl goes to C:\dl\Foo, and
                        // FilePath becomes the first .dll enumerated there, or the folder itself
                        // if there is no .dll.
                        plugin.FilePath = Directory.EnumerateFiles(target, "*.dll").FirstOrDefault() ?? target;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Besides returning false, the report names the source that failed.
                report = "error downloading plugIn from " + uri + ":\n" + e.Message;
                return false;
            }
        }
    }
}
