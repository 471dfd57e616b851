/*
 * Wraps one data-layer object of type CUSTM42DeletionType behind typed accessors for its mandatory
 * CustM42DeletionClassBase and SpsCommonClassBase fragments and its list of
 * CustM42DeletionClassTarget fragments. Instances come only from the static factories: TryCast and
 * Cast wrap an existing object, Create makes a new one, and TryLoad, Load and LoadByFragmentID
 * fetch one by ID; each path calls SetupClasses. While RepositoryEnabled is true, a static
 * repository keyed by object ID lets Create and TryLoad hand back the same instance for the same
 * ID. The target list is reread from the data layer on each read of its property, and the add,
 * delete and clear methods change the object and the local list together.
 */
using Valnonex.CUSTCascDel.Core.CL.Classes;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.BizLayer;
using talnerex.SPS.BizLayer.Services.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.ComponentModel.DataAnnotations;
using ConvenienceLayerCore;

namespace Valnonex.CUSTCascDel.Core.CL.Types
{
    public class CustM42DeletionType : ConfigurationItem
    {
        private Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassBase _custm42deletionclassbase;
        private Valnonex.CUSTCascDel.Core.CL.Classes.SpsCommonClassBase _spscommonclassbase;
        private List<Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget> _custm42deletionclasstarget;

        /// <summary>
        /// Overrides the normal ToString-method and returns the TypeName and CustM42DeletionClassBase.SourceClass
        /// </summary>
        /// <returns>The new string</returns>
        public override string ToString()
        {
            // Delete sets the base class wrapper to null, so calling this on a deleted instance
            // throws.
            return (TypeName + " : " + CustM42DeletionClassBase.SourceClass);
        }


        /// <summary>
        /// This SortedList enables a direct accesss to all Targets of the Type. Use this only as a convenience, as this list may not be up to date!
        /// </summary>
        public SortedList<string, Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget> Targets
        {
            // Reloads the targets through the CustM42DeletionClassTarget property and builds a new
            // case-insensitive map keyed by TargetType on every read; when two targets share a
            // TargetType, ignoring case, the later one replaces the earlier.
            get
            {
                SortedList<string, Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget> i = new SortedList<string, Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget>(StringComparer.OrdinalIgnoreCase);
                foreach (Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget j in CustM42DeletionClassTarget)
                {
                    i[j.TargetType] = j;
                }
                return i;
            }
        }

        /// <summary>
        /// Returns the Schema ObjectType of the SourceType. May throw an exception if the cached schema is out of date!
        /// </summary>
        /// <returns>Returns a representation of the SPS Schema of the Type</returns>
        public ObjectType GetObjectType()
        {
            ObjectType typ;
			// Returns null rather than throwing when the source type name is not in the cached
			// schema.
			return SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(CustM42DeletionClassBase.SourceType, out typ) ? typ : null;
        }

        /// <summary>
        /// Returns the Schema ObjectClass of the SourceClass. May throw an exception if the cached schema is out of date!
        /// </summary>
        /// <returns>Returns a representation of the SPS Schema of the Class</returns>
        public ObjectClass GetObjectClass()
        {
            ObjectClass cls;
            return SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(CustM42DeletionClassBase.SourceClass, out cls) ? cls : null;
        }

        /// <summary>
        /// Only Create and TryLoad add to this, and only while _repositoryEnabled is true.
        /// </summary>
        private static readonly Dictionary<Guid, CustM42DeletionType> _repository = new Dictionary<Guid, CustM42DeletionType>();
        private static bool _repositoryEnabled = false;
        public static bool RepositoryEnabled
        {
            get
            {
                return _repositoryEnabled;
            }
            set
            {
                _repositoryEnabled = value;
                // Disabling empties the cache, so from then on TryLoad always goes to the data
                // layer until caching is enabled again.
                if (!_repositoryEnabled) _repository.Clear();
            }
        }


        public Guid? SelectedTypeId = null;
        public Guid? SelectedClassId = null;
        public string RootNode = null;

        /// <summary>
        /// Private so that instances are made only through the static factories, which set
        /// _spsObject and call SetupClasses.
        /// </summary>
        private CustM42DeletionType()
        {

        }

        public static readonly string TypeName = "CUSTM42DeletionType";

        /// <summary>
        /// Resolved once from the schema when the class is first used; TryCast compares each
        /// object's TypeID with it.
        /// </summary>
        public static readonly Guid TypeId = SPSDataEngineSchemaReader.TypeGetIDFromName("CUSTM42DeletionType");

        public string GetDisplayExpression()
        {
            return GetDisplayExpression(false);
        }

        public string GetDisplayExpression(bool refresh)
        {
            // Recomputed when refresh is true or the cached value is empty. A missing display
            // column or a null value leaves the value empty, so such objects query the schema
            // again on every call.
            if (string.IsNullOrEmpty(_displayExpression) | refresh)
            {
                string displayExprColumn = SPSDataEngineSchemaReader.TypeGetMetaInfo(TypeName, "DisplayExpression");

                _displayExpression = "";

                // Without a DisplayExpression entry in the type metadata, no value is read and the
                // result stays an empty string.
                object obj = string.IsNullOrEmpty(displayExprColumn) ? null : ObjectReader.GetValue(TypeName, ObjectId, displayExprColumn);

                if ((obj != null) && (obj != DBNull.Value)) _displayExpression = obj.ToString();
            }


            return _displayExpression;
        }

        public static bool TryCast(SPSObject spsObject, out CustM42DeletionType custm42deletion)
        {
            custm42deletion = null;
            // A null, empty or differently typed object gives false and leaves custm42deletion
            // null; this path does not touch the repository.
            if (spsObject != null && !spsObject.IsEmpty && spsObject.TypeID == TypeId)
            {
                custm42deletion = new CustM42DeletionType();
                custm42deletion._spsObject = spsObject;
                custm42deletion.SetupClasses();
            }
            return (custm42deletion != null);
        }

        public static CustM42DeletionType Cast(SPSObject spsObject)
        {
            CustM42DeletionType custm42deletion = null;
            if (!TryCast(spsObject, out custm42deletion))
            {
                throw new InvalidCastException("SPS-Object does not exist or cannot be cast to CustM42DeletionType.");
            }

            return custm42deletion;
        }

        public static CustM42DeletionType Create()
        {
            CustM42DeletionType custm42deletion = new CustM42DeletionType();
            custm42deletion._spsObject = ObjectRequest.CreateObject(TypeId);
            custm42deletion.SetupClasses();

            // Registers the new object under its ID so that a later TryLoad for that ID returns
            // this same instance.
            if (_repositoryEnabled) _repository[custm42deletion._spsObject.ObjectID] = custm42deletion;
            return custm42deletion;
        }

        public static bool TryLoad(Guid objectId, out CustM42DeletionType custm42deletion)
        {
            bool tryLoadObject = true;
            // The repository is checked even when caching is disabled; it is empty then, so the
            // lookup simply misses.
            if (!_repository.TryGetValue(objectId, out custm42deletion))
            {
                SPSObject spsObject = ObjectRequest.GetSPSObject(TypeId, objectId);
                tryLoadObject = TryCast(spsObject, out custm42deletion);
                if (tryLoadObject && _repositoryEnabled) _repository[objectId] = custm42deletion;
            }
            return tryLoadObject;
        }

        public static CustM42DeletionType Load(Guid objectId)
        {
            CustM42DeletionType custm42deletion;
            if (!TryLoad(objectId, out custm42deletion))
            {
                throw new InvalidCastException("SPS-Object does not exist or cannot be cast to CustM42DeletionType.");
            }
            return custm42deletion;
        }

        public static CustM42DeletionType LoadByFragmentID(string className, Guid fragmentId)
        {
            // Reads the owning object ID from the fragment's [Expression-ObjectID] value in the
            // given class, then loads through Load, which throws InvalidCastException if no
            // matching object exists.
            return CustM42DeletionType.Load((Guid)ClassReader.GetValue(className, fragmentId, "[Expression-ObjectID]"));
        }

        /// <summary>
        /// Wraps only the two mandatory class fragments; target fragments are wrapped on demand by
        /// the CustM42DeletionClassTarget property or by AddCustM42DeletionClassTarget.
        /// </summary>
        private void SetupClasses()
        {
            _custm42deletionclassbase = new Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassBase(this, _spsObject["CUSTM42DeletionClassBase"]);
            _spscommonclassbase = new Valnonex.CUSTCascDel.Core.CL.Classes.SpsCommonClassBase(this, _spsObject["SPSCommonClassBase"]);



        }

        /// <summary>
        /// Returns the Mandatory Class CustM42DeletionClassBase
        /// </summary>
        public Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassBase CustM42DeletionClassBase
        {
            get
            {
                return _custm42deletionclassbase;
            }
        }

        /// <summary>
        /// Returns the Mandatory Class SpsCommonClassBase
        /// </summary>
        public Valnonex.CUSTCascDel.Core.CL.Classes.SpsCommonClassBase SpsCommonClassBase
        {
            get
            {
                return _spscommonclassbase;
            }
        }


        public Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget[] CustM42DeletionClassTarget
        {
            get
            {
                // Each read clears and refills the list from a fresh ObjectRequest, so wrappers
                // returned by an earlier read are no longer in it, and the delete methods compare
                // against the newest set.
                if (_custm42deletionclasstarget == null) _custm42deletionclasstarget = new List<Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget>();
                else _custm42deletionclasstarget.Clear();
                ObjectRequest request = new ObjectRequest(_spsObject, new string[] { "CUSTM42DeletionClassTarget" });
                request.Load();
                int cnt = _spsObject.GetFragmentCount("CUSTM42DeletionClassTarget");
                for (int i = 0; i < cnt; i++)
                {
                    _custm42deletionclasstarget.Add(new Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget(this, _spsObject["CUSTM42DeletionClassTarget", i]));
                }
                return _custm42deletionclasstarget.ToArray();
            }
        }

        /// <summary>
        /// Requests the creation of a new Fragment of class CustM42DeletionClassTarget
        /// </summary>
        /// <returns>A Referene to the newly created fragment</returns>
        public Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget AddCustM42DeletionClassTarget(string targettype)
        {
            // Creates the list if it has never been read, so the new fragment can be tracked and
            // later deleted.
            if (_custm42deletionclasstarget == null) _custm42deletionclasstarget = new List<Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget>();
            DataRow newRow = _spsObject.CreateFragment("CUSTM42DeletionClassTarget");
            // The row gets its TargetType before AddFragment attaches it to the object.
            newRow["TargetType"] = targettype;
            _spsObject.AddFragment("CUSTM42DeletionClassTarget", newRow);
            Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget newFragment = new Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget(this, newRow);
            _custm42deletionclasstarget.Add(newFragment);
            return newFragment;
        }

        public bool DeleteCustM42DeletionClassTarget(Guid fragmentId)
        {
            // Returns false only when no targets are tracked locally, which includes the case
            // where neither the list property nor Add has run yet; otherwise it returns true
            // whether or not a fragment with this ID was found.
            if ((_custm42deletionclasstarget == null) || (_custm42deletionclasstarget.Count < 1)) return false;
            else
            {
                Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget fragment = null;
                // Linear scan that stops at the first wrapper whose FragmentId matches.
                for (int i = 0; i < _custm42deletionclasstarget.Count && fragment == null; i++) fragment = (fragmentId == _custm42deletionclasstarget[i].FragmentId) ? _custm42deletionclasstarget[i] : null;
                if (fragment != null)
                {
                    _spsObject["CUSTM42DeletionClassTarget", fragmentId].Delete();
                    _custm42deletionclasstarget.Remove(fragment);
                }
                return true;
            }
        }

        public bool DeleteCustM42DeletionClassTarget(Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget fragment)
        {
            if ((_custm42deletionclasstarget == null) || (_custm42deletionclasstarget.Count < 1)) return false;
            else
            {
                // Membership is checked by reference, so only wrappers from the current list are
                // deleted; a wrapper from an earlier read of the property is skipped.
                if (_custm42deletionclasstarget.Contains(fragment))
                {
                    _spsObject["CUSTM42DeletionClassTarget", fragment.FragmentId].Delete();
                    _custm42deletionclasstarget.Remove(fragment);
                }
                return true;
            }
        }

        public bool ClearCustM42DeletionClassTarget(params Guid[] keep)
        {
            // Reading the property reloads the list before anything is deleted; with no targets
            // the method returns false.
            if (this.CustM42DeletionClassTarget.Length < 1) return false;
            else
            {
                // Iterates over a copy because the loop removes items from the list. Example: with
                // targets A, B and C and keep holding B's ID, A and C are deleted and B stays.
                Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget[] deleteItems = _custm42deletionclasstarget.ToArray();
                foreach (Valnonex.CUSTCascDel.Core.CL.Classes.CustM42DeletionClassTarget fragment in deleteItems)
                {
                    if ((_custm42deletionclasstarget.Count > 0) && (Array.IndexOf<Guid>(keep, fragment.FragmentId) < 0))
                    {
                        _spsObject["CUSTM42DeletionClassTarget", fragment.FragmentId].Delete();
                        _custm42deletionclasstarget.Remove(fragment);
                    }
                }
                return true;
            }
        }

        public Valnonex.CUSTCascDel.Core.CL.Classes.SpsCommonClassBase CommonClass
        {
            get { return SpsCommonClassBase; }
        }

        /// <summary>
        /// Deletes the current object from the database (please be sure, this click is final)
        /// </summary>
        /// <param name="sendDeleteEvent">Specifies, if the objec wants to tell others (= invoke other objects onDelete Events) that it deletes itself</param>
        public void Delete(bool sendDeleteEvent)
        {
            // The delete event is sent before the object is deleted, while it still exists.
            if (sendDeleteEvent) EventService.Instance.SendOnDeleteEvent(_spsObject);
            _spsObject.Delete();
            // Removed from the repository even when caching is disabled; removing from an empty
            // dictionary does nothing.
            _repository.Remove(_spsObject.ObjectID);

            // Afterwards the class accessors return null and the target list is empty, so the
            // instance should not be used for further edits.
            _custm42deletionclassbase = null; 
            _spscommonclassbase = null;

            if (_custm42deletionclasstarget != null) _custm42deletionclasstarget.Clear();

        }

        public void DeleteWithDependencies(bool sendDeleteEvent)
        {
            // Does no more than Delete with the same flag.
            Delete(sendDeleteEvent);

        }



    }
}
