namespace Helpers.Extensions {
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Represents information about a SQL Server installation.
    /// </summary>
    public class SqlServerInfo : IComparable, IComparable<SqlServerInfo>, IEquatable<SqlServerInfo> {
        //============================================================
        //	CLASS VARIABLES
        //============================================================
        /// <summary>
        /// <para>The lock for the <see cref="MajorVersions"/> property.</para>
        /// </summary>
        private static object _lockForMajorVersions = new object();

        //============================================================
        //	INSTANCE VARIABLES
        //============================================================
        private string _edition;
        private bool _is64Bit;
        /// <summary>
        /// Static, so one table is shared by every instance. It is created lazily by MajorVersions
        /// and only touched inside that property's lock.
        /// </summary>
        private static Dictionary<SqlServerVersion, Version> _majorVersions;
        private string _name;
        private string _registryKeyName;
        private string _rootFolderPath;
        private int _servicePack;
        private Version _version;

        //============================================================
        //	INSTANCE PROPERTIES
        //============================================================
        /// <summary>
        /// <para>Gets/sets edition of the server instance.</para>
        /// <para>Example: "Developer".</para>
        /// </summary>
        public string Edition {
            get {
                return _edition;
            }
            set {
                _edition = value;
            }
        } // property Edition

        /// <summary>
        /// <para>Gets/sets whether the server is 64-bit.</para>
        /// </summary>
        public bool Is64Bit {
            get {
                return _is64Bit;
            }
            set {
                _is64Bit = value;
            }
        } // property Is64Bit

        /// <summary>
        /// <para>Gets the mapping between SQL Server versions and their
        /// corresponding server versions.</para>
        /// </summary>
        public static Dictionary<SqlServerVersion, Version> MajorVersions {
            get {
                // The lock lets only one thread build the table on first access. Once built, every
                // call returns the same dictionary instance.
                lock (_lockForMajorVersions) {
                    if (_majorVersions == null) {
                        // Keys are release levels and values are the versions those releases
                        // report. Version compares component by component, so 10.50.1600.1
                        // (V2008R2) is greater than 10.0.4000 (V2008ServicePack2). This lets
                        // entries be compared directly with the Version that Read produces.
                        _majorVersions = new Dictionary<SqlServerVersion, Version>{
                            {
                                SqlServerVersion.V2005,
                                new Version(9, 0, 1399)
                            }, {
                                SqlServerVersion.V2005ServicePack1,
                                new Version(9, 0, 2047)
                            }, {
                                SqlServerVersion.V2005ServicePack2,
                                new Version(9, 0, 3042)
                            }, {
                                SqlServerVersion.V2005ServicePack3,
                                new Version(9, 0, 4035)
                            }, {
                                SqlServerVersion.V2005ServicePack4,
                                new Version(9, 0, 5000)
                            }, {
                                SqlServerVersion.V2008,
                                new Version(10, 0, 1600, 22)
                            }, {
                                SqlServerVersion.V2008ServicePack1,
                                new Version(10, 0, 2531)
                            }, {
                                SqlServerVersion.V2008ServicePack2,
                                new Version(10, 0, 4000)
                            }, {
                                SqlServerVersion.V2008R2,
                                new Version(10, 50, 1600, 1)
                            }, {
                                SqlServerVersion.V2008R2ServicePack1,
                                new Version(10, 50, 2500)
                            }
                        };
                    }
                    return _majorVersions;
                } // lock
            }
        } // property MajorVersions

        /// <summary>
        /// <para>Gets/sets the server instance name.</para>
        /// </summary>
        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        } // property Name

        /// <summary>
        /// <para>Gets/sets the name of the registry key where the server
        /// information has been retrieved from.</para>
        /// </summary>
        public string RegistryKeyName {
            get {
                return _registryKeyName;
            }
            set {
                _registryKeyName = value;
            }
        }
        // property RegistryKeyName

        /// <summary>
        /// <para>Gets/sets the installation root folder path.</para>
        /// </summary>
        public string RootFolderPath {
            get {
                return _rootFolderPath;
            }
            set {
                _rootFolderPath = value;
            }
        } // property RootFolderPath

        /// <summary>
        /// <para>Gets/sets the service pack level (zero or greater).</para>
        /// </summary>
        public int ServicePack {
            get {
                return _servicePack;
            }
            set {
                _servicePack = value;
            }
        } // property ServicePack

        /// <summary>
        /// <para>Gets/sets the version of the server.</para>
        /// <para>Example: 10.0.0.0.</para>
        /// </summary>
        public Version Version {
            get {
                return _version;
            }
            set {
                _version = value;
            }
        } // property Version

        //============================================================
        //	OVERLOADED OPERATORS
        //============================================================
        /// <summary>
        /// <para>Determines whether two <see cref="SqlServerInfo"/> objects
        /// represent the same value.</para>
        /// </summary>
        /// <param name="left">
        /// <para>The one argument.</para>
        /// </param>
        /// <param name="right">
        /// <para>The other argument.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if <paramref name="left"/> and
        /// <paramref name="right"/> are equal, or if they are both
        /// <see langword="null"/>; see <see langword="false"/> otherwise.
        /// </para>
        /// </returns>
        public static Boolean operator ==(SqlServerInfo left, SqlServerInfo right) {
            // Two nulls are equal, and a null left side equals only a null right side. This check
            // also keeps the Equals call below from running on a null reference.
            if (Object.ReferenceEquals(left, null)) {
                return Object.ReferenceEquals(right, null);
            }
            return left.Equals(right);
        } // operator ==

        /// <summary>
        /// <para>Determines whether two <see cref="SqlServerInfo"/> objects do
        /// not represent the same value.</para>
        /// </summary>
        /// <param name="left">
        /// <para>The one argument.</para>
        /// </param>
        /// <param name="right">
        /// <para>The other argument.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if <paramref name="left"/> and
        /// <paramref name="right"/> are not equal, or if one is
        /// <see langword="null"/> and the other not; see
        /// <see langword="false"/> otherwise.</para>
        /// </returns>
        public static Boolean operator !=(SqlServerInfo left, SqlServerInfo right) {
            // Defined through == so that both operators always agree on the null cases.
            return (left == right) == false;
        } // operator !=

        /// <summary>
        /// <para>Determines whether <paramref name="left"/> should be
        /// <em>ordered</em> before <paramref name="right"/>.</para>
        /// </summary>
        /// <param name="left">
        /// <para>The one argument.</para>
        /// </param>
        /// <param name="right">
        /// <para>The other argument.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if <paramref name="left"/> is less than
        /// <paramref name="right"/>; see <see langword="false"/> otherwise.
        /// </para>
        /// </returns>
        public static Boolean operator <(SqlServerInfo left, SqlServerInfo right) {
            // Goes through Compare rather than CompareTo, so a null left operand orders first
            // instead of throwing.
            return Compare(left, right) < 0;
        } // operator <

        /// <summary>
        /// <para>Determines whether <paramref name="left"/> should be
        /// <em>ordered</em> after <paramref name="right"/>.</para>
        /// </summary>
        /// <param name="left">
        /// <para>The one argument.</para>
        /// </param>
        /// <param name="right">
        /// <para>The other argument.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if <paramref name="left"/> is greater
        /// than <paramref name="right"/>; see <see langword="false"/>
        /// otherwise.</para>
        /// </returns>
        public static Boolean operator >(SqlServerInfo left, SqlServerInfo right) {
            // Null operands are accepted here: a non-null side is greater than null, and a null
            // left side is never greater.
            return Compare(left, right) > 0;
        } // operator >

        //============================================================
        //	COMPARATIVE METHODS
        //============================================================
        /// <summary>
        /// <para>Compares two instances of type <see cref="SqlServerInfo"/> to
        /// determine whether one is less than, same or greater than another.
        /// </para>
        /// </summary>
        /// <param name="left">
        /// <para>First <see cref="SqlServerInfo"/> instance to compare, may be
        /// <see langword="null"/>.</para>
        /// </param>
        /// <param name="right">
        /// <para>Second <see cref="SqlServerInfo"/> instance to compare, may be
        /// <see langword="null"/>.</para>
        /// </param>
        /// <returns>
        /// <para>A 32-bit signed integer equating to the relative difference
        /// between the two instances. If they are deemed logically equal then
        /// zero is returned. If <paramref name="left"/> is relatively less than
        /// <paramref name="right"/> then a negative value is returned. If
        /// <paramref name="left"/> is relatively greater than <paramref name=
        /// "right"/> then a positive value is returned.</para>
        /// <para>If both arguments are <see langword="null"/> then zero is
        /// returned. If the left argument is <see langword="null"/>, then a
        /// negative value will be returned. If the right argument is
        /// <see langword="null"/>, then a positive value is returned.</para>
        /// </returns>
        public static Int32 Compare(SqlServerInfo left, SqlServerInfo right) {
            // The same reference, including both arguments being null, gives zero before any field
            // is read.
            if (Object.ReferenceEquals(left, right)) {
                return 0;
            }
            // Only the left side needs a null check here. A null right side reaches CompareTo,
            // which returns 1.
            if (Object.ReferenceEquals(left, null)) {
                return -1;
            }
            return left.CompareTo(right);
        } // method Compare

        /// <summary>
        /// <para>Compares the current instance with another object of the same
        /// type and returns an integer that indicates whether the current
        /// instance precedes, follows, or occurs in the same position in the
        /// sort order as the other object.</para>
        /// </summary>
        /// <param name="other">
        /// <para>An object to compare with this instance.</para>
        /// </param>
        /// <returns>
        /// <para>A 32-bit signed integer that indicates whether this instance
        /// precedes, follows, or occurs in the same position in the sort order
        /// as the <paramref name="other"/>. The return value has these
        /// meanings:</para>
        /// <para><list type="table">
        /// <listheader>
        /// <term>Return Value</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>Less than zero</term>
        /// <description>This instance precedes <paramref name="other"/> in the
        /// sort order.</description>
        /// </item>
        /// <item>
        /// <term>Zero</term>
        /// <description>This instance occurs in the same position in the sort
        /// order as <paramref name="other"/>.</description>
        /// </item>
        /// <item>
        /// <term>Greater than zero</term>
        /// <description>This instance follows <paramref name="other"/> in the
        /// sort order.</description>
        /// </item>
        /// </list></para>
        /// </returns>
        public Int32 CompareTo(SqlServerInfo other) {
            // Any instance orders after null.
            if (other == null) {
                return 1;
            }
            // Architecture is the primary key: every 32-bit instance orders before every 64-bit
            // one, whatever the versions. So a 64-bit 9.0 sorts after a 32-bit 10.50.
            if (_is64Bit != other._is64Bit) {
                if (_is64Bit == false) {
                    return -1;
                }
                return 1;
            }
            // Within one architecture, an instance without a version orders before one that has a
            // version, and two without a version are equal.
            if ((_version == null) || (other._version == null)) {
                if (other._version != null) {
                    return -1;
                }
                return (_version == null) ? 0 : 1;
            }
            // Version treats an undefined component as smaller than zero, so 10.0.2531 sorts
            // before 10.0.2531.0.
            return _version.CompareTo(other._version);
        } // method CompareTo

        /// <summary>
        /// <para>Compares the current instance with another object of the same
        /// type and returns an integer that indicates whether the current
        /// instance precedes, follows, or occurs in the same position in the
        /// sort order as the other object.</para>
        /// </summary>
        /// <param name="obj">
        /// <para>An object to compare with this instance.</para>
        /// </param>
        /// <returns>
        /// <para>A 32-bit signed integer that indicates whether this instance
        /// precedes, follows, or occurs in the same position in the sort order
        /// as the <paramref name="obj"/>. The return value has these
        /// meanings:</para>
        /// <para><list type="table">
        /// <listheader>
        /// <term>Return Value</term>
        /// <description>Description</description>
        /// </listheader>
        /// <item>
        /// <term>Less than zero</term>
        /// <description>This instance precedes <paramref name="obj"/> in the
        /// sort order.</description>
        /// </item>
        /// <item>
        /// <term>Zero</term>
        /// <description>This instance occurs in the same position in the sort
        /// order as <paramref name="obj"/>.</description>
        /// </item>
        /// <item>
        /// <term>Greater than zero</term>
        /// <description>This instance follows <paramref name="obj"/> in the
        /// sort order.</description>
        /// </item>
        /// </list></para>
        /// </returns>
        public Int32 CompareTo(Object obj) {
            // Anything that is not a SqlServerInfo, including null, orders before this instance.
            SqlServerInfo other = obj as SqlServerInfo;
            if (other == null) {
                return 1;
            }
            return CompareTo(other);
        } // method CompareTo

        /// <summary>
        /// <para>Indicates whether the current object is equal to another object
        /// of the same type.</para>
        /// </summary>
        /// <param name="other">
        /// <para>An object to compare with this object.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if the current object is equal to the
        /// <paramref name="other"/> parameter; otherwise, <see langword="false"
        /// />.</para>
        /// </returns>
        public Boolean Equals(SqlServerInfo other) {
            // An instance is never equal to null.
            if (Object.ReferenceEquals(other, null)) {
                return false;
            }
            // Equality is reference identity from Object.Equals. Two instances read from the same
            // registry key are therefore not equal, although CompareTo returns zero for them.
            return base.Equals(other);
        } // method Equals

        /// <summary>
        /// <para>Determines whether the specified <see cref="Object"/> is equal
        /// to the current <see cref="Object"/>.</para>
        /// </summary>
        /// <param name="obj">
        /// <para>The <see cref="Object"/> to compare with the current
        /// <see cref="Object"/>.</para>
        /// </param>
        /// <returns>
        /// <para><see langword="true"/> if the specified <see cref="Object"/>
        /// is equal to the current <see cref="Object"/>; otherwise,
        /// <see langword="false"/>.</para>
        /// </returns>
        public override Boolean Equals(Object obj) {
            // as yields null for any other type, and Equals(SqlServerInfo) returns false for null.
            SqlServerInfo other = obj as SqlServerInfo;
            return Equals(other);
        } // method Equals

        /// <summary>
        /// <para>Serves as a hash function for a particular type.</para>
        /// </summary>
        /// <returns>
        /// <para>A hash code for the current <see cref="Object"/>.</para>
        /// </returns>
        public override Int32 GetHashCode() {
            // Identity hash, matching the reference equality of Equals, so the hash does not
            // change when properties are set.
            return base.GetHashCode();
        } // method GetHashCode

        /// <summary>
        /// Reads the information for a SQL Server instance from the specified
        /// registry key.
        /// </summary>
        /// <param name="instanceKey">
        /// A <see cref="RegistryKey"/> that represents the registry key from
        /// which to read the server instance information.
        /// </param>
        /// <param name="serverName">
        /// The name of the server instance.
        /// </param>
        /// <param name="serverKeyName">
        /// The name of the registry key from which to retrieve the server
        /// instance information.
        /// </param>
        /// <param name="is64Bit">
        /// Indicates whether the SQL Server is installed as a 64-bit application.
        /// </param>
        /// <returns>
        /// A <see cref="SqlServerInfo"/> that represents the SQL Server instance
        /// information.
        /// </returns>
        public static SqlServerInfo Read(RegistryKey instanceKey, string serverName, string serverKeyName, bool is64Bit) {
            // Arguments are checked before any registry access, so a null argument throws instead
            // of producing a null result.
            if (instanceKey == null) {
                throw new ArgumentNullException("instanceKey");
            }
            if (serverName == null) {
                throw new ArgumentNullException("serverName");
            }
            if (serverKeyName == null) {
                throw new ArgumentNullException("serverKeyName");
            }
            SqlServerInfo result = new SqlServerInfo();
            // These fields are set before validation. Any null return below discards the partly
            // filled object.
            result._is64Bit = is64Bit;
            result._name = serverName;
            result._registryKeyName = serverKeyName;
            {
                // The version comes from the MSSQLServer\CurrentVersion subkey and the edition and
                // service pack from Setup, both relative to the instance key.
                string serverVersion =
                    StringHelper.TrimToNull(
                        RegistryKeyHelper.GetValueAsText(
                            instanceKey,
                            @"MSSQLServer\CurrentVersion",
                            "CurrentVersion"));
                // A key without version text is not reported as an instance; null is returned, not
                // an exception.
                if (StringHelper.IsNullOrEmpty(serverVersion)) {
                    return null;
                }
                // TryParse needs two to four numeric components: "10.50.1600.1" parses, while "10"
                // or non-numeric text fails and the instance is skipped.
                if (Version.TryParse(serverVersion, out result._version) == false) {
                    return null;
                }
                // Opened read-only and disposed when the block ends, after every Setup value has
                // been read.
                using (RegistryKey setupKey = instanceKey.OpenSubKey("Setup", false)) {
                    result._edition = RegistryKeyHelper.GetValueAsText(setupKey, "Edition");
                    // Edition and service pack are both required; without either, the whole
                    // instance is rejected.
                    if (StringHelper.IsNullOrEmpty(result._edition)) {
                        return null;
                    }
                    int? serverSpLevel = RegistryKeyHelper.GetValueAsInt32(setupKey, "SP");
                    if (serverSpLevel.HasValue == false) {
                        return null;
                    }
                    result._servicePack = serverSpLevel.Value;
                    // The root folder is optional and may stay null; it never causes rejection.
                    result._rootFolderPath =
                        StringHelper.TrimToNull(
                            RegistryKeyHelper.GetValueAsText(
                                setupKey,
                                "SqlProgramDir"));
                } // using-block setupKey
            } // anonymous block
            return result;
        } // method Read

        /// <summary>
        /// <para>Returns a <see cref="String">string</see> that represents the
        /// current <see cref="SqlServerInfo"/>.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="String">string</see> that represents the current
        /// <see cref="SqlServerInfo"/>.</para>
        /// </returns>
        public override string ToString() {
            // Without a name or a version the formatted text cannot be built, so the default type
            // name is returned.
            if (_name == null) {
                return base.ToString();
            }
            if (_version == null) {
                return base.ToString();
            }
            // Only major, minor and build are shown: name "SQLEXPRESS", SP 2 and version
            // 10.50.4000.0 give "SQLEXPRESS (SP2) - 10.50.4000". A version without a build, such
            // as 10.50, is shown with its two parts.
            return
                string.Format(
                    CultureInfo.CurrentCulture,
                    "{0} (SP{1}) - {2}",
                    _name,
                    _servicePack,
                    _version.ToString(_version.Build < 0 ? 2 : 3));
        } // method ToString
    } // class SqlServerInfo
} // namespace
