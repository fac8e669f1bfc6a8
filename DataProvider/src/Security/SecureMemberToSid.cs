/*
 * Maps one row of the dbo.SecureMemberToSid link table, which ties a SecureMember to a SecureSid,
 * as a LINQ to SQL entity that also serializes as a data contract. Every setter raises
 * PropertyChanging before it writes a field and PropertyChanged after it, so a change-tracking
 * DataContext can record original values and detect edits. The two association properties keep
 * both sides in step: they move this row between the parents' SecureMemberToSids collections and
 * copy the parent's Id into the matching key field. The key setters throw once the matching
 * reference is loaded or assigned, so a key and its reference cannot disagree. Initialize resets
 * both references at construction and again before deserialization.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;
using System.Web;

namespace DataProvider.Security
{
    [Table(Name = "dbo.SecureMemberToSid")]
    [DataContract]
    public class SecureMemberToSid : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance with an empty property name is reused for every PropertyChanging
        /// event, because that event only signals that some change is about to happen.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _Id;

        private int _IdSecureSid;

        private int _IdSecureMember;

        private bool _IsBuiltIn;

        private EntityRef<SecureMember> _SecureMember;

        private EntityRef<SecureSid> _SecureSid;

        public SecureMemberToSid()
        {
            this.Initialize();
        }

        /// <summary>
        /// The database identity column generates the value, and AutoSync.OnInsert copies it back
        /// into _Id after an insert; UpdateCheck.Never leaves it out of optimistic concurrency
        /// checks.
        /// </summary>
        [Column(Storage = "_Id", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        [DataMember(Order = 1)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        [Column(Storage = "_IdSecureSid", DbType = "Int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        [DataMember(Order = 2)]
        public int IdSecureSid
        {
            get
            {
                return this._IdSecureSid;
            }
            set
            {
                if ((this._IdSecureSid != value))
                {
                    // After SecureSid is loaded or assigned, a direct key change would point
                    // somewhere other than the reference, so the setter throws; change the
                    // association property instead.
                    if (this._SecureSid.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._IdSecureSid = value;
                    this.SendPropertyChanged("IdSecureSid");
                }
            }
        }

        [Column(Storage = "_IdSecureMember", DbType = "Int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        [DataMember(Order = 3)]
        public int IdSecureMember
        {
            get
            {
                return this._IdSecureMember;
            }
            set
            {
                if ((this._IdSecureMember != value))
                {
                    // Same guard as IdSecureSid, applied against the SecureMember reference.
                    if (this._SecureMember.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._IdSecureMember = value;
                    this.SendPropertyChanged("IdSecureMember");
                }
            }
        }

        [Column(Storage = "_IsBuiltIn", DbType = "Bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        [DataMember(Order = 4)]
        public bool IsBuiltIn
        {
            get
            {
                return this._IsBuiltIn;
            }
            set
            {
                if ((this._IsBuiltIn != value))
                {
                    this.SendPropertyChanging();
                    this._IsBuiltIn = value;
                    this.SendPropertyChanged("IsBuiltIn");
                }
            }
        }

        /// <summary>
        /// DeleteOnNull means that setting SecureMember to null marks this link row for deletion
        /// instead of saving it with an empty key.
        /// </summary>
        [Association(Name = "SecureMember_SecureMemberToSid", Storage = "_SecureMember", ThisKey = "IdSecureMember", OtherKey = "Id", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public SecureMember SecureMember
        {
            get
            {
                return this._SecureMember.Entity;
            }
            set
            {
                SecureMember previousValue = this._SecureMember.Entity;
                // The second condition lets the first assignment through even when it passes null
                // onto a null default, so the reference is recorded as assigned and the key is
                // set, for example to 0.
                if (((previousValue != value)
                        || (this._SecureMember.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before the old parent's collection is updated,
                        // so anything that reads this property during that removal already sees no
                        // parent.
                        this._SecureMember.Entity = null;
                        previousValue.SecureMemberToSids.Remove(this);
                    }
                    this._SecureMember.Entity = value;
                    if ((value != null))
                    {
                        value.SecureMemberToSids.Add(this);
                        // Writing the field directly skips the IdSecureMember guard, which would
                        // throw now that the reference is assigned, and keeps the key equal to the
                        // parent's current Id.
                        this._IdSecureMember = value.Id;
                    }
                    else
                    {
                        // With no parent the key falls back to 0; together with DeleteOnNull, the
                        // row is removed rather than saved with that key.
                        this._IdSecureMember = default(int);
                    }
                    this.SendPropertyChanged("SecureMember");
                }
            }
        }

        /// <summary>
        /// Works like SecureMember but for the SecureSid side, updating
        /// SecureSid.SecureMemberToSids and _IdSecureSid.
        /// </summary>
        [Association(Name = "SecureSid_SecureMemberToSid", Storage = "_SecureSid", ThisKey = "IdSecureSid", OtherKey = "Id", IsForeignKey = true, DeleteOnNull = true, DeleteRule = "CASCADE")]
        public SecureSid SecureSid
        {
            get
            {
                return this._SecureSid.Entity;
            }
            set
            {
                SecureSid previousValue = this._SecureSid.Entity;
                if (((previousValue != value)
                        || (this._SecureSid.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._SecureSid.Entity = null;
                        previousValue.SecureMemberToSids.Remove(this);
                    }
                    this._SecureSid.Entity = value;
                    if ((value != null))
                    {
                        value.SecureMemberToSids.Add(this);
                        this._IdSecureSid = value.Id;
                    }
                    else
                    {
                        this._IdSecureSid = default(int);
                    }
                    this.SendPropertyChanged("SecureSid");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called before any field write, so a subscribed tracker can take a copy of the unchanged
        /// entity first.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A default EntityRef holds no loaded or assigned value, so the key setters stay usable
        /// and the association setters treat the first assignment as a change.
        /// </summary>
        private void Initialize()
        {
            this._SecureMember = default(EntityRef<SecureMember>);
            this._SecureSid = default(EntityRef<SecureSid>);
        }

        [global::System.Runtime.Serialization.OnDeserializing()]
        [global::System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            // The data contract serializer does not run constructors, so the references are reset
            // here before the members are filled in.
            Initialize();
        }
    }
}
