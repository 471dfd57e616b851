/*
 * Presents one record of the class named "SPSCommonClassBase" as typed properties over a DataRow.
 * The row is backed either by a configuration item given to the internal constructor or by a
 * fragment set by TryCast, Create or Load. Scalar properties read and write that row directly,
 * turning DBNull into null and back. Relation properties load a FragmentRequestRelated by class
 * name and relation name and return its DataTable, while the Add and Set methods register a
 * reference between another fragment and this one. In fragment mode ObtainFragment fetches the
 * fragment at most once and rebinds the row to it, and Save persists through whichever backing is
 * present.
 */
namespace Valnonex.CUSTCascDel.Core.CL.Classes
{
    using System;
    using System.Data;
    using ConvenienceLayerCore;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.DataReader;
    
    /// <summary>SPS Common class base
    /// </summary> 
    public class SpsCommonClassBase : DataDefinition
    {
        /// <summary>
        /// Passed to the schema reader and ClassReader in GetDisplayExpression. The relation
        /// lookups below repeat the same text as a literal instead of reading this field, so both
        /// must change together.
        /// </summary>
        public readonly static string ClassName = "SPSCommonClassBase";
        
        /// <summary>
        /// Resolved once, in the static initializer, by asking the schema reader for the id of the
        /// class name. TryCast compares against it, and Create, Load and ObtainFragment pass it to
        /// FragmentRequest. An exception thrown by that lookup surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        public readonly static Guid ClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase");
        
        /// <summary>
        /// Configuration-item mode: the caller supplies the row. Because _configurationItem is
        /// non-null, Save, every relation read and every Add or Set call take the
        /// configuration-item branch, so ObtainFragment is never reached through them.
        /// </summary>
        internal SpsCommonClassBase(ConvenienceLayerCore.ConfigurationItem configurationItem, DataRow row)
        {
            this._configurationItem = configurationItem;
            this._dataRow = row;
        }
        
        /// <summary>
        /// Assigns neither _fragment nor _dataRow. The static factories set both immediately after
        /// calling it, and every property reads _dataRow.
        /// </summary>
        public SpsCommonClassBase()
        {
        }
        
        /// <summary>
        /// Returns the cached expression when one is present, exactly as
        /// GetDisplayExpression(false).
        /// </summary>
        public String GetDisplayExpression()
        {
            return this.GetDisplayExpression(false);
        }
        
        /// <summary>
        /// Reads the class's DisplayExpression metadata from the schema, then asks ClassReader for
        /// the value it names for this record's ID. The text is cached in _displayExpression, and
        /// refresh = true forces a new lookup even when a value is cached.
        /// </summary>
        public String GetDisplayExpression(Boolean refresh)
        {
            // The single | evaluates both operands, which is harmless here. Because the test is
            // IsNullOrEmpty, a result of "" never counts as cached: an object whose class has no
            // DisplayExpression metadata repeats the schema lookup on every call.
            if ((String.IsNullOrEmpty(this._displayExpression) | refresh))
            {
                String metaInfo = SPSDataEngineSchemaReader.ClassGetMetaInfo(ClassName, "DisplayExpression");
                // Cleared before the lookup, so a refresh that finds no value returns "" rather
                // than the text from an earlier call.
                this._displayExpression = "";
                // Without metadata, ClassReader is not called and obj stays null. The call uses
                // this.ID, so the row's ID column must already hold a Guid.
                Object obj = (String.IsNullOrEmpty(metaInfo) ? null : ClassReader.GetValue(ClassName, this.ID, metaInfo));
                // Both a CLR null and a database null count as no value, and either leaves the
                // cached text empty.
                if (((obj != null) 
                            && (obj != DBNull.Value)))
                {
                    this._displayExpression = obj.ToString();
                }
            }
            return this._displayExpression;
        }
        
        /// <summary>
        /// Wraps an existing fragment only when its ClassID equals ClassId exactly. For a fragment
        /// whose ClassID is any other Guid, spscommon stays null and false is returned without
        /// touching the fragment.
        /// </summary>
        public static Boolean TryCast(SPSFragment spsFragment, out SpsCommonClassBase spscommon)
        {
            spscommon = null;
            // Identity test on the Guid only; the fragment's contents are not inspected.
            if ((spsFragment.ClassID == ClassId))
            {
                spscommon = new SpsCommonClassBase();
                spscommon._fragment = spsFragment;
                // Binds to the first row of the fragment's table. If that table has no rows, the
                // indexer throws here.
                spscommon._dataRow = spsFragment.FragmentTable.Rows[0];
            }
            return (spscommon != null);
        }
        
        /// <summary>
        /// Starts a new record: CreateFragment gets this class's id and a freshly generated Guid.
        /// No configuration item is set, so a later Save goes through _fragment.Update.
        /// </summary>
        public static SpsCommonClassBase Create()
        {
            SpsCommonClassBase spsCommonClassBase = new SpsCommonClassBase();
            // Guid.NewGuid makes the fragment id unique per call, so two calls never share a
            // record.
            spsCommonClassBase._fragment = FragmentRequest.CreateFragment(ClassId, Guid.NewGuid());
            spsCommonClassBase._dataRow = spsCommonClassBase._fragment.FragmentTable.Rows[0];
            return spsCommonClassBase;
        }
        
        /// <summary>
        /// Fetches an existing fragment of this class by id and binds to its first row, like
        /// Create. No configuration item is involved.
        /// </summary>
        public static SpsCommonClassBase Load(Guid fragmentId)
        {
            SpsCommonClassBase spsCommonClassBase = new SpsCommonClassBase();
            spsCommonClassBase._fragment = FragmentRequest.GetSPSFragment(ClassId, fragmentId);
            spsCommonClassBase._dataRow = spsCommonClassBase._fragment.FragmentTable.Rows[0];
            return spsCommonClassBase;
        }
        
        /// <summary>
        /// The configuration item takes precedence whenever it is set. Otherwise the fragment is
        /// ensured first, because an instance may hold only a row, and _fragment would then still
        /// be null when Update is called.
        /// </summary>
        public void Save()
        {
            if ((this._configurationItem != null))
            {
                this._configurationItem.Save();
            }
            else
            {
                // For instances from Create, Load or TryCast, _fragment is already set and this
                // call does nothing.
                this.ObtainFragment();
                this._fragment.Update();
            }
        }
        
        /// <summary>
        /// Lazily gives a row-only instance a fragment of its own. Later writes then go into the
        /// fragment's row, so that Update and the relation calls see them.
        /// </summary>
        private void ObtainFragment()
        {
            // The null guard means the fetch and copy run at most once per instance. Calling it
            // again after the rebind leaves in-memory changes untouched.
            if ((this._fragment == null))
            {
                // Fetched by this.FragmentId, so that id must identify the same record the current
                // row describes.
                this._fragment = FragmentRequest.GetSPSFragment(ClassId, this.FragmentId);
                foreach (DataColumn dataColumn in this._fragment.FragmentTable.Columns)
                {
                    // Columns named in _fragmentColumns and any whose name starts with
                    // "UsedInType" keep the values just fetched. Every other column of the
                    // fragment table is overwritten from the current row. For example, a State
                    // changed in memory before the first Save is carried into the fragment. A
                    // fragment column absent from the current row makes the DataRow indexer throw.
                    if (((Array.IndexOf(_fragmentColumns, dataColumn.ColumnName) < 0) 
                                && !dataColumn.ColumnName.StartsWith("UsedInType")))
                    {
                        // The copy runs before the rebind below. Reversing the order would copy
                        // the fragment's row onto itself and lose pending edits.
                        this._fragment[dataColumn.ColumnName] = this._dataRow[dataColumn.ColumnName];
                    }
                }
                // From here on, setters write into the fragment's row. The previously held row no
                // longer receives changes.
                this._dataRow = this._fragment.FragmentTable.Rows[0];
            }
        }

        /// <summary>
        /// Read-only, with no null handling: if the column holds DBNull, unboxing to Guid throws
        /// InvalidCastException.
        /// </summary>
        public Guid ExpressionObjectID
        {
            get
            {
                return ((Guid)(this._dataRow["Expression-ObjectID"]));
            }
        }

        /// <summary>
        /// Read-only. Unlike the other columns, the row column name is hyphenated; a database null
        /// becomes null.
        /// </summary>
        public Nullable<Guid> SecurityOU
        {
            get
            {
                if (this._dataRow.IsNull("Security-OU"))
                {
                    return null;
                }
                else
                {
                    return ((Guid)(this._dataRow["Security-OU"]));
                }
            }
        }
        
        /// <summary>
        /// Unboxing to the enum succeeds only when the stored value's type matches the enum's
        /// underlying type. Unlike Category, no numeric conversion is applied.
        /// </summary>
        public Nullable<Valnonex.CUSTCascDel.Core.CL.Pickups.PlWeWorkflowEngineValidityPickup> Validity
        {
            get
            {
                if (this._dataRow.IsNull("Validity"))
                {
                    return null;
                }
                else
                {
                    return ((Valnonex.CUSTCascDel.Core.CL.Pickups.PlWeWorkflowEngineValidityPickup)(this._dataRow["Validity"]));
                }
            }
            // Assigning null stores DBNull.Value, which makes the getter return null again. Any
            // other value is stored as the boxed enum.
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["Validity"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["Validity"] = value;
                }
            }
        }
        
        /// <summary>
        /// Same DBNull-to-null mapping and unboxing rule as Validity, applied to the State column
        /// with its own enum type.
        /// </summary>
        public Nullable<Valnonex.CUSTCascDel.Core.CL.Pickups.SpsCommonPickupObjectStatus> State
        {
            get
            {
                if (this._dataRow.IsNull("State"))
                {
                    return null;
                }
                else
                {
                    return ((Valnonex.CUSTCascDel.Core.CL.Pickups.SpsCommonPickupObjectStatus)(this._dataRow["State"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["State"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["State"] = value;
                }
            }
        }
        
        /// <summary>
        /// No check ties this to ValidFrom: neither setter compares the two, so an end date earlier
        /// than the start date is accepted.
        /// </summary>
        public Nullable<DateTime> ValidUntil
        {
            get
            {
                if (this._dataRow.IsNull("ValidUntil"))
                {
                    return null;
                }
                else
                {
                    return ((DateTime)(this._dataRow["ValidUntil"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["ValidUntil"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["ValidUntil"] = value;
                }
            }
        }
        
        /// <summary>
        /// A plain nullable Guid column. Unlike OU or Location, it has no DataTable accessor and no
        /// Set method.
        /// </summary>
        public Nullable<Guid> SourceProcess
        {
            get
            {
                if (this._dataRow.IsNull("SourceProcess"))
                {
                    return null;
                }
                else
                {
                    return ((Guid)(this._dataRow["SourceProcess"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["SourceProcess"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["SourceProcess"] = value;
                }
            }
        }
        
        /// <summary>
        /// The Reason column uses the same null mapping and exact unboxing rule as State.
        /// </summary>
        public Nullable<Valnonex.CUSTCascDel.Core.CL.Pickups.SpsCommonPickupObjectStateReason> Reason
        {
            get
            {
                if (this._dataRow.IsNull("Reason"))
                {
                    return null;
                }
                else
                {
                    return ((Valnonex.CUSTCascDel.Core.CL.Pickups.SpsCommonPickupObjectStateReason)(this._dataRow["Reason"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["Reason"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["Reason"] = value;
                }
            }
        }
        
        /// <summary>
        /// Stores the DateTime exactly as passed; nothing here converts time zones or checks its
        /// Kind.
        /// </summary>
        public Nullable<DateTime> ValidFrom
        {
            get
            {
                if (this._dataRow.IsNull("ValidFrom"))
                {
                    return null;
                }
                else
                {
                    return ((DateTime)(this._dataRow["ValidFrom"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["ValidFrom"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["ValidFrom"] = value;
                }
            }
        }
        
        /// <summary>
        /// Read-only and not null-safe: DBNull makes the cast throw. The cast copies no bytes, so
        /// the caller receives the array object held by the row.
        /// </summary>
        public System.Byte[] TimeStamp
        {
            get
            {
                return ((System.Byte[])(this._dataRow["TimeStamp"]));
            }
        }
        
        /// <summary>
        /// Read-only, and GetDisplayExpression depends on it. A DBNull in the ID column throws
        /// InvalidCastException instead of returning an empty Guid.
        /// </summary>
        public Guid ID
        {
            get
            {
                return ((Guid)(this._dataRow["ID"]));
            }
        }
        
        /// <summary>
        /// Convert.ToInt32 accepts any numeric storage type. For example, a stored Int64 of 5 gives
        /// 5, a stored decimal 2.5 gives 2 and 3.5 gives 4 (rounding to even), and an Int64 above
        /// Int32.MaxValue throws OverflowException.
        /// </summary>
        public Nullable<Int32> Category
        {
            get
            {
                if (this._dataRow.IsNull("Category"))
                {
                    return null;
                }
                else
                {
                    return Convert.ToInt32(this._dataRow["Category"]);
                }
            }
            // Stores the int itself, so the DataRow converts it to the column's type on
            // assignment.
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["Category"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["Category"] = value;
                }
            }
        }
        
        /// <summary>
        /// Read-only. It reads the "Security-Location" column, which is separate from the
        /// "Location" column behind Location_AsGuid.
        /// </summary>
        public Nullable<Guid> SecurityLocation
        {
            get
            {
                if (this._dataRow.IsNull("Security-Location"))
                {
                    return null;
                }
                else
                {
                    return ((Guid)(this._dataRow["Security-Location"]));
                }
            }
        }

        /// <summary>
        /// A settable nullable Guid. Null is stored as DBNull.Value.
        /// </summary>
        public Nullable<Guid> TypeID
        {
            get
            {
                if (this._dataRow.IsNull("TypeID"))
                {
                    return null;
                }
                else
                {
                    return ((Guid)(this._dataRow["TypeID"]));
                }
            }
            set
            {
                if ((value.HasValue == false))
                {
                    this._dataRow["TypeID"] = DBNull.Value;
                }
                else
                {
                    this._dataRow["TypeID"] = value;
                }
            }
        }
        
        /// <summary>
        /// Read-only. It reads "Security-CostCenter", not the "CostCenter" column used by
        /// CostCenter_AsGuid.
        /// </summary>
        public Nullable<Guid> SecurityCostCenter
        {
            get
            {
                if (this._dataRow.IsNull("Security-CostCenter"))
                {
                    return null;
                }
                else
                {
                    return ((Guid)(this._dataRow["Security-CostCenter"]));
                }
            }
        }

        /// <summary>
        /// Each get runs a fresh Load on the relation and returns its DataTable, so nothing is
        /// cached between reads. The relation is looked up by class name and the name
        /// "ServiceBookings" on the configuration item's object or on this instance's fragment.
        /// </summary>
        public System.Data.DataTable ServiceBookings_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "ServiceBookings"];
                    // Scopes the relation object to this record before loading. The fragment
                    // branch makes no such assignment and takes the relation from the fragment
                    // fetched for this.FragmentId.
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    // A first relation read in fragment mode can, as a side effect of a getter,
                    // fetch the fragment and rebind _dataRow.
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "ServiceBookings"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Picks the same "ServiceBookings" relation object the getter uses and registers the
        /// reference on it. This method does not call Save.
        /// </summary>
        public void AddServiceBookings(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "ServiceBookings"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "ServiceBookings"];
            }
            // Argument order is the referenced fragment first, then this record's fragment id.
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Same load pattern as ServiceBookings_DataTable, for the "Service" relation; every get
        /// reloads.
        /// </summary>
        public System.Data.DataTable Service_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Service"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Service"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference to the "Service" relation via AddRef, choosing the configuration-item
        /// or fragment relation object exactly as the getter does.
        /// </summary>
        public void AddService(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Service"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Service"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Returns Guid.Empty when the OU column is null, so a caller cannot tell a null from a
        /// stored empty Guid. It reads only the row and never loads the relation.
        /// </summary>
        public Guid OU_AsGuid
        {
            get
            {
                return (this._dataRow.IsNull("OU") ? Guid.Empty : ((Guid)(this._dataRow["OU"])));
            }
        }
        
        /// <summary>
        /// Loads the "OU" relation table for this record; in fragment mode the first call may fetch
        /// the fragment.
        /// </summary>
        public System.Data.DataTable OU_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "OU"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "OU"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Despite the Set name, it makes the same AddRef call as the Add methods. This method
        /// itself removes no earlier reference.
        /// </summary>
        public void SetOU(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "OU"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "OU"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Reloads the "Bookings" relation on each get, using the configuration item when present
        /// and the fragment otherwise.
        /// </summary>
        public System.Data.DataTable Bookings_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Bookings"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Bookings"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers referencedFragmentId on the "Bookings" relation against this.FragmentId.
        /// </summary>
        public void AddBookings(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Bookings"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Bookings"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Loads the "Tasks" relation table, fetching the fragment first in fragment mode.
        /// </summary>
        public System.Data.DataTable Tasks_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Tasks"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Tasks"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "Tasks" relation. Calling it twice with the same id makes two
        /// AddRef calls; nothing here checks for duplicates.
        /// </summary>
        public void AddTasks(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Tasks"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Tasks"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Loads the "RelatedDependentObject" relation afresh on every access.
        /// </summary>
        public System.Data.DataTable RelatedDependentObject_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "RelatedDependentObject"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "RelatedDependentObject"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers a reference on the "RelatedDependentObject" relation, choosing the source
        /// object the same way as the getter.
        /// </summary>
        public void AddRelatedDependentObject(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "RelatedDependentObject"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "RelatedDependentObject"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Returns the freshly loaded "Memorandums" relation table.
        /// </summary>
        public System.Data.DataTable Memorandums_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Memorandums"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Memorandums"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "Memorandums" relation against this record's fragment id.
        /// </summary>
        public void AddMemorandums(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Memorandums"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Memorandums"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Guid.Empty stands in for a null "CostCenter" column; no relation is loaded.
        /// </summary>
        public Guid CostCenter_AsGuid
        {
            get
            {
                return (this._dataRow.IsNull("CostCenter") ? Guid.Empty : ((Guid)(this._dataRow["CostCenter"])));
            }
        }
        
        /// <summary>
        /// Loads the "CostCenter" relation table for this record.
        /// </summary>
        public System.Data.DataTable CostCenter_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "CostCenter"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "CostCenter"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Uses AddRef on the "CostCenter" relation, like every Add method. Any earlier reference
        /// is not removed here.
        /// </summary>
        public void SetCostCenter(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "CostCenter"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "CostCenter"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Returns Guid.Empty when "Responsible" is null, otherwise the stored Guid from the row.
        /// </summary>
        public Guid Responsible_AsGuid
        {
            get
            {
                return (this._dataRow.IsNull("Responsible") ? Guid.Empty : ((Guid)(this._dataRow["Responsible"])));
            }
        }
        
        /// <summary>
        /// Loads the "Responsible" relation afresh on each get.
        /// </summary>
        public System.Data.DataTable Responsible_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Responsible"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Responsible"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers referencedFragmentId on the "Responsible" relation, with the same AddRef call
        /// as the Add methods.
        /// </summary>
        public void SetResponsible(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Responsible"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Responsible"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Loads the relation named "Representitives"; the literal must match the relation name
        /// exactly as the schema holds it.
        /// </summary>
        public System.Data.DataTable Representitives_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Representitives"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Representitives"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "Representitives" relation, whose key is written exactly as in
        /// the getter.
        /// </summary>
        public void AddRepresentitives(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Representitives"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Representitives"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Returns Guid.Empty for a null "Location" column. It is independent of the
        /// "Security-Location" column read by SecurityLocation.
        /// </summary>
        public Guid Location_AsGuid
        {
            get
            {
                return (this._dataRow.IsNull("Location") ? Guid.Empty : ((Guid)(this._dataRow["Location"])));
            }
        }
        
        /// <summary>
        /// Loads the "Location" relation table, fetching the fragment first in fragment mode.
        /// </summary>
        public System.Data.DataTable Location_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Location"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Location"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers a reference on the "Location" relation. The Set name implies no replacement
        /// logic in this method.
        /// </summary>
        public void SetLocation(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Location"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Location"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }
        
        /// <summary>
        /// Loads the "FormForShoppingCarts" relation table afresh on each access.
        /// </summary>
        public System.Data.DataTable FormForShoppingCarts_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "FormForShoppingCarts"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "FormForShoppingCarts"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "FormForShoppingCarts" relation for this record.
        /// </summary>
        public void AddFormForShoppingCarts(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "FormForShoppingCarts"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "FormForShoppingCarts"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Returns the loaded "Orders" relation table; a reference added since the previous read is
        /// picked up only by a new get.
        /// </summary>
        public System.Data.DataTable Orders_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Orders"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Orders"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers referencedFragmentId on the "Orders" relation against this.FragmentId.
        /// </summary>
        public void AddOrders(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Orders"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Orders"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Loads the "WorkflowErrors" relation for this record on every get.
        /// </summary>
        public System.Data.DataTable WorkflowErrors_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "WorkflowErrors"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "WorkflowErrors"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "WorkflowErrors" relation, using the configuration item's object
        /// when one is set.
        /// </summary>
        public void AddWorkflowErrors(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "WorkflowErrors"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "WorkflowErrors"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }
        
        /// <summary>
        /// Loads the "ShoppingCarts" relation table, following the same two-branch pattern as the
        /// other relation getters.
        /// </summary>
        public System.Data.DataTable ShoppingCarts_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "ShoppingCarts"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "ShoppingCarts"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers a reference on the "ShoppingCarts" relation; in fragment mode the first such
        /// call may fetch the fragment.
        /// </summary>
        public void AddShoppingCarts(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "ShoppingCarts"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "ShoppingCarts"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Reloads the "Appointments" relation table on each access.
        /// </summary>
        public System.Data.DataTable Appointments_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Appointments"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "Appointments"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Adds a reference on the "Appointments" relation against this record's fragment id.
        /// </summary>
        public void AddAppointments(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "Appointments"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "Appointments"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }

        /// <summary>
        /// Loads the "RelatedBackupObject" relation table; a configuration item, when present, is
        /// scoped to this record before loading.
        /// </summary>
        public System.Data.DataTable RelatedBackupObject_DataTable
        {
            get
            {
                if ((this._configurationItem != null))
                {
                    FragmentRequestRelated temp = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "RelatedBackupObject"];
                    temp.FragmentID = this.FragmentId;
                    temp.Load();
                    return temp.DataTable;
                }
                else
                {
                    this.ObtainFragment();
                    FragmentRequestRelated temp = this._fragment.Related["SPSCommonClassBase", "RelatedBackupObject"];
                    temp.Load();
                    return temp.DataTable;
                }
            }
        }
        
        /// <summary>
        /// Registers referencedFragmentId on the "RelatedBackupObject" relation. Like every Add and
        /// Set method here, it leaves saving to the caller.
        /// </summary>
        public void AddRelatedBackupObject(Guid referencedFragmentId)
        {
            FragmentRequestRelated fragmentRequestRelated;
            if ((this._configurationItem != null))
            {
                fragmentRequestRelated = this._configurationItem.SpsObject.Related["SPSCommonClassBase", "RelatedBackupObject"];
            }
            else
            {
                this.ObtainFragment();
                fragmentRequestRelated = this._fragment.Related["SPSCommonClassBase", "RelatedBackupObject"];
            }
            fragmentRequestRelated.AddRef(referencedFragmentId, this.FragmentId);
        }
    }
}
