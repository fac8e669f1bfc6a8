using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;

namespace DataProvider.Security.Localization
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class WindowsGroups
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WindowsGroups()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    var temp = new ResourceManager("DataProvider.Security.Localization.WindowsGroups", typeof(WindowsGroups).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string OmeAdministratorsDescription
        {
            get { return ResourceManager.GetString("OmeAdministratorsDescription", resourceCulture); }
        }

        internal static string OmePowerUsersDescription
        {
            get { return ResourceManager.GetString("OmePowerUsersDescription", resourceCulture); }
        }

        internal static string OmeUsersDescription
        {
            get { return ResourceManager.GetString("OmeUsersDescription", resourceCulture); }
        }
    }

    internal static class WindowsGroupsHelper
    {
        private static Dictionary<String, String> _groupDescriptionsByName;

        public static Dictionary<String, String> GroupDescriptionsByName
        {
            get
            {
                if (_groupDescriptionsByName == null)
                {
                    _groupDescriptionsByName = new Dictionary<string, string>();
                    _groupDescriptionsByName.Add(@"OmeAdministrators", WindowsGroups.OmeAdministratorsDescription);
                    _groupDescriptionsByName.Add(@"OmeUsers", WindowsGroups.OmeUsersDescription);
                    _groupDescriptionsByName.Add(@"OmePowerUsers", WindowsGroups.OmePowerUsersDescription);
                }
                return _groupDescriptionsByName;
            }
        }
    }
}
