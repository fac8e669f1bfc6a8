/*
 * Maps a remote share to a local drive letter, removes that mapping, and restores saved
 * connections, through the WNet functions in NetworkDriveNativeMethods. The properties only store
 * settings in fields, which Map and Disconnect read at call time, so they must be set before
 * calling either. A positive return code from a native call is thrown as a Win32Exception carrying
 * that code.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
namespace Helpers.Extensions
{
    public class NetworkDrive
    {
        private string _drive = "s:";
        private string _shareName = "\\\\Computer\\C$";
        private bool _saveCredentials;
        private bool _persistent;
        private bool _force;
        private bool _promptForCredentials;

        public bool SaveCredentials
        {
            get
            {
                return _saveCredentials;
            }
            set
            {
                _saveCredentials = value;
            }
        }
        public bool Persistent
        {
            get
            {
                return _persistent;
            }
            set
            {
                _persistent = value;
            }
        }
        public bool Force
        {
            get
            {
                return _force;
            }
            set
            {
                _force = value;
            }
        }
        public bool PromptForCredentials
        {
            get
            {
                return _promptForCredentials;
            }
            set
            {
                _promptForCredentials = value;
            }
        }

        public string LocalDrive
        {
            get
            {
                return _drive;
            }
            set
            {
                // Null or empty values throw. Otherwise only the first character is kept and a
                // colon is appended: "x" gives "x:" and "z:\" gives "z:".
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                
                if (value.Length < 1)
                {
                                        _drive = "";
                                        return;
                }
                else
                {
                    _drive = value.Substring(0, 1) + ":";
                }
            }
        }

        public string ShareName
        {
            get
            {
                return _shareName;
            }
            set
            {
                _shareName = value;
            }
        }

        public void Map()
        {
            Map(null, null);
        }

        public void Map(string password)
        {
            Map(null, password);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Map(string userName, string password)
        {
            // The resource names _shareName as the remote target and _drive as the local name.
            NetworkDriveNativeMethods.structNetResource resource = new NetworkDriveNativeMethods.structNetResource();
            resource.iScope = 2;
            resource.iType = 1;
            resource.iDisplayType = 3;
            resource.iUsage = 1;
            resource.sRemoteName = _shareName;
            resource.sLocalName = _drive;


            // Each option adds its own value, and 4096, 1, 8 and 16 are distinct powers of two, so
            // adding them combines them as bit flags. Persistent together with
            // PromptForCredentials gives 1 + 8 + 16 = 25.
            int flags = 0;

            if (_saveCredentials)
            {
                flags = flags + 4096;
            }
            if (_persistent)
            {
                flags = flags + 1;
            }
            if (_promptForCredentials)
            {
                flags = flags + 8 + 16;
            }

            // Empty credentials are passed as null rather than as empty strings. Map() and
            // Map(password) reach this path with a null user name.
            if (string.IsNullOrEmpty(userName))
            {
                userName = null;
            }
            if (string.IsNullOrEmpty(password))
            {
                password = null;
            }


            // With Force set, any existing connection is first dropped with forced = true. Any
            // exception from that disconnect is discarded so the mapping is still attempted.
            if (_force)
            {
                try
                {
                    Disconnect(true);
                }
                catch
                {
                }
            }

            // The native call takes the password before the user name.
            int result = NetworkDriveNativeMethods.WNetAddConnection2A(ref resource, password, userName, flags);

            if (result > 0)
            {
                throw new Win32Exception(result);
            }
        }

        public void Disconnect()
        {
            Disconnect(_force);
        }

        private void Disconnect(bool forced)
        {
            // The drive name is used when one is set, otherwise the share name. The persistent
            // flag is passed again, and forced becomes 1 or 0 through Convert.ToInt32.
            string name = string.IsNullOrEmpty(_drive) ? _shareName : _drive;

            int flags = 0;
            if (_persistent)
            {
                flags = flags + 1;
            }

            int result = NetworkDriveNativeMethods.WNetCancelConnection2A(name, flags, Convert.ToInt32(forced));

            if (result > 0)
            {
                throw new Win32Exception(result);
            }
        }

        /// <summary>
        /// Static, so it uses none of the instance settings.
        /// </summary>
        public static void Restore()
        {
            int result = NetworkDriveNativeMethods.WNetRestoreConnectionW(0, null);

            if (result > 0)
            {
                throw new Win32Exception(result);
            }
        }
    }
}
