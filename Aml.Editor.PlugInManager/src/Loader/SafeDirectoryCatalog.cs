using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Aml.Editor.PlugInManager.Loader
{
    /// <summary>
    /// A MEF catalog of the assemblies of a folder. An assembly that fails to load is skipped, and
    /// of one whose types load only in part, the types that load are kept.
    /// </summary>
    public class SafeDirectoryCatalog : ComposablePartCatalog
    {
        private readonly AggregateCatalog _catalog = new AggregateCatalog();

        /// <param name="directory">The folder.</param>
        /// <param name="isExcluded">Names the assemblies to leave out; null leaves out none.</param>
        /// <param name="includeSubdirectories">Whether the assemblies of subfolders count too.</param>
        public SafeDirectoryCatalog(string directory, Func<string, bool> isExcluded, bool includeSubdirectories)
        {
            var files = Directory.EnumerateFiles(directory, "*.dll",
                includeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            foreach (var file in files.Where(f => isExcluded == null || !isExcluded(f)))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    this._catalog.Catalogs.Add(new TypeCatalog(types));
                }
                catch (Exception)
                {
                    // not an assembly that loads here
                }
            }
        }

        public override IQueryable<ComposablePartDefinition> Parts => this._catalog.Parts;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this._catalog.Dispose();
            base.Dispose(disposing);
        }
    }
}
