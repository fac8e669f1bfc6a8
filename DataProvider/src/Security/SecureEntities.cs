/*
 * Maps the security tables onto LINQ to SQL entities that the SecureDataContext procedures fill,
 * and marks them as data contracts so they can be serialized. Each has a database-generated Id
 * key, and most also carry an IsDeleted column. SecureMember and SecureSid each hold an EntitySet
 * of SecureMemberToSid rows, linked by IdSecureMember and IdSecureSid, and rebuild that set when
 * deserialized.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;

namespace DataProvider.Security
{
    [Table(Name = "dbo.SecureCategory")]
    [DataContract]
    public class SecureCategory
    {
        /// <summary>
        /// IsDbGenerated means the database assigns Id on insert and LINQ to SQL reads it back, so
        /// code does not set a new entity's Id.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.SecureCategoryToPermission")]
    [DataContract]
    public class SecureCategoryToPermission
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.SecureDomain")]
    [DataContract]
    public class SecureDomain
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// DataContractSerializer writes and expects members in Order, Id then IsDeleted, so
        /// changing these numbers changes which serialized elements are read.
        /// </summary>
        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecureMember")]
    [DataContract]
    public class SecureMember
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The initializer creates the set for instances built by code or by LINQ to SQL; the
        /// association's Storage names this field, so LINQ to SQL writes to it directly rather than
        /// through the property.
        /// </summary>
        private EntitySet<SecureMemberToSid> _SecureMemberToSids = new EntitySet<SecureMemberToSid>();

        /// <summary>
        /// Holds the SecureMemberToSid rows whose IdSecureMember equals this Id; the property has
        /// no DataMember, so the set is not serialized and is empty after deserialization.
        /// </summary>
        [Association(Name = "SecureMember_SecureMemberToSid", Storage = "_SecureMemberToSids", ThisKey = "Id", OtherKey = "IdSecureMember")]
        public EntitySet<SecureMemberToSid> SecureMemberToSids
        {
            get { return _SecureMemberToSids; }
            // Assign replaces the contents of the existing set instead of the field, keeping the
            // instance LINQ to SQL tracks.
            set { _SecureMemberToSids.Assign(value); }
        }

        /// <summary>
        /// DataContractSerializer runs no constructor or field initializer, so the set is made here.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Without this the field stays null after deserialization, so the getter would return
            // null and the setter's Assign would throw NullReferenceException.
            _SecureMemberToSids = new EntitySet<SecureMemberToSid>();
        }
    }

    [Table(Name = "dbo.SecureMemberToRole")]
    [DataContract]
    public class SecureMemberToRole
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecurePermissionDependency")]
    [DataContract]
    public class SecurePermissionDependency
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.SecureRole")]
    [DataContract]
    public class SecureRole
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecureRoleToPermission")]
    [DataContract]
    public class SecureRoleToPermission
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecureSid")]
    [DataContract]
    public class SecureSid
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        /// <summary>
        /// Same pattern as SecureMember, but OtherKey is IdSecureSid, so the set holds the
        /// SecureMemberToSid rows for this SID.
        /// </summary>
        private EntitySet<SecureMemberToSid> _SecureMemberToSids = new EntitySet<SecureMemberToSid>();

        [Association(Name = "SecureSid_SecureMemberToSid", Storage = "_SecureMemberToSids", ThisKey = "Id", OtherKey = "IdSecureSid")]
        public EntitySet<SecureMemberToSid> SecureMemberToSids
        {
            get { return _SecureMemberToSids; }
            set { _SecureMemberToSids.Assign(value); }
        }

        /// <summary>
        /// DataContractSerializer runs no constructor or field initializer, so the set is made here.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Recreated for the same reason as in SecureMember.OnDeserializing.
            _SecureMemberToSids = new EntitySet<SecureMemberToSid>();
        }
    }

    [Table(Name = "dbo.SecureUser")]
    [DataContract]
    public class SecureUser
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecureUserToDeviceGroup")]
    [DataContract]
    public class SecureUserToDeviceGroup
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }

    [Table(Name = "dbo.SecureUserToRole")]
    [DataContract]
    public class SecureUserToRole
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        [DataMember(Order = 1)]
        public int Id { get; set; }

        [Column]
        [DataMember(Order = 2)]
        public bool IsDeleted { get; set; }
    }
}
