/*
 * Writes a value to a file as binary, XmlSerializer XML or DataContractSerializer XML; each method
 * creates or overwrites the file and holds it unshared while writing.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Helpers.Extensions
{
    public static class THelper
    {
        public static void WriteToBinaryFile<T>(this T value, string filePath)
        {
            //From: http://social.msdn.microsoft.com/forums/en-US/windowscompatibility/thread/cae7608d-9cc5-48c2-a267-fb4e4765d41d/
            BinaryFormatter formatter = new BinaryFormatter();
            // FileMode.Create truncates an existing file, and FileShare.None blocks other opens
            // while the value is written.
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                formatter.Serialize(stream, value);
                stream.Flush();
            }
        }

        /// <summary>
        /// The XmlSerializer is built for T, the compile-time type, not the runtime type of value.
        /// </summary>
        public static void WriteToXmlFile<T>(this T value, string filePath)
        {
            //From: http://social.msdn.microsoft.com/forums/en-US/windowscompatibility/thread/cae7608d-9cc5-48c2-a267-fb4e4765d41d/
            var serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                serializer.Serialize(stream, value);
                stream.Flush();
            }
        }

        public static void WriteToXmlFileViaDataContract<T>(this T value, string filePath)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var settings = new XmlWriterSettings();
                // CloseOutput false leaves closing the stream to the using block.
                settings.CloseOutput = false;
                settings.Indent = true;
                var writer = XmlWriter.Create(stream, settings);
                serializer.WriteObject(writer, value);
                // The writer buffers its output and is not disposed, so this Flush is what moves
                // the XML into the stream before the using block closes it.
                writer.Flush();
            }
        }
    }
}
