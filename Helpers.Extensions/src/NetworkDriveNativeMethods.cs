using System.Runtime.InteropServices;

namespace Helpers.Extensions
{
    /// <summary>
    /// The mpr.dll calls that <see cref="NetworkDrive"/> maps and disconnects drives with.
    /// </summary>
    internal static class NetworkDriveNativeMethods
    {
        /// <summary>
        /// The NETRESOURCE structure, in its field order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct structNetResource
        {
            public int iScope;
            public int iType;
            public int iDisplayType;
            public int iUsage;
            public string sLocalName;
            public string sRemoteName;
            public string sComment;
            public string sProvider;
        }

        [DllImport("mpr.dll")]
        internal static extern int WNetAddConnection2A(ref structNetResource netResource, string password, string userName, int flags);

        [DllImport("mpr.dll")]
        internal static extern int WNetCancelConnection2A(string name, int flags, int force);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        internal static extern int WNetRestoreConnectionW(int hwnd, string localDrive);
    }
}
