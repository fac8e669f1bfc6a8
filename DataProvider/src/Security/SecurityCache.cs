/*
 * SecurityCache keeps one TableChanges collection, keyed by int, for each security table and fills
 * them from a SecureDataContext opened on a connection taken from ConnectionPool. Load fills
 * eleven of the twelve collections, and LoadStaticTables fills only PermissionDependency, so a
 * caller needing both must call both. Each method opens its own data context and returns the same
 * instance, so calls can be chained, as in new SecurityCache().Load().LoadStaticTables(). The
 * collections are private properties marked DataMember, so they take part in DataContract
 * serialization even though no caller outside the class can reach them.
 */
using Helpers.Extensions;
using System.Runtime.Serialization;

namespace DataProvider.Security
{
    /// <summary>
    /// Under DataContract only members marked DataMember are serialized, so the twelve private
    /// properties below carry the state and the backing fields carry none of their own.
    /// </summary>
    [DataContract]
    public class SecurityCache
    {
        /// <summary>
        /// Every property follows the same lazy pattern: the getter creates an empty collection on
        /// first read and stores it. Any null backing field is therefore never seen by callers, for
        /// example a field left null because a serialized payload lacked that member.
        /// </summary>
        [DataMember]
        private TableChanges<SecureCategory, int> Category
        {
            get
            {
                // A null check rather than a field initializer covers both a fresh instance and
                // one whose setter was never called or was given null.
                if ( _category == null )
                    _category = new TableChanges<SecureCategory, int>();
                return _category;
            }
            set
            {
                // The setter stores whatever it receives, including null. The next read of the
                // getter then replaces null with a new empty collection.
                _category = value;
            }
        }

        [DataMember]
        private TableChanges<SecureCategoryToPermission, int> CategoryToPermission
        {
            get
            {
                if ( _categoryToPermission == null )
                    _categoryToPermission = new TableChanges<SecureCategoryToPermission, int>();
                return _categoryToPermission;
            }
            set
            {
                _categoryToPermission = value;
            }
        }

        [DataMember]
        private TableChanges<SecureDomain, int> Domain
        {
            get
            {
                if ( _domain == null )
                    _domain = new TableChanges<SecureDomain, int>();
                return _domain;
            }
            set
            {
                _domain = value;
            }
        }

        [DataMember]
        private TableChanges<SecureMember, int> Member
        {
            get
            {
                if ( _member == null )
                    _member = new TableChanges<SecureMember, int>();
                return _member;
            }
            set
            {
                _member = value;
            }
        }

        [DataMember]
        private TableChanges<SecureMemberToRole, int> MemberToRole
        {
            get
            {
                if ( _memberToRole == null )
                    _memberToRole = new TableChanges<SecureMemberToRole, int>();
                return _memberToRole;
            }
            set
            {
                _memberToRole = value;
            }
        }

        /// <summary>
        /// MemberToSid, like Category, CategoryToPermission and PermissionDependency, is loaded
        /// below without a deleted flag or key selector.
        /// </summary>
        [DataMember]
        private TableChanges<SecureMemberToSid, int> MemberToSid
        {
            get
            {
                if ( _memberToSid == null )
                    _memberToSid = new TableChanges<SecureMemberToSid, int>();
                return _memberToSid;
            }
            set
            {
                _memberToSid = value;
            }
        }

        [DataMember]
        private TableChanges<SecurePermissionDependency, int> PermissionDependency
        {
            get
            {
                if ( _permissionDependency == null )
                    _permissionDependency = new TableChanges<SecurePermissionDependency, int>();
                return _permissionDependency;
            }
            set
            {
                _permissionDependency = value;
            }
        }

        [DataMember]
        private TableChanges<SecureRole, int> Role
        {
            get
            {
                if ( _role == null )
                    _role = new TableChanges<SecureRole, int>();
                return _role;
            }
            set
            {
                _role = value;
            }
        }

        [DataMember]
        private TableChanges<SecureRoleToPermission, int> RoleToPermission
        {
            get
            {
                if ( _roleToPermission == null )
                    _roleToPermission = new TableChanges<SecureRoleToPermission, int>();
                return _roleToPermission;
            }
            set
            {
                _roleToPermission = value;
            }
        }

        [DataMember]
        private TableChanges<SecureUser, int> User
        {
            get
            {
                if ( _user == null )
                    _user = new TableChanges<SecureUser, int>();
                return _user;
            }
            set
            {
                _user = value;
            }
        }

        [DataMember]
        private TableChanges<SecureUserToDeviceGroup, int> UserToDeviceGroup
        {
            get
            {
                if ( _userToDeviceGroup == null )
                    _userToDeviceGroup = new TableChanges<SecureUserToDeviceGroup, int>();
                return _userToDeviceGroup;
            }
            set
            {
                _userToDeviceGroup = value;
            }
        }

        [DataMember]
        private TableChanges<SecureUserToRole, int> UserToRole
        {
            get
            {
                if ( _userToRole == null )
                    _userToRole = new TableChanges<SecureUserToRole, int>();
                return _userToRole;
            }
            set
            {
                _userToRole = value;
            }
        }
        /// <summary>
        /// These backing fields start as null and are only ever created through the property
        /// getters, so code in this class should read the properties, not the fields.
        /// </summary>
        TableChanges<SecureCategory, int> _category;
        TableChanges<SecureCategoryToPermission, int> _categoryToPermission;
        TableChanges<SecureDomain, int> _domain;
        TableChanges<SecureMember, int> _member;
        TableChanges<SecureMemberToRole, int> _memberToRole;
        TableChanges<SecureMemberToSid, int> _memberToSid;
        TableChanges<SecurePermissionDependency, int> _permissionDependency;
        TableChanges<SecureRole, int> _role;
        TableChanges<SecureRoleToPermission, int> _roleToPermission;
        TableChanges<SecureUser, int> _user;
        TableChanges<SecureUserToDeviceGroup, int> _userToDeviceGroup;
        TableChanges<SecureUserToRole, int> _userToRole;

        /// <summary>
        /// Reading each property inside the block forces lazy creation before its Load runs, so
        /// Load never acts on a null collection.
        /// </summary>
        public SecurityCache Load()
        {
            // The using block disposes the data context once all eleven loads finish or one of
            // them throws. In the throwing case, tables loaded before the failure keep their new
            // data and later ones are left untouched.
            using (SecureDataContext dc = new SecureDataContext(ConnectionPool.Checkout()))
            {
                // Category and CategoryToPermission pass only the context's SelectByTimestamp
                // method; unlike most tables here, no IsDeleted predicate or Id selector is given.
                Category.Load ( dc.SecureCategory_SelectByTimestamp );
                CategoryToPermission.Load ( dc.SecureCategoryToPermission_SelectByTimestamp );
                // The two lambdas give TableChanges.Load the row's IsDeleted flag and its int Id,
                // matching the int key type of the collection.
                Domain.Load ( dc.SecureDomain_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                Member.Load ( dc.SecureMember_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                MemberToRole.Load ( dc.SecureMemberToRole_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                MemberToSid.Load ( dc.SecureMemberToSid_SelectByTimestamp );
                Role.Load ( dc.SecureRole_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                RoleToPermission.Load ( dc.SecureRoleToPermission_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                User.Load ( dc.SecureUser_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                UserToDeviceGroup.Load ( dc.SecureUserToDeviceGroup_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
                // The loads run one after another on the same context, in the order written, and
                // none depends on another's result.
                UserToRole.Load ( dc.SecureUserToRole_SelectByTimestamp, item => item.IsDeleted, item => item.Id );
            }

            // Returning this lets Load be chained with LoadStaticTables on the same instance.
            return this;
        }

        /// <summary>
        /// Only PermissionDependency is filled here, on a separate connection checkout, and Load
        /// never touches it, so without this call that collection stays empty.
        /// </summary>
        public SecurityCache LoadStaticTables()
        {
            using (SecureDataContext dc = new SecureDataContext(ConnectionPool.Checkout()))
            {
                // Like Category, this table is loaded with the select method alone, passing no
                // deleted flag or key selector.
                PermissionDependency.Load ( dc.SecurePermissionDependency_SelectByTimestamp );
            }

            return this;
        }
    }
}
