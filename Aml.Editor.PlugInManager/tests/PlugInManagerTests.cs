/*
 * Exercises the plug-in manager's loaders against sources built in fresh temporary folders around
 * the viewer assembly beside the test binaries. Those sources are a plain folder tree, a local
 * NuGet feed holding a package packed in the test, and a plug-in store served over HTTP on a
 * loopback port. One test also writes the manager's data model to XML and reads it back. Each test
 * makes its own folders through NewFolder, so the tests share nothing but the viewer file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using Aml.Editor.PlugInManager.Helper;
using Aml.Editor.PlugInManager.Loader;
using Aml.Editor.PlugInManager.ViewModels;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using Xunit;

namespace Aml.Editor.PlugInManager.Tests
{
    public class PlugInManagerTests
    {
        /// <summary>
        /// Every fixture below copies, zips or packs this one file, so it must exist in the test
        /// run's base directory.
        /// </summary>
        static readonly string Viewer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aml.Editor.Plugin.PLCopenXMLViewer.dll");

        /// <summary>
        /// With no parent, it makes a unique folder under the system temp directory named "pim"
        /// plus a hyphen-free GUID; with a parent, it joins the parts beneath it, so
        /// NewFolder(source, "Viewer") gives source/Viewer. Either way the folder and any missing
        /// parents are created before the path is returned.
        /// </summary>
        static string NewFolder(string parent = null, params string[] parts)
        {
            // The parent, or the fresh temp folder, goes first in the array and the parts follow,
            // so one Path.Combine call joins them all.
            var folder = Path.Combine(new[] { parent ?? Path.Combine(Path.GetTempPath(), "pim" + Guid.NewGuid().ToString("N")) }.Concat(parts).ToArray());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Returns a new folder whose only content is a Viewer subfolder holding a copy of the
        /// viewer assembly; the scan and copy tests point at this layout.
        /// </summary>
        static string SourceWithViewer()
        {
            var source = NewFolder();
            File.Copy(Viewer, Path.Combine(NewFolder(source, "Viewer"), Path.GetFileName(Viewer)));
            return source;
        }

        /// <summary>
        /// The scan of the Viewer folder must return exactly one exported plug-in carrying the
        /// viewer's name and author, with the error output left null.
        /// </summary>
        [Fact]
        public void ScanFindsExportedPlugIn()
        {
            // Mono, unlike the .NET Framework, cannot copy a domain's setup whose DynamicBase is null.
            if (AppDomain.CurrentDomain.SetupInformation.DynamicBase == null)
                AppDomain.CurrentDomain.SetDynamicBase(NewFolder());
            var found = FileSystemPlugInInspector.ScanAssembliesForExportedPlugInType(Path.Combine(SourceWithViewer(), "Viewer"), out var errors);
            Assert.Null(errors);
            var info = Assert.Single(found);
            Assert.Equal("PLCopenXML-Viewer", info.Name);
            Assert.Equal("Example Viewer Team", info.Author);
        }

        [Fact]
        public void StateIsWrittenAndReadBack()
        {
            var data = new PluginDataModel();
            // The initializer runs before "Mine" is added and again after reading, and the
            // expected list holds each built-in source once followed by "Mine".
            data.PluginDataInitializer();
            var mine = new PluginSourceViewModel { Name = "Mine", SourceLocation = "/plugins", IsActive = true };
            data.PlugInSources.Add(mine);
            data.SelectedSource = mine;
            // "v1.10" must come back as Version 1.10, which compares above 1.9 numerically,
            // although the text "1.10" sorts before "1.9".
            data.ManagedPlugIns.Add(new PluginViewModel { Name = "A", VersionText = "v1.10", MarkedToDelete = true, Source = mine });
            var file = Path.Combine(NewFolder(), "PlugInManager.xml");
            XmlReaderWriter.WriteObject(file, data);

            var read = XmlReaderWriter.ReadObject<PluginDataModel>(file);
            read.PluginDataInitializer();
            Assert.Equal(new[] { "All", "System", "Public", "Mine" }, read.PlugInSources.Select(s => s.Name));
            Assert.Equal("Mine", read.SelectedSource.Name);
            Assert.True(read.ManagedPlugIns.Single().MarkedToDelete);
            Assert.Equal(new Version(1, 10), read.ManagedPlugIns.Single().Version);
            Assert.True(read.ManagedPlugIns.Single().Version > new Version(1, 9));
            // Reading a file that does not exist yields null instead of throwing.
            Assert.Null(XmlReaderWriter.ReadObject<PluginDataModel>(file + ".missing"));
        }

        /// <summary>
        /// What DownloadFromSource does with a file URI, and the start-up pass with an update in the
        /// cache; under Mono neither DownloadFromFileSystem, whose message box needs WPF, nor
        /// PluginManagerViewModel, which holds its WPF view, can load.
        /// </summary>
        [Fact]
        public void InstallCopiesPlugInFolderFromSource()
        {
            var source = new Uri(SourceWithViewer()).AbsoluteUri;
            var plugin = new PluginViewModel { Name = "Viewer", FilePath = Path.Combine(new Uri(source).LocalPath, "Viewer", Path.GetFileName(Viewer)) };
            // A plain folder holding no .nupkg is not taken for a NuGet feed; the feed test below
            // makes the opposite check.
            Assert.False(new PluginSourceViewModel().IsNugetFeed(new Uri(source)));
            var target = NewFolder();
            // Copying the plug-in's folder from a file URI source places it at target/Viewer and
            // records that path in DownloadFolder; a plug-in whose file is absent fails and fills
            // the report.
            Assert.True(FileSystemPlugInInspector.CopyAssembliesForPlugIn(source, plugin, target, out var report));
            Assert.Equal(Path.Combine(target, "Viewer"), plugin.DownloadFolder);
            Assert.True(File.Exists(plugin.FilePath));
            Assert.False(FileSystemPlugInInspector.CopyAssembliesForPlugIn(source, new PluginViewModel { FilePath = "/missing/x.dll" }, target, out report));
            Assert.NotNull(report);
        }

        [Fact]
        public void LocalNugetFeedIsRead()
        {
            var feed = NewFolder();
            // The package Title becomes the plug-in's Name, and version 1.2.0 is read back as the
            // four-part Version 1.2.0.0.
            var builder = new PackageBuilder { Id = "Example.Plugin", Version = NuGetVersion.Parse("1.2.0"), Title = "Example PlugIn", Description = "d" };
            builder.Authors.Add("Someone");
            builder.AddFiles(Path.GetDirectoryName(Viewer), Path.GetFileName(Viewer), "lib/net48");
            using (var stream = File.Create(Path.Combine(feed, "Example.Plugin.1.2.0.nupkg")))
                builder.Save(stream);
            var uri = new Uri(feed);
            Assert.True(new PluginSourceViewModel().IsNugetFeed(uri));

            var plugin = Assert.Single(NugetPluginInspector.ReadPlugIns(uri, out var report));
            Assert.Null(report);
            Assert.Equal(("Example PlugIn", new Version(1, 2, 0, 0), "Someone"), (plugin.Name, plugin.Version, plugin.Author));
            // Downloading from the feed must leave FilePath on a file with the viewer's name.
            Assert.True(NugetPluginInspector.DownloadPlugIn(uri, plugin, NewFolder(), out _));
            Assert.Equal(Path.GetFileName(Viewer), Path.GetFileName(plugin.FilePath));
        }

        [Fact]
        public void SystemStoreIsReadAndDownloaded()
        {
            var store = NewFolder();
            // The store layout is PlugIns/Viewer holding Viewer.zip and a Metadata.xml written
            // with DataContractSerializer from a PluginViewModel.
            var entry = NewFolder(store, "PlugIns", "Viewer");
            using (var zip = ZipFile.Open(Path.Combine(entry, "Viewer.zip"), ZipArchiveMode.Create))
                zip.CreateEntryFromFile(Viewer, Path.GetFileName(Viewer));
            using (var metadata = File.Create(Path.Combine(entry, "Metadata.xml")))
                new DataContractSerializer(typeof(PluginViewModel)).WriteObject(metadata, new PluginViewModel { Name = "PLCopenXML-Viewer", VersionText = "1.3", Author = "Example Viewer Team" });
            // Binding port 0 makes the OS choose a free port; the listener is stopped before the
            // store starts so the store can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (PluginStore.Program.Start(store, port))
            {
                var inspector = new GitHubPluginInspector(new Uri($"http://localhost:{port}/"));
                var plugin = Assert.Single(inspector.ReadPlugIns(out var message));
                // A successful read leaves the message as an empty string, not null.
                Assert.Equal("", message);
                Assert.Equal(("PLCopenXML-Viewer", new Version(1, 3), "Example Viewer Team"), (plugin.Name, plugin.Version, plugin.Author));
                // FilePath is the zip's URL under /files/, following the folder layout of the
                // store.
                Assert.Equal($"http://localhost:{port}/files/PlugIns/Viewer/Viewer.zip", plugin.FilePath);

                var downloads = NewFolder();
                Assert.True(inspector.DownloadPlugIn(plugin, downloads, out message), message);
                // The test does not fix the download's subfolder name, so it locates Metadata.xml
                // anywhere under the downloads folder; the assembly must lie beside it, unpacked
                // from the zip, and DownloadFolder must name that folder.
                var folder = Path.GetDirectoryName(Directory.GetFiles(downloads, "Metadata.xml", SearchOption.AllDirectories).Single());
                Assert.True(File.Exists(Path.Combine(folder, Path.GetFileName(Viewer))));
                Assert.Equal(folder, plugin.DownloadFolder);
            }
        }
    }
}
