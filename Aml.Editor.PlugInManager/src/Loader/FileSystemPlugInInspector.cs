/*
 * Gathers descriptive data about plug-in assemblies in a folder and copies a plug-in's files into
 * a download folder. A scan creates a temporary application domain and builds an inspector
 * instance inside it. PerformScan then runs in that domain, reads composition parts from the
 * folder and turns each part with a matching export into a PlugInInfo, using assembly attributes
 * and export metadata. The serializable PlugInInfo list is marshaled back, and the domain is
 * unloaded afterwards so the assemblies the scan loaded go with it. The copy path works out the
 * plug-in's folder, copies it with DirectoryCopy and then rebases the plug-in's paths onto the
 * copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace Aml.Editor.PlugInManager.Loader
{
    /// <summary>
    /// Derives from MarshalByRefObject so an instance created in another application domain is
    /// reached through a proxy, which lets PerformScan run inside that domain.
    /// </summary>
    public class FileSystemPlugInInspector : MarshalByRefObject
    {
        /// <summary>
        /// Marked serializable so a list of these crosses back from the scanning domain by value;
        /// every field is a plain string.
        /// </summary>
        [Serializable]
        public class PlugInInfo
        {
            /// <summary>
            /// Set only from export metadata, so it stays null when the metadata lacks it or has
            /// fewer than three entries.
            /// </summary>
            public string Author;
            public string Description;
            public string FilePath;
            public string FullName;
            public string Name;
            public string Owner;
            public string Version;
        }

        /// <summary>
        /// Bitmap of the icon associated with AML.Engine.dll in the application base directory,
        /// used as the reference picture in IconFromFile; null when no icon is returned.
        /// </summary>
        private static Bitmap defaultItem =
            Icon.ExtractAssociatedIcon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AML.Engine.dll"))?.ToBitmap();

        /// <summary>
        /// Reads only the assembly's own description attribute, not inherited ones, and returns
        /// null when it is missing or empty so callers can supply their own default.
        /// </summary>
        public static string DescriptionFromAssembly(Assembly assembly)
        {
            AssemblyDescriptionAttribute attr = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)
                .OfType<AssemblyDescriptionAttribute>().FirstOrDefault();
            if ((attr != null) && !string.IsNullOrEmpty(attr.Description))
            {
                return attr.Description;
            }
            return null;
        }

        /// <summary>
        /// Returns the file's associated icon unless its bitmap matches the reference bitmap; in
        /// that case the icon is disposed and null is returned. The caller owns any icon returned.
        /// </summary>
        public static Icon IconFromFile(string filePath)
        {
            Icon icon = Icon.ExtractAssociatedIcon(filePath);
            if (icon == null)
            {
                return null;
            }
            Bitmap item = icon.ToBitmap();
            bool isDefault = SystemIconsImageListWrapper.DoImagesMatch(ref defaultItem, ref item);
            // The temporary bitmap is needed only for the comparison, so it is released before
            // either return.
            item.Dispose();
            if (isDefault)
            {
                icon.Dispose();
                return null;
            }
            return icon;
        }

        /// <summary>
        /// Same pattern as the description lookup: own company attribute only, null when missing or
        /// empty.
        /// </summary>
        public static string OwnerFromAssembly(Assembly assembly)
        {
            AssemblyCompanyAttribute attr = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).OfType<AssemblyCompanyAttribute>().FirstOrDefault();
            if ((attr != null) && !string.IsNullOrEmpty(attr.Company))
            {
                return attr.Company;
            }
            return null;
        }

        public static PlugInInfo PlugInInfoFromAssembly(Assembly assembly) => new PlugInInfo
        {
            Version = "v" + VersionFromAssembly(assembly),
            Description = DescriptionFromAssembly(assembly) ?? "no description",
            Owner = OwnerFromAssembly(assembly) ?? "unknown",
            Name = assembly.GetName().Name,
            FilePath = assembly.Location,
            FullName = assembly.FullName
        };

        /// <summary>
        /// Returns the scan result, or null with a one-entry errorReport when the folder does not
        /// exist; on success errorReport is null.
        /// </summary>
        public static List<PlugInInfo> ScanAssembliesForExportedPlugInType(string pluginsSourcePath,
            out string[] errorReport)
        {
            AppDomain tempDomain = GetTempAppDomain();
            Type type = typeof(FileSystemPlugInInspector);
            // Makes culture "en" the default for new threads and the current culture of this
            // thread, for both formatting and UI resources; this setting stays in effect after the
            // method returns.
            CultureInfo culture = CultureInfo.CreateSpecificCulture("en");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            try
            {
                errorReport = null;
                DirectoryInfo info = new DirectoryInfo(pluginsSourcePath);
                if (info.Exists)
                {
                    // Creates the inspector inside the temporary domain and gets back a proxy, so
                    // PerformScan runs there and its list is serialized back to this domain.
                    FileSystemPlugInInspector service =
                        (FileSystemPlugInInspector)tempDomain.CreateInstanceAndUnwrap(type.Assembly.FullName,
                            type.FullName ?? string.Empty);
                    return service.PerformScan(pluginsSourcePath);
                }
                errorReport = new[] { "PlugIn source not found" };
                return null;
            }
            finally
            {
                // Unloading in finally also runs when the scan throws, so the domain and the
                // assemblies it loaded do not outlive the call.
                AppDomain.Unload(tempDomain);
            }
        }

        public static string VersionFromAssembly(Assembly assembly) => assembly.GetName().Version.ToString();

        /// <summary>
        /// Copies the plug-in's folder from the source into the download folder (a plug-in lying in
        /// the source folder itself gets a folder named after its assembly) and points the plug-in there.
        /// </summary>
        public static bool CopyAssembliesForPlugIn(string sourceLocation, ViewModels.PluginViewModel plugin, string downloadFolder, out object report)
        {
            report = null;
            try
            {
                string sourceFolder = Uri.TryCreate(sourceLocation, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : sourceLocation;
                string pluginFolder = Path.GetDirectoryName(Path.GetFullPath(plugin.FilePath));
                // Example with source C:\Src: a plug-in at C:\Src\Foo\Foo.dll has its own folder
                // and is copied to <download>\Foo with all subfolders. One at C:\Src\Bar.dll goes
                // to <download>\Bar, and only the top-level files of C:\Src are copied.
                bool ownFolder = !PathEquals(pluginFolder, sourceFolder);
                string target = Path.Combine(downloadFolder,
                    ownFolder ? new DirectoryInfo(pluginFolder).Name : Path.GetFileNameWithoutExtension(plugin.FilePath));
                DirectoryCopy(pluginFolder, target, ownFolder);
                plugin.DownloadFolder = plugin.DirPath = target;
                plugin.FilePath = Path.Combine(target, Path.GetFileName(plugin.FilePath));
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including a missing source folder reported by DirectoryCopy,
                // returns false with the exception message; files already copied stay where they
                // are.
                report = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Copies every file of the source, overwriting same-named files in the destination, and
        /// recurses into subfolders only when copySubDirs is true; deeper levels always recurse.
        /// </summary>
        internal static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
                                                     + sourceDirName);
            }
            // The subfolder list is taken before the destination is created, so a destination
            // nested inside the source is not among the folders copied.
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }
            foreach (FileInfo file in dir.GetFiles())
            {
                string path = Path.Combine(destDirName, file.Name);
                file.CopyTo(path, true);
            }

            if (!copySubDirs)
            {
                return;
            }

            foreach (DirectoryInfo subdir in dirs)
            {
                string path = Path.Combine(destDirName, subdir.Name);
                DirectoryCopy(subdir.FullName, path, true);
            }
        }

        /// <summary>
        /// Runs inside the temporary domain. Each catalog part adds one entry if it has an export
        /// whose contract name starts with "Aml.Editor", so an assembly with two such parts appears
        /// twice. The first such export supplies the metadata.
        /// </summary>
        internal List<PlugInInfo> PerformScan(string folderLocation)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(folderLocation);
            List<PlugInInfo> plugIns = new List<PlugInInfo>();
            if (!directoryInfo.Exists)
            {
                throw new Exception("Folder not exists: " + directoryInfo.FullName);
            }

            using (SafeDirectoryCatalog aggregateCatalog = new SafeDirectoryCatalog(folderLocation, null, true))
            {
                foreach (var part in aggregateCatalog.Parts)
                {
                    ExportDefinition export =
                        part.ExportDefinitions.FirstOrDefault(e => e.ContractName.StartsWith("Aml.Editor"));
                    if (export == null)
                    {
                        continue;
                    }
                    // The part's type leads to its defining assembly, whose attributes supply the
                    // default values.
                    Assembly assembly = ReflectionModelServices.GetPartType(part).Value.Assembly;
                    var metaData = export.Metadata;

                    PlugInInfo info = PlugInInfoFromAssembly(assembly);
                    // Metadata overrides attribute values only when it has at least three entries.
                    // Each of DisplayName, Author, Description and Owner that is present then
                    // replaces its field; for example, a DisplayName "Viewer" replaces the
                    // assembly name.
                    if (metaData.Count >= 3)
                    {
                        if (metaData.TryGetValue("DisplayName", out var name))
                        {
                            info.Name = name.ToString();
                        }
                        if (metaData.TryGetValue("Author", out var author))
                        {
                            info.Author = author.ToString();
                        }
                        if (metaData.TryGetValue("Description", out var description))
                        {
                            info.Description = description.ToString();
                        }
                        if (metaData.TryGetValue("Owner", out var owner))
                        {
                            info.Owner = owner.ToString();
                        }
                    }
                    plugIns.Add(info);
                }
                return plugIns;
            }
        }

        /// <summary>
        /// The GUID makes each domain name unique. The domain copies the current domain's base,
        /// configuration and probing settings so it resolves the same assemblies, has shadow
        /// copying turned off and gets unrestricted permissions.
        /// </summary>
        private static AppDomain GetTempAppDomain()
        {
            string name = "TempDomain" + Guid.NewGuid();
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationName = name,
                ShadowCopyFiles = "false",
                ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
                DynamicBase = AppDomain.CurrentDomain.SetupInformation.DynamicBase,
                LicenseFile = AppDomain.CurrentDomain.SetupInformation.LicenseFile,
                LoaderOptimization = AppDomain.CurrentDomain.SetupInformation.LoaderOptimization,
                PrivateBinPath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath,
                PrivateBinPathProbe = AppDomain.CurrentDomain.SetupInformation.PrivateBinPathProbe
            };
            return AppDomain.CreateDomain(name, AppDomain.CurrentDomain.Evidence, setup,
                new PermissionSet(PermissionState.Unrestricted));
        }

        /// <summary>
        /// Null or empty input never matches. Otherwise both paths are expanded to full paths and
        /// compared ignoring case, so C:\Src and c:\src\..\Src count as equal.
        /// </summary>
        private static bool PathEquals(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return false;
            }
            return Path.GetFullPath(path1).Equals(Path.GetFullPath(path2), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Treats two files as equal when their names without the directory match exactly, case
        /// included. Null on either side never matches, and the hash uses the same name so it
        /// agrees with Equals.
        /// </summary>
        private class FileInfoComparer : IEqualityComparer<FileInfo>
        {
            public bool Equals(FileInfo x, FileInfo y) =>
                (y != null) && (x != null) &&
                Path.GetFileName(x.FullName).Equals(Path.GetFileName(y.FullName));

            public int GetHashCode(FileInfo obj) => Path.GetFileName(obj.FullName).GetHashCode();
        }
    }
}
