using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;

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
}
