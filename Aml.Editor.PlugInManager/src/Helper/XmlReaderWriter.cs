using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Aml.Editor.PlugInManager.Helper
{
    /// <summary>
    /// Reads and writes data contracts as XML files.
    /// </summary>
    public static class XmlReaderWriter
    {
        /// <summary>
        /// Returns null when the file is missing or does not hold a <typeparamref name="T"/>.
        /// </summary>
        public static T ReadObject<T>(string path) where T : class
        {
            try
            {
                using (var stream = File.OpenRead(path))
                    return new DataContractSerializer(typeof(T)).ReadObject(stream) as T;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void WriteObject(string path, object value)
        {
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
                new DataContractSerializer(value.GetType()).WriteObject(writer, value);
        }
    }
}
