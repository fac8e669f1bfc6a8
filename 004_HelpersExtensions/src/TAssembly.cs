using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Helpers.Extensions
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class StringResources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("Helpers.Extensions.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ApostropheTextPost
        {
            get
            {
                return ResourceManager.GetString("ApostropheTextPost", resourceCulture);
            }
        }

        internal static string ApostropheTextPre
        {
            get
            {
                return ResourceManager.GetString("ApostropheTextPre", resourceCulture);
            }
        }

        internal static string DictionaryEnd
        {
            get
            {
                return ResourceManager.GetString("DictionaryEnd", resourceCulture);
            }
        }

        internal static string KeyDictionaryStart
        {
            get
            {
                return ResourceManager.GetString("KeyDictionaryStart", resourceCulture);
            }
        }

        internal static string KeyNormal
        {
            get
            {
                return ResourceManager.GetString("KeyNormal", resourceCulture);
            }
        }

        internal static string ValueDictionaryEnd
        {
            get
            {
                return ResourceManager.GetString("ValueDictionaryEnd", resourceCulture);
            }
        }

        internal static string ValueNormal
        {
            get
            {
                return ResourceManager.GetString("ValueNormal", resourceCulture);
            }
        }
    }

    public static class THelper
    {
        public static void WriteToBinaryFile<T>(this T value, string filePath)
        {
            //From: http://social.msdn.microsoft.com/forums/en-US/windowscompatibility/thread/cae7608d-9cc5-48c2-a267-fb4e4765d41d/
            BinaryFormatter formatter = new BinaryFormatter();
            using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                formatter.Serialize(stream, value);
                stream.Flush();
            }
        }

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
                settings.CloseOutput = false;
                settings.Indent = true;
                var writer = XmlWriter.Create(stream, settings);
                serializer.WriteObject(writer, value);
                writer.Flush();
            }
        }
    }
}

namespace Helpers.Extensions
{
    public static class TraceSwitchHelper
    {
        /// <summary>
        /// Simple helper method to evaluate if a TraceSwitch value is configured
        /// to handle the level specified.
        /// </summary>
        public static bool IsTracingEnabled(this TraceSwitch traceSwitch, TraceLevel traceLevel)
        {
            if (traceSwitch == null)
            {
                return false;
            }

            //Check that the application is more verbose.
            switch (traceLevel)
            {
                case TraceLevel.Error:
                    return traceSwitch.TraceError;
                case TraceLevel.Info:
                    return traceSwitch.TraceInfo;
                case TraceLevel.Verbose:
                    return traceSwitch.TraceVerbose;
                case TraceLevel.Warning:
                    return traceSwitch.TraceWarning;
                default:
                    return false;
            }
        }
    }
}
