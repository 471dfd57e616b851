/*
 * Wraps one CUSTM42DeletionClassTarget record as a typed object over a single DataRow, in the same
 * way as the rule wrapper. The row comes from a ConfigurationItem or from the first row of an
 * SPSFragment. Save either delegates to the item or copies the row into a fetched fragment and
 * updates it. Filter and TargetType read DBNull as null and store null or "" as DBNull.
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
    public class CustM42DeletionClassTarget : DataDefinition
    {
        /// <summary>
        /// Gives "CUSTM42DeletionClassTarget : X" for a TargetType of X. A null TargetType leaves
        /// the part after the colon empty.
        /// </summary>
        public override string ToString()
        { 
            return ClassName + " : " + TargetType; 
        }

        /// <summary>
        /// For rows owned by a ConfigurationItem. Save then calls that item's Save, and no fragment
        /// is involved.
        /// </summary>
        internal CustM42DeletionClassTarget(ConfigurationItem configurationItem, DataRow row)
        {
            _configurationItem = configurationItem;
            _dataRow = row;
        }
        public CustM42DeletionClassTarget() { }

        #region Class

        public static readonly string ClassName = "CUSTM42DeletionClassTarget";
        public static readonly Guid ClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("CUSTM42DeletionClassTarget");

        public string GetDisplayExpression()
        {
            return this.GetDisplayExpression(false);
        }

        /// <summary>
        /// Caches the metadata-driven display text. A result that is null, DBNull or "" is stored
        /// as "", which counts as empty, so it is looked up again on the next call.
        /// </summary>
        public string GetDisplayExpression(bool refresh)
        {
            if (String.IsNullOrEmpty(_displayExpression) | refresh)
            {
                string expression = SPSDataEngineSchemaReader.ClassGetMetaInfo(ClassName, "DisplayExpression");
                _displayExpression = "";
                object result = String.IsNullOrEmpty(expression) ? null : ClassReader.GetValue(ClassName, ID, expression);
                if (result != null && result != DBNull.Value) _displayExpression = result.ToString();
            }
            return _displayExpression;
        }

        /// <summary>
        /// Returns false and a null object unless the fragment's ClassID matches ClassId.
        /// </summary>
        public static bool TryCast(SPSFragment spsFragment, out CustM42DeletionClassTarget custm42deletionclasstarget) 
        {
            custm42deletionclasstarget = null;
            if (spsFragment.ClassID == ClassId)
            {
                custm42deletionclasstarget = new CustM42DeletionClassTarget();
                custm42deletionclasstarget._fragment = spsFragment;
                custm42deletionclasstarget._dataRow = spsFragment.FragmentTable.Rows[0];
            }
            return custm42deletionclasstarget != null;
        }

        /// <summary>
        /// Binds to the first row of a newly created fragment with a fresh GUID. Save later updates
        /// that fragment.
        /// </summary>
        public static CustM42DeletionClassTarget Create()
        {
            CustM42DeletionClassTarget result = new CustM42DeletionClassTarget();
            result._fragment = FragmentRequest.CreateFragment(ClassId, Guid.NewGuid());
            result._dataRow = result._fragment.FragmentTable.Rows[0];
            return result;
        }

        public static CustM42DeletionClassTarget Load(System.Guid fragmentId)
        {
            CustM42DeletionClassTarget result = new CustM42DeletionClassTarget();
            result._fragment = FragmentRequest.GetSPSFragment(ClassId, fragmentId);
            result._dataRow = result._fragment.FragmentTable.Rows[0];
            return result;
        }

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
        /// Runs only when no fragment is held. It copies every column except _fragmentColumns and
        /// those prefixed "UsedInType" from the old row, then rebinds _dataRow to the fragment's
        /// row.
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
                _dataRow = _fragment.FragmentTable.Rows[0];
            }
        }

        #endregion

        #region Getter / Setter

        ///<summary>
        ///Bezeichnung: Filter
        ///</summary>
        public string Filter
        {
            // A DBNull cell reads as null, and setting null or "" stores DBNull.
            get { if(_dataRow.IsNull("Filter")) return null; else return (string)_dataRow["Filter"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["Filter"] = DBNull.Value; else _dataRow["Filter"] = value; }
        }

        public byte[] TimeStamp
        {
            get { return (byte[])_dataRow["TimeStamp"];}
        }

        ///<summary>
        ///Bezeichnung: Zieltyp
        ///</summary>
        public string TargetType
        {
            // DeletionQuery selects this column through T(CUSTM42DeletionClassTarget) and resolves
            // it to a type ID.
            get { if(_dataRow.IsNull("TargetType")) return null; else return (string)_dataRow["TargetType"]; }
            set { if(string.IsNullOrEmpty(value)) _dataRow["TargetType"] = DBNull.Value; else _dataRow["TargetType"] = value; }
        }

        public Guid ID
        {
            get { return (System.Guid)_dataRow["ID"];}
        }
        
        ///<summary>
        ///Bezeichnung: Anzeigedefinition > Anzeigefeld-Objekt-ID
        ///</summary>
        public Guid ExpressionObjectID
        {
            get { return (System.Guid)_dataRow["Expression-ObjectID"];}
        }
        
        #endregion

    }
}
