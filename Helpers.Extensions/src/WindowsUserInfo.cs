/*
 * Describes a Windows user by name and SID holder, with equality based only on the SID string,
 * compared ordinally and ignoring case. A user equals another user with the same SID, or a
 * non-empty string equal to its SID; the name plays no part. When neither side has a SID, equality
 * falls back to reference identity. GetHashCode makes the same split, so it stays consistent with
 * Equals.
 */
using System;

namespace Helpers.Extensions
{
    public class WindowsUserInfo : IEquatable<string>, IEquatable<WindowsUserInfo>
    {
        private string _name;
        private SidInfo _sidInfo;
        public string Name { get { return _name; } set { _name = value; } }

        public SidInfo SidInfo { get { return _sidInfo; } set { _sidInfo = value; } }

        public string SidValue
        {
            get
            {
                if (_sidInfo != null)
                {
                    return _sidInfo.Value;
                }
                return null;
            }
        }
        #region IEquatable<string> Members

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            WindowsUserInfo info = obj as WindowsUserInfo;
            if (info != null)
            {
                return Equals(info);
            }

            // A null or empty string falls through to false.
            string sidValue = obj as string;
            if (StringHelper.IsNotNullOrEmpty(sidValue))
            {
                return Equals(sidValue);
            }

            return false;
        }

        public bool Equals(string other)
        {
            if (string.IsNullOrEmpty(other))
            {
                return false;
            }

            if (_sidInfo == null)
            {
                return false;
            }
            string sidValue = _sidInfo.Value;
            if (string.IsNullOrEmpty(sidValue))
            {
                return false;
            }

            return sidValue.Equals(other, StringComparison.OrdinalIgnoreCase);
        }

        #endregion IEquatable<string> Members

        #region IEquatable<WindowsUserInfo> Members

        public bool Equals(WindowsUserInfo other)
        {
            if (other == null)
            {
                return false;
            }

            // If only one side has a SID, Equals(string) returns false, because an empty SID on
            // either side never matches.
            if (StringHelper.IsNullOrEmpty(SidValue) && StringHelper.IsNullOrEmpty(other.SidValue))
            {
                return base.Equals(other);
            }

            return Equals(other.SidValue);
        }

        #endregion IEquatable<WindowsUserInfo> Members

        public override int GetHashCode()
        {
            string sidValue = SidValue;
            if (StringHelper.IsNotNullOrEmpty(sidValue))
            {
                // OrdinalIgnoreCase hashing matches the comparison in Equals(string), so SIDs that
                // differ only in case hash alike.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(sidValue);
            }
            return base.GetHashCode();
        }
    }
}
