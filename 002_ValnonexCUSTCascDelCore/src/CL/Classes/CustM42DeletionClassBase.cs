/*
 * Wraps one CUSTM42DeletionClassBase record as a typed object over a single DataRow. The row comes
 * either with a ConfigurationItem, through the internal constructor, or as the first row of an
 * SPSFragment's table, through TryCast, Create or Load. The property getters and setters read and
 * write that row directly. Save goes through the ConfigurationItem when there is one. Otherwise it
 * makes sure a fragment exists, copying the row's values into it, and then updates it. The display
 * expression is read from class metadata and cached per object.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.BizLayer;
using Valnonex.CUSTUtility.Core;
using ConvenienceLayerCore;

namespace Valnonex.CUSTCascDel.Core.CL.Classes
{
    public class CustM42DeletionClassBase : DataDefinition
    {
        /// <summary>
        /// Used when the row belongs to a ConfigurationItem. No fragment is set, so Save delegates
        /// to that item and never reaches ObtainFragment.
        /// </summary>
        internal CustM42DeletionClassBase(ConfigurationItem configurationItem, DataRow row)
        {
            _configurationItem = configurationItem;
            _dataRow = row;
        }
        /// <summary>
        /// Leaves both row and fragment unset. The properties need a row, so callers rely on
        /// TryCast, Create or Load to bind one first.
        /// </summary>
        public CustM42DeletionClassBase() { }

        #region Class

        /// <summary>
        /// ClassName and ClassId are set once, when the type is initialised. TryCast compares
        /// fragments with ClassId, and Create, Load and ObtainFragment request fragments with it.
        /// </summary>
        public static readonly string ClassName = "CUSTM42DeletionClassBase";
        public static readonly Guid ClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("CUSTM42DeletionClassBase");

        public string GetDisplayExpression()
        {
            return this.GetDisplayExpression(false);
        }

        /// <summary>
        /// Recomputes when the cache is empty or refresh is true. The cache is reset to "" before
        /// the lookup, so a missing metadata expression or a null/DBNull result yields "". Because
        /// "" counts as empty, such a record is looked up again on every call.
        /// </summary>
        public string GetDisplayExpression(bool refresh)
        {
            if (String.IsNullOrEmpty(_displayExpression) | refresh)
            {
                string expression = SPSDataEngineSchemaReader.ClassGetMetaInfo(ClassName, "DisplayExpression");
                _displayExpression = "";
                // The metadata expression is evaluated by ClassReader against this record's ID, so
                // the row must already hold an ID.
                object result = String.IsNullOrEmpty(expression) ? null : ClassReader.GetValue(ClassName, ID, expression);
                if (result != null && result != DBNull.Value) _displayExpression = result.ToString();
            }
            return _displayExpression;
        }

        /// <summary>
        /// Succeeds only when the fragment's ClassID equals ClassId. On a mismatch the out value
        /// stays null and false is returned. On a match the object wraps the given fragment and its
        /// first row.
        /// </summary>
        public static bool TryCast(SPSFragment spsFragment, out CustM42DeletionClassBase custm42deletion) 
        {
            custm42deletion = null;
            if (spsFragment.ClassID == ClassId)
            {
                custm42deletion = new CustM42DeletionClassBase();
                custm42deletion._fragment = spsFragment;
                custm42deletion._dataRow = spsFragment.FragmentTable.Rows[0];
            }
            return custm42deletion != null;
        }

        /// <summary>
        /// Creates a fragment under a fresh GUID and binds to its first row. There is no
        /// ConfigurationItem, so Save updates this fragment directly.
        /// </summary>
        public static CustM42DeletionClassBase Create()
        {
            CustM42DeletionClassBase result = new CustM42DeletionClassBase();
            result._fragment = FragmentRequest.CreateFragment(ClassId, Guid.NewGuid());
            result._dataRow = result._fragment.FragmentTable.Rows[0];
            return result;
        }

        /// <summary>
        /// Fetches the fragment for fragmentId and binds to its first row. As with Create, Save
        /// will update this fragment.
        /// </summary>
        public static CustM42DeletionClassBase Load(System.Guid fragmentId)
        {
            CustM42DeletionClassBase result = new CustM42DeletionClassBase();
            result._fragment = FragmentRequest.GetSPSFragment(ClassId, fragmentId);
            result._dataRow = result._fragment.FragmentTable.Rows[0];
            return result;
        }

        /// <summary>
        /// ObtainFragment must run before Update so that an object built from a bare row has a
        /// fragment to update.
        /// </summary>
        public void Save()
        {
            if (_configurationItem != null) _configurationItem.Save();
            else
            {
                ObtainFragment();
                _fragment.Update();
            }
        }

        /// <summary>
        /// Acts only when no fragment is held, which is the case for objects built by the internal
        /// constructor. It fetches the fragment by FragmentId and copies each column that is
        /// neither in _fragmentColumns nor prefixed "UsedInType". It then rebinds _dataRow to the
        /// fragment's row, so later reads and writes go to the fragment.
        /// </summary>
        private void ObtainFragment()
        {
            if (_fragment == null)
            {
                _fragment = FragmentRequest.GetSPSFragment(ClassId, this.FragmentId);
                //set all columns except the fragment columns since they are only stored in the fragment but
                //not inside the datarow
                foreach (DataColumn column in _fragment.FragmentTable.Columns)
                {
                    if (Array.IndexOf(DataDefinition._fragmentColumns, column.ColumnName) < 0 && !column.ColumnName.StartsWith("UsedInType")) _fragment[column.ColumnName] = _dataRow[column.ColumnName];
                }
                // The rebinding must follow the copy; done earlier, the copy would read the
                // fragment's own row instead of the old one.
                _dataRow = _fragment.FragmentTable.Rows[0];
            }
        }

        #endregion

        #region Getter / Setter

        ///<summary>
        ///Bezeichnung: Asql-Pfad
        ///</summary>
        public string AsqlPath
        {
            // The string properties share one pattern: a DBNull cell reads as null, and setting
            // null or "" stores DBNull. So a value set to "" reads back as null.
            get { if(_dataRow.IsNull("AsqlPath")) return null; else return (string)_dataRow["AsqlPath"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["AsqlPath"] = DBNull.Value; else _dataRow["AsqlPath"] = value; }
        }

        public Guid ID
        {
            // Cast with no null check, so the ID column must hold a value.
            get { return (System.Guid)_dataRow["ID"];}
        }

        public byte[] TimeStamp
        {
            // Returned as the byte array held in the row; the column must hold a value for the
            // cast to succeed.
            get { return (byte[])_dataRow["TimeStamp"];}
        }

        ///<summary>
        ///Bezeichnung: Rückpfad
        ///</summary>
        public string ReversePath
        {
            get { if(_dataRow.IsNull("ReversePath")) return null; else return (string)_dataRow["ReversePath"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["ReversePath"] = DBNull.Value; else _dataRow["ReversePath"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Where-Klausel
        ///</summary>
        public string WhereClause
        {
            get { if(_dataRow.IsNull("WhereClause")) return null; else return (string)_dataRow["WhereClause"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["WhereClause"] = DBNull.Value; else _dataRow["WhereClause"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Asql-Pfad
        ///<para>(Readonly)</para>
        ///</summary>
        public string AsqlNodes
        {
            get { if(_dataRow.IsNull("AsqlNodes")) return null; else return (string)_dataRow["AsqlNodes"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["AsqlNodes"] = DBNull.Value; else _dataRow["AsqlNodes"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Anzeigedefinition > Anzeigefeld-Objekt-ID
        ///</summary>
        public Guid ExpressionObjectID
        {
            // Read from the column "Expression-ObjectID", which DeletionQuery also selects under
            // the alias ObjectID.
            get { return (System.Guid)_dataRow["Expression-ObjectID"];}
        }

        ///<summary>
        ///Bezeichnung: Zielklasse
        ///</summary>
        public string TargetClass
        {
            get { if(_dataRow.IsNull("TargetClass")) return null; else return (string)_dataRow["TargetClass"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["TargetClass"] = DBNull.Value; else _dataRow["TargetClass"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Objekttyp
        ///</summary>
        public string SourceType
        {
            get { if(_dataRow.IsNull("SourceType")) return null; else return (string)_dataRow["SourceType"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["SourceType"] = DBNull.Value; else _dataRow["SourceType"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Zielattribut
        ///</summary>
        public string TargetAttribute
        {
            get { if(_dataRow.IsNull("TargetAttribute")) return null; else return (string)_dataRow["TargetAttribute"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["TargetAttribute"] = DBNull.Value; else _dataRow["TargetAttribute"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Nur lesen
        ///</summary>
        public bool ReadOnly
        {
            // Convert.ToBoolean turns a bit or numeric cell into a bool, with non-zero meaning
            // true. A DBNull cell makes it throw.
            get { return Convert.ToBoolean(_dataRow["ReadOnly"]);}
            set { _dataRow["ReadOnly"] = value; }
        }

        ///<summary>
        ///Bezeichnung: OnlyFragment
        ///<para>(Readonly)</para>
        ///</summary>
        public bool OnlyFragment
        {
            // DeletionQuery reads this column as well, and substitutes a constant 0 when the
            // schema has no OnlyFragment attribute.
            get { return Convert.ToBoolean(_dataRow["OnlyFragment"]);}
            set { _dataRow["OnlyFragment"] = value; }
        }

        ///<summary>
        ///Bezeichnung: Quellklasse
        ///</summary>
        public string SourceClass
        {
            get { if(_dataRow.IsNull("SourceClass")) return null; else return (string)_dataRow["SourceClass"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["SourceClass"] = DBNull.Value; else _dataRow["SourceClass"] = value; }
        }

        #endregion

    }
}
