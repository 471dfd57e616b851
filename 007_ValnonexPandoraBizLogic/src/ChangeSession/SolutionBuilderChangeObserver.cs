/*
 * Records a per-user log of edits into a change session that the repository keeps under the
 * current user's id. The log covers object inserts, updates and deletes, plain and CI fragment
 * changes, relation changes and role permission diffs. Each recorder checks that the user has a
 * session, loads it, copies its Objects array into a list, edits the affected object's entry, and
 * usually saves the whole session back through _repository.Update. Later events are merged into
 * earlier entries rather than appended blindly, so an insert followed by a delete cancels out and
 * repeated updates union their changed attribute names. Row diffs for whole records and pickup
 * tables go through CompareRow, CompareCiRow and ComparePseudoCiRow, which compare old and new
 * DataRows column by column as strings, and most recorders catch and log every exception so a
 * failed recording does not stop the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Security;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;


namespace Valnonex.Pandora.BizLogic.ChangeSession
{
    /// <summary>
    /// <see cref="ISolutionBuilderChangeObserver"/> implementation
    /// Currently records changes in SPS database to allow configuration project export to Application Builder.
    /// </summary>
    public class SolutionBuilderChangeObserver : ISolutionBuilderChangeObserver
    {
        /// <summary>
        /// Fragment recorders file changes whose object id is Guid.Empty under this fixed id, and
        /// UpdatePickupData files added pickup rows under it, so such changes share one session
        /// entry.
        /// </summary>
        private static readonly Guid GlobalObjectId = new Guid("151B5420-3FC5-4A30-8A76-1619818E84E7");

        /// <summary>
        /// Supplies UserId, the only key used for every session lookup and save, so each user has a
        /// separate session.
        /// </summary>
        private readonly IPandoraUserProfile _userProfile;
        /// <summary>
        /// Every recorder reads the full session and writes the full session back; there is no call
        /// that updates a single entry.
        /// </summary>
        private readonly ISolutionBuilderChangeSessionRepository _repository;
        /// <summary>
        /// Receives the errors swallowed by the catch blocks; UpdatePickupData and
        /// UpdateRolePermissions have no catch, so their failures never reach this log.
        /// </summary>
        private readonly ILog _logger;

        /// <summary>
        /// Only stores the dependencies and creates a named log; no session is read until a
        /// recorder runs.
        /// </summary>
        public SolutionBuilderChangeObserver(
            IPandoraUserProfile userProfile,
            ISolutionBuilderChangeSessionRepository repository)
        {
            _userProfile = userProfile;
            _repository = repository;
            _logger = LogFactory.GetLog("SolutionBuilderChangeSession");
        }

        /// <summary>
        /// This observer reports false; nothing else in this class reads the property.
        /// </summary>
        public bool IsConfigurationProject => false;

        /// <summary>
        /// Each recorder calls this before loading; when it returns false the recorder returns
        /// without recording anything, and nothing is buffered for later.
        /// </summary>
        private bool IsSessionOpened() => _repository.UserSessionExists(_userProfile.UserId);

        /// <summary>
        /// Callers still test the result for null even after IsSessionOpened returned true, and
        /// treat null the same as no session.
        /// </summary>
        private SolutionBuilderChangeSession GetChangeSessionFromRepository() 
            => _repository.GetUserSession(_userProfile.UserId);

        /// <summary>
        /// Records a whole-record change: oldObject null means an insert, newObject null means a
        /// delete, and both present means an update diffed table by table. If both arguments are
        /// null, the id lookup throws a NullReferenceException and the failure is only logged.
        /// </summary>
        public void UpdateData(DbRecord newObject, DbRecord oldObject)
        {
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                // A null session after a positive existence check is handled like a closed
                // session.
                if (session == null)
                {
                    return;
                }

                // A fresh session may have null Objects, which is treated as empty; the list is a
                // copy that replaces the array at the end.
                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                // The lookup uses the new record's id and falls back to the old one for deletes;
                // FirstOrDefault means only the first entry with that id is ever seen.
                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == (newObject?.Id ?? oldObject.Id));

                // Insert: a new Insert entry is made only if the object has no entry yet; an
                // existing entry of any kind is kept unchanged, though the session is still saved.
                if (oldObject == null)
                {
                    if (sessionObj == null)
                    {
                        sessionObj = new SolutionBuilderObjectChange
                        {
                            Id = newObject.Id,
                            SchemaName = newObject.EntityName,
                            ChangeType = SolutionBuilderChangeType.Insert
                        };
                        sessionObjects.Add(sessionObj);
                    }
                }
                else if (newObject == null && sessionObj != null && sessionObj.ChangeType != SolutionBuilderChangeType.Update)
                {
                    // An object inserted in this session is dropped; an earlier delete is kept.
                    if (sessionObj.ChangeType == SolutionBuilderChangeType.Insert)
                    {
                        sessionObjects.Remove(sessionObj);
                    }
                }
                else if (newObject == null)
                {
                    // An earlier update record for this id is replaced by the delete record, so
                    // the session holds one entry per object.
                    if (sessionObj != null)
                    {
                        // Removing first keeps the session at one entry per object id once the
                        // Delete entry is added below.
                        sessionObjects.Remove(sessionObj);
                    }
                    // The Delete entry starts empty, so fragments and relations gathered by
                    // earlier updates of this object are not carried over.
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = oldObject.Id,
                        SchemaName = oldObject.EntityName,
                        ChangeType = SolutionBuilderChangeType.Delete
                    };

                    // The repository returns names keyed by object id for the given change.
                    var displayStrings = _repository.GetObjectsDisplayStrings(sessionObj);

                    // If the id is missing from the result, DisplayName stays unset and the delete
                    // is still recorded.
                    if (displayStrings.ContainsKey(sessionObj.Id))
                    {
                        sessionObj.DisplayName = displayStrings[sessionObj.Id];
                    }
                    sessionObjects.Add(sessionObj);
                }
                else
                {
                    // Update: an object already recorded as deleted ignores further updates, and
                    // the method returns before saving.
                    if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                    {
                        return;
                    }

                    // Both records are turned into DataSets so their tables can be paired by
                    // TableName below.
                    var newData = newObject.Adapter.ToDataSet();
                    var oldData = oldObject.Adapter.ToDataSet();
                    var oldTables = oldData.Tables.Cast<DataTable>().ToArray();

                    // updated marks that sessionObj is a fresh entry not yet in the list; an
                    // existing entry is edited in place by the comparers and needs no re-adding.
                    var updated = false;
                    if (sessionObj == null)
                    {
                        updated = true;
                        sessionObj = new SolutionBuilderObjectChange
                        {
                            Id = newObject.Id,
                            SchemaName = newObject.EntityName,
                            ChangeType = SolutionBuilderChangeType.Update
                        };
                    }
                    // Only tables present in both DataSets are diffed; a table found only in the
                    // new data or only in the old data records nothing.
                    foreach (DataTable newTbl in newData.Tables)
                    {
                        DataTable oldTbl = oldTables.FirstOrDefault(tbl => tbl.TableName == newTbl.TableName);
                        if (oldTbl == null)
                        {
                            continue;
                        }

                        // Tables whose name ends with -CI go through CompareCiRow, which also
                        // passes their rows with LCID 9 on to ComparePseudoCiRow.
                        if (IsCiTable(newTbl.TableName))
                        {
                            CompareCiRow(newTbl.Rows.Cast<DataRow>().ToArray(), oldTbl.Rows.Cast<DataRow>().ToArray(), sessionObj);
                        }
                        else
                        {
                            CompareRow(newTbl.Rows.Cast<DataRow>().ToArray(), oldTbl.Rows.Cast<DataRow>().ToArray(), sessionObj);
                        }
                    }
                    // Relation changes are read from the new record only; the old record plays no
                    // part in them.
                    SetRelations(newObject, sessionObj);

                    // A fresh entry is kept only when its IsEmpty is false, so an update whose
                    // diff added nothing does not create an entry.
                    if (updated && !sessionObj.IsEmpty)
                    {
                        sessionObjects.Add(sessionObj);
                    }
                }
                // The list is written back as a new array and the whole session is saved, even on
                // paths that changed nothing.
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                // Any failure, including repository errors, is logged and swallowed, so the
                // caller's own operation continues.
                _logger.Error("Recording data update failed.", ex);
            }
        }

        /// <summary>
        /// Records attribute changes on one plain fragment of an object. A call that has no changed
        /// attributes and is not for a new fragment is a no-op. A new fragment always gets a fresh
        /// Insert entry, and an existing fragment with the same id has the new attribute names
        /// unioned in; for example, [Name] followed by [Name, Size] ends as [Name, Size].
        /// </summary>
        public void UpdateFragment(Guid objectId, string typeName, Guid fragmentId, string className, bool isNew, params string[] changedAttributes)
        {
            if (changedAttributes.Length == 0 && !isNew)
            {
                return;
            }

            // An empty object id files the fragment under GlobalObjectId, so the entry lookup
            // below uses that id.
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                // Once an object is recorded as deleted, fragment changes for it are ignored and
                // nothing is saved.
                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }
                // A fragment change on an object with no entry creates an Update entry for the
                // object, using typeName as its schema name.
                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                List<SolutionBuilderFragmentChange> sessionObjFragments = new List<SolutionBuilderFragmentChange>(sessionObj.Fragments ?? Array.Empty<SolutionBuilderFragmentChange>());

                // isNew appends an Insert entry without looking for an existing entry with the
                // same fragment id.
                if (isNew)
                {
                    sessionObjFragments.Add(new SolutionBuilderFragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Attributes = changedAttributes,
                        ChangeType = SolutionBuilderChangeType.Insert
                    });
                }
                else if (changedAttributes.Length != 0)
                {
                    // Plain fragments are matched by fragment id alone; className is not compared.
                    SolutionBuilderFragmentChange sessionObjFragment = sessionObjFragments.FirstOrDefault(frg => frg.Id == fragmentId);

                    if (sessionObjFragment == null)
                    {
                        sessionObjFragments.Add(new SolutionBuilderFragmentChange
                        {
                            SchemaName = className,
                            Id = fragmentId,
                            Attributes = changedAttributes,
                            ChangeType = SolutionBuilderChangeType.Update
                        });
                    }
                    else
                    {
                        // Union keeps the earlier names first and drops duplicates, so repeated
                        // edits of the same attribute are listed once.
                        sessionObjFragment.Attributes = sessionObjFragment.Attributes.Union(changedAttributes).ToArray();
                    }
                }
                // The fragment array, the object array and the session are written back in that
                // order before the single save.
                sessionObj.Fragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording fragment update failed.", ex);
            }
        }

        /// <summary>
        /// Records attribute changes on a CI fragment, which is matched by owner, lcid and
        /// className rather than by fragmentId.
        /// </summary>
        public void UpdateCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className, bool isNew, params string[] changedAttributes)
        {
            // isNew is handled before the empty-attribute check, so a new CI fragment is recorded
            // even with no changed attributes; AddCiFragment does its own session checks and
            // saving.
            if (isNew)
            {
                AddCiFragment(objectId, typeName, fragmentId, owner, lcid, className);
                return;
            }

            if (changedAttributes.Length == 0)
            {
                return;
            }
    
            // The Guid.Empty mapping comes after the early returns; AddCiFragment repeats it for
            // the isNew path.
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }

            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }

                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                List<SolutionBuilderCiFragmentChange> sessionObjFragments = new List<SolutionBuilderCiFragmentChange>(sessionObj.CiFragments ?? Array.Empty<SolutionBuilderCiFragmentChange>());

                // Because fragmentId is not part of the match, an entry made under one fragment id
                // is found again when the same owner, lcid and class arrive with another id.
                SolutionBuilderCiFragmentChange sessionObjFragment = sessionObjFragments.FirstOrDefault(frg => frg.Owner == owner && frg.Lcid == lcid && frg.SchemaName == className);

                // With no entry yet, a new Update entry lists exactly the changed attributes.
                if (sessionObjFragment == null)
                {
                    sessionObjFragments.Add(new SolutionBuilderCiFragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        Attributes = changedAttributes,
                        ChangeType = SolutionBuilderChangeType.Update
                    });
                }
                else if (sessionObjFragment.ChangeType != SolutionBuilderChangeType.Insert)
                {
                    // An Insert entry is left untouched; an Update or Delete entry becomes Update,
                    // takes the latest fragment id and unions its attribute names, with a null
                    // list counting as empty.
                    sessionObjFragment.Id = fragmentId;
                    sessionObjFragment.ChangeType = SolutionBuilderChangeType.Update;
                    sessionObjFragment.Attributes = (sessionObjFragment.Attributes ?? Array.Empty<string>()).Union(changedAttributes).ToArray();
                }
                sessionObj.CiFragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording CI fragment update failed.", ex);
            }


        }

        /// <summary>
        /// Records a newly created plain fragment by appending an Insert entry with no attribute
        /// list. It does not look for an earlier entry with the same fragment id, so a repeated
        /// call records the insert twice.
        /// </summary>
        public void AddFragment(Guid objectId, string typeName, Guid fragmentId, string className)
        {
            // Same Guid.Empty mapping as the other fragment recorders, so global fragments share
            // one object entry.
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }

                // Adding a fragment to an object with no entry records the object as Update, not
                // Insert.
                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                // The collection initializer copies the existing fragments and appends the new
                // Insert entry after them in one step.
                List<SolutionBuilderFragmentChange> sessionObjFragments = new List<SolutionBuilderFragmentChange>(sessionObj.Fragments ?? Array.Empty<SolutionBuilderFragmentChange>())
                {
                    new SolutionBuilderFragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        ChangeType = SolutionBuilderChangeType.Insert
                    }
                };
                sessionObj.Fragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording fragment add failed.", ex);
            }

        }

        /// <summary>
        /// Records a newly created CI fragment. An existing entry for the same owner, lcid and
        /// className is switched to Insert and takes the new fragment id, keeping its attribute
        /// list; otherwise a new Insert entry is added. UpdateCiFragment and UpdatePickupData call
        /// it, and it saves the session itself.
        /// </summary>
        public void AddCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className)
        {
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }

                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                List<SolutionBuilderCiFragmentChange> sessionObjFragments = new List<SolutionBuilderCiFragmentChange>(sessionObj.CiFragments ?? Array.Empty<SolutionBuilderCiFragmentChange>());


                SolutionBuilderCiFragmentChange sessionObjFragment = sessionObjFragments.FirstOrDefault(frg => frg.Owner == owner && frg.Lcid == lcid && frg.SchemaName == className);

                // Turning an earlier Delete or Update entry into Insert means a delete followed by
                // a re-create of the same owner and lcid is recorded as one insert.
                if (sessionObjFragment != null)
                {
                    sessionObjFragment.Id = fragmentId;
                    sessionObjFragment.ChangeType = SolutionBuilderChangeType.Insert;
                }
                else
                {
                    sessionObjFragments.Add(new SolutionBuilderCiFragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        ChangeType = SolutionBuilderChangeType.Insert
                    });
                }
                sessionObj.CiFragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording CI fragment add failed.", ex);
            }

        }

        /// <summary>
        /// Records a deleted plain fragment by fragment id. If the object already has any entry for
        /// that fragment id, whatever its change type, the method returns without changing or
        /// saving anything; otherwise a Delete entry is appended.
        /// </summary>
        public void DeleteFragment(Guid objectId, string typeName, Guid fragmentId, string className)
        {
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }

                // Deleting a fragment of an object with no entry records the parent object as
                // Update, not Delete.
                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                List<SolutionBuilderFragmentChange> sessionObjFragments = new List<SolutionBuilderFragmentChange>(sessionObj.Fragments ?? Array.Empty<SolutionBuilderFragmentChange>());


                // Any existing entry for the fragment, Insert and Update included, stops the
                // delete from being recorded.
                SolutionBuilderFragmentChange sessionObjFragment = sessionObjFragments.FirstOrDefault(frg => frg.Id == fragmentId);

                if (sessionObjFragment != null)
                {
                    return;
                }
                sessionObjFragments.Add(new SolutionBuilderFragmentChange
                {
                    SchemaName = className,
                    Id = fragmentId,
                    ChangeType = SolutionBuilderChangeType.Delete
                });

                sessionObj.Fragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording fragment deletion failed.", ex);
            }

        }

        /// <summary>
        /// Records a deleted CI fragment, matched by owner, lcid and className rather than by
        /// fragmentId.
        /// </summary>
        public void DeleteCiFragment(Guid objectId, string typeName, Guid fragmentId, Guid owner, int lcid, string className)
        {
            if (objectId == Guid.Empty)
            {
                objectId = GlobalObjectId;
            }

            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
                {
                    return;
                }

                if (sessionObj == null)
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Update
                    };
                    sessionObjects.Add(sessionObj);
                }

                List<SolutionBuilderCiFragmentChange> sessionObjFragments = new List<SolutionBuilderCiFragmentChange>(sessionObj.CiFragments ?? Array.Empty<SolutionBuilderCiFragmentChange>());


                SolutionBuilderCiFragmentChange sessionObjFragment = sessionObjFragments.FirstOrDefault(frg => frg.Owner == owner && frg.Lcid == lcid && frg.SchemaName == className);

                // Insert then delete cancels and the entry is removed; an Update entry becomes
                // Delete and loses its attribute names; an existing Delete entry is left as is;
                // with no entry, a new Delete entry is added.
                if (sessionObjFragment != null)
                {
                    if (sessionObjFragment.ChangeType == SolutionBuilderChangeType.Insert)
                    {
                        sessionObjFragments.Remove(sessionObjFragment);
                    }
                    else if (sessionObjFragment.ChangeType == SolutionBuilderChangeType.Update)
                    {
                        sessionObjFragment.ChangeType = SolutionBuilderChangeType.Delete;
                        sessionObjFragment.Attributes = Array.Empty<string>();
                    }
                }
                else
                {
                    // The new Delete entry has no Attributes set, unlike the Update entries that
                    // always carry names.
                    sessionObjFragments.Add(new SolutionBuilderCiFragmentChange
                    {
                        SchemaName = className,
                        Id = fragmentId,
                        Owner = owner,
                        Lcid = lcid,
                        ChangeType = SolutionBuilderChangeType.Delete
                    });
                }

                sessionObj.CiFragments = sessionObjFragments.ToArray();
                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording CI fragment deletion failed.", ex);
            }

        }

        /// <summary>
        /// Records deletion of a whole object given only its id, without the DbRecord that
        /// UpdateData needs. Insert then delete cancels to nothing; an Update entry becomes Delete
        /// and drops its plain and CI fragment lists; a Delete entry stays as it is; an unknown
        /// object gets a new Delete entry carrying displayName, which may be null.
        /// </summary>
        public void DeleteObject(Guid objectId, string typeName, string displayName = null)
        {
            try
            {
                if (!IsSessionOpened())
                {
                    return;
                }

                var session = GetChangeSessionFromRepository();

                if (session == null)
                {
                    return;
                }

                List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

                SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == objectId);

                if (sessionObj != null)
                {
                    // A Delete entry matches no case, so a second delete of the same object
                    // changes nothing but still saves.
                    switch (sessionObj.ChangeType)
                    {
                        case SolutionBuilderChangeType.Insert:
                            sessionObjects.Remove(sessionObj);
                            break;
                        case SolutionBuilderChangeType.Update:
                            sessionObj.ChangeType = SolutionBuilderChangeType.Delete;
                            // Fragment lists are set to null rather than emptied; other code
                            // reading them must accept null.
                            sessionObj.Fragments = null;
                            sessionObj.CiFragments = null;
                            break;
                    }
                }
                else
                {
                    sessionObj = new SolutionBuilderObjectChange
                    {
                        Id = objectId,
                        SchemaName = typeName,
                        ChangeType = SolutionBuilderChangeType.Delete,
                        DisplayName = displayName
                    };
                    sessionObjects.Add(sessionObj);
                }

                session.Objects = sessionObjects.ToArray();
                _repository.Update(_userProfile.UserId, session);
            }
            catch (Exception ex)
            {
                _logger.Error("Recording data deletion failed.", ex);
            }
        }

        /// <summary>
        /// Diffs an edited pickup table, given its original and current DataTable, and files the
        /// result under an Update entry whose id is classSchema.Id. Added rows are recorded first
        /// through AddFragment or AddCiFragment under GlobalObjectId; the session is then loaded
        /// and the rows are compared. This method has no catch block, so exceptions reach the
        /// caller.
        /// </summary>
        public void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable current)
        {
            if (!IsSessionOpened())
            {
                return;
            }

            // DisplayExpression and TimeStamp are removed from both tables before comparing, so
            // changes in them are never recorded; this alters the caller's DataTable objects.
            var blockedColumns = new [] { "DisplayExpression", "TimeStamp"};
            foreach (string columnName in blockedColumns)
            {
                var col = original.Columns.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == columnName);
                if (col != null)
                {
                    original.Columns.Remove(col);
                }
                col = current.Columns.OfType<DataColumn>().FirstOrDefault(c => c.ColumnName == columnName);

                if (col != null)
                {
                    current.Columns.Remove(col);
                }
            }

            // The -CI suffix of the current table's name selects the CI comparison for every row.
            bool isCiTable = IsCiTable(current.TableName);

            // Added rows are recorded through AddFragment or AddCiFragment, which save the session
            // themselves, before the session is read below.
            foreach (DataRow row in current.Rows)
            {
                // Row fields are unboxed directly, so the Id, Owner and Lcid columns must hold
                // Guid and int values or the cast throws.
                if (row.RowState == DataRowState.Added)
                {
                    if (isCiTable)
                    {
                        AddCiFragment(GlobalObjectId, classSchema.InternalName, (Guid)row["Id"], (Guid)row["Owner"], (int)row["Lcid"], classSchema.InternalName);
                    }
                    else
                    {
                        AddFragment(GlobalObjectId, classSchema.InternalName, (Guid)row["Id"], classSchema.InternalName);
                    }
                }
            }

            // A null session ends the method without saving, though the add calls above may
            // already have saved their own entries.
            var session = GetChangeSessionFromRepository();

            if (session == null)
            {
                return;
            }

            List<SolutionBuilderObjectChange> sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());

            SolutionBuilderObjectChange sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == classSchema.Id);

            // The pickup entry gets a DisplayString built from the schema's display name, so a
            // display name of Colors gives Pickup Data (Colors); it is added to the list before
            // the diff.
            if (sessionObj == null)
            {
                sessionObj = new SolutionBuilderObjectChange
                {
                    Id = classSchema.Id,
                    SchemaName = classSchema.InternalName,
                    ChangeType = SolutionBuilderChangeType.Update,
                    DisplayName = classSchema.DisplayName,
                    DisplayString = "Pickup Data (" + classSchema.DisplayName + ")"
                };
                sessionObjects.Add(sessionObj);
            }

            // Both comparers merge into sessionObj's existing fragment lists, so repeated pickup
            // edits accumulate in one entry.
            if (isCiTable)
            {
                CompareCiRow(current.Rows.OfType<DataRow>().ToArray(), original.Rows.OfType<DataRow>().ToArray(), sessionObj);
            }
            else
            {
                CompareRow(current.Rows.OfType<DataRow>().ToArray(), original.Rows.OfType<DataRow>().ToArray(), sessionObj);
            }

            // The session is saved here only when the object has plain or CI fragment records.
            if ((sessionObj.Fragments == null || !sessionObj.Fragments.Any()) && (sessionObj.CiFragments == null || !sessionObj.CiFragments.Any()))
            {
                return;
            }

            session.Objects = sessionObjects.ToArray();
            _repository.Update(_userProfile.UserId, session);
        }

        /// <summary>
        /// Records a permission diff for a role. The diff is merged with any diff already in
        /// session.RolePermissionChanges by UserRolePermissionsMerge, and the role's object entry
        /// is then kept in step with the permission list. There is no catch block here, so failures
        /// reach the caller.
        /// </summary>
        public void UpdateRolePermissions(Guid roleObjectId, UserRolePermissionsDiff permissionsDiff)
        {
            if (!IsSessionOpened())
            {
                return;
            }

            var session = GetChangeSessionFromRepository();

            if (session == null)
            {
                return;
            }

            var sessionObjects = new List<SolutionBuilderObjectChange>(session.Objects ?? Array.Empty<SolutionBuilderObjectChange>());
            var sessionObj = sessionObjects.FirstOrDefault(obj => obj.Id == roleObjectId);

            // A role already recorded as deleted takes no permission changes, and nothing is
            // saved.
            if (sessionObj != null && sessionObj.ChangeType == SolutionBuilderChangeType.Delete)
            {
                return;
            }

            // Permission changes live in their own session array, separate from Objects, with at
            // most one entry per role looked up.
            var rolePermissionChanges = new List<RolePermissionChangeInfo>(session.RolePermissionChanges ?? Array.Empty<RolePermissionChangeInfo>());

            var roleChanges = rolePermissionChanges.FirstOrDefault(obj => obj.RoleObjectId == roleObjectId);

            if (roleChanges != null)
            {
                var merged = new UserRolePermissionsMerge();
                var rolePermissionsDiff = merged.MergeDiffs(roleChanges.RolePermissionsDiff, permissionsDiff);

                // A merged diff whose HasChanges is false removes the role's permission entry
                // instead of storing an empty diff.
                if (rolePermissionsDiff.HasChanges)
                {
                    roleChanges.RolePermissionsDiff = rolePermissionsDiff;
                }
                else
                {
                    rolePermissionChanges.Remove(roleChanges);
                }
            }
            else
            {
                rolePermissionChanges.Add(new RolePermissionChangeInfo
                {
                    RoleObjectId = roleObjectId,
                    RolePermissionsDiff = permissionsDiff
                });
            }

            session.RolePermissionChanges = rolePermissionChanges.ToArray();

            // role is true when the role already has an object entry.
            var role = sessionObjects.Select(obj => obj.Id).Contains(roleObjectId);

            // A role without an entry gets an Update entry under a fixed schema name, so the role
            // appears among changed objects.
            if (!role)
            {
                sessionObjects.Add(new SolutionBuilderObjectChange
                {
                    Id = roleObjectId,
                    SchemaName = "SPSSecurityTypeRole",
                    ChangeType = SolutionBuilderChangeType.Update,
                });
            }
            else if (rolePermissionChanges.FirstOrDefault(obj => obj.RoleObjectId == roleObjectId) == null)
            {
                // When the role has an entry but its permission changes merged away, the entry is
                // filtered out, along with any other change recorded for that object id.
                sessionObjects = sessionObjects
                    .Where(obj => obj.Id != roleObjectId).ToList();
            }

            // Both arrays are written back before the single save.
            session.Objects = sessionObjects.ToArray();

            _repository.Update(_userProfile.UserId, session);
        }

        /// <summary>
        /// EndsWith with a string argument compares case-sensitively under the current culture, and
        /// a null table name throws.
        /// </summary>
        private static bool IsCiTable(string tableName)
            => tableName.EndsWith("-CI");

        /// <summary>
        /// Reads relation rows from the new record and merges them into sessionObj.Relations. Each
        /// row's Update-Status selects the change type: 1 gives UnDelete, 0 gives Refresh, and any
        /// other value skips the row.
        /// </summary>
        private static void SetRelations(DbRecord newObject, SolutionBuilderObjectChange sessionObj)
        {
            DataSet relationDataSet = newObject.Adapter.ToRelationDataSet();

            List<SolutionBuilderRelationChange> sessionRelations = new List<SolutionBuilderRelationChange>(sessionObj.Relations ?? Array.Empty<SolutionBuilderRelationChange>());

            foreach (DataTable relationDataTable in relationDataSet.Tables)
            {
                var relationRows = relationDataTable.Rows.Cast<DataRow>().ToArray();
                for (int i = 0; i < relationRows.Length; i++)
                {
                    DataRow row = relationRows[i];
                    // The unboxing cast requires Update-Status to hold an int; another type
                    // throws.
                    SolutionBuilderChangeType? changeType = (int)row["Update-Status"] switch
                    {
                        1 => SolutionBuilderChangeType.UnDelete,
                        0 => SolutionBuilderChangeType.Refresh,
                        _ => null
                    };

                    if (changeType.HasValue)
                    {
                        // The class name and the inner and outer attribute column names come from
                        // the table's ExtendedProperties, and the two attribute values are read
                        // from the row's columns with those names.
                        var relation = new SolutionBuilderRelationChange
                        {
                            Id = (Guid)row["ID"],
                            SchemaName = (string)relationDataTable.ExtendedProperties["TableClassName"],
                            ChangeType = changeType.Value,
                            InnerAttributeName = (string)relationDataTable.ExtendedProperties["TableInnerAttributeName"],
                            OuterAttributeName = (string)relationDataTable.ExtendedProperties["TableOuterAttributeName"],
                            InnerAttribute = (Guid)row[(string)relationDataTable.ExtendedProperties["TableInnerAttributeName"]],
                            OuterAttribute = (Guid)row[(string)relationDataTable.ExtendedProperties["TableOuterAttributeName"]]
                        };

                        // Two relation records are equal when class name, both attribute names and
                        // both attribute values match; Id and change type are ignored.
                        Predicate<SolutionBuilderRelationChange> predicate = r => r.SchemaName == relation.SchemaName &&
                                                                                  r.InnerAttributeName == relation.InnerAttributeName &&
                                                                                  r.OuterAttributeName == relation.OuterAttributeName &&
                                                                                  r.InnerAttribute == relation.InnerAttribute &&
                                                                                  r.OuterAttribute == relation.OuterAttribute;

                        // Delete old equal records, if their count is even, new relation is added
                        var countIsEven = sessionRelations.Count(r => predicate(r)) % 2 == 0;
                        sessionRelations.RemoveAll(predicate);

                        // Trace: on the first sighting the count is 0, even, so the relation is
                        // added; on the second the count is 1, odd, so it is removed and nothing
                        // is added; on the third the count is 0 again and it is added. A relation
                        // seen an odd number of times therefore stays recorded with its latest
                        // change type.
                        if (countIsEven)
                        {
                            sessionRelations.Add(relation);
                        }
                    }
                }
            }
            // Written back even when nothing changed, which replaces a null list with an empty
            // array.
            sessionObj.Relations = sessionRelations.ToArray();
        }

        /// <summary>
        /// Diffs CI rows, keyed by Owner and LCID, against sessionObj.CiFragments. Rows with LCID 9
        /// go first to ComparePseudoCiRow and are excluded here, and deleted rows are skipped on
        /// both sides. For each key, a match with differing columns gives Update with the changed
        /// names, a new-only key gives Insert and an old-only key gives Delete, while a key whose
        /// entry is already Insert is left as is and protected from the delete pass.
        /// </summary>
        private static void CompareCiRow(DataRow[] newRows, DataRow[] oldTable, SolutionBuilderObjectChange sessionObj)
        {
            ComparePseudoCiRow(newRows, oldTable, sessionObj);

            // ToDictionary throws if two live old rows share an Owner and LCID; the key type's
            // value equality is what lets the lookups below match.
            Dictionary<CiRowKey, DataRow> oldDictionary = oldTable.Where(row => row.RowState != DataRowState.Deleted && (int)row["LCID"] != 9).ToDictionary(row => new CiRowKey((Guid)row["Owner"], (int)row["LCID"]), row => row);

            // foundOldIds and updatedNewRows both feed the final delete pass: an old key in either
            // set is not reported as deleted.
            HashSet<CiRowKey> foundOldIds = new HashSet<CiRowKey>();

            List<SolutionBuilderCiFragmentChange> fragmentChanges = new List<SolutionBuilderCiFragmentChange>(sessionObj.CiFragments ?? Array.Empty<SolutionBuilderCiFragmentChange>());

            // Column names are computed once, from the first matched row's table, and reused for
            // every later row.
            string[] dataColumns = null;

            HashSet<CiRowKey> updatedNewRows = new HashSet<CiRowKey>();

            foreach (DataRow newRow in newRows.Where(row => row.RowState != DataRowState.Deleted && (int)row["LCID"] != 9))
            {
                Guid newId = (Guid)newRow["ID"];
                Guid newOwner = (Guid)newRow["Owner"];
                int newLcid = (int)newRow["LCID"];
                string newSchemaName = newRow.Table.TableName;

                var ciRowKey = new CiRowKey(newOwner, newLcid);
                // An entry matches on owner, lcid and the row's table name; the row's ID plays no
                // part.
                SolutionBuilderCiFragmentChange fragmentExists = fragmentChanges.FirstOrDefault(f => f.Owner == newOwner && f.Lcid == newLcid && f.SchemaName == newSchemaName);

                // An already inserted fragment keeps its Insert entry and is marked so the delete
                // pass skips its key.
                if (fragmentExists?.ChangeType == SolutionBuilderChangeType.Insert)
                {
                    updatedNewRows.Add(ciRowKey);
                    continue;
                }

                if (oldDictionary.TryGetValue(ciRowKey, out var oldRow))
                {
                    foundOldIds.Add(ciRowKey);

                    dataColumns ??= newRow.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).Where(w => w != "Entity-DisplayName").ToArray();

                    // Values are compared as strings, and a column missing from the old table
                    // counts as changed only when the new value is non-empty; for example, Title A
                    // to B lists Title, while a new column holding an empty value is not listed.
                    var changedCols = dataColumns
                        .Where(columnName =>
                        {
                            if (columnName == "Expression-ObjectID")
                            {
                                return false;
                            }
                            var newVal = newRow[columnName].ToString();
                            return oldRow.Table.Columns.Contains(columnName) ? newVal != oldRow[columnName].ToString() : !string.IsNullOrEmpty(newVal);
                        })
                        .ToArray();

                    if (changedCols.Length != 0)
                    {
                        // When no entry with an attribute list exists, a new Update entry is
                        // appended; otherwise the existing entry becomes Update, takes the new id
                        // and unions the names.
                        if (fragmentExists?.Attributes == null)
                        {
                            fragmentChanges.Add(new SolutionBuilderCiFragmentChange
                            {
                                SchemaName = newSchemaName,
                                Id = newId,
                                Owner = newOwner,
                                Lcid = newLcid,
                                ChangeType = SolutionBuilderChangeType.Update,
                                Attributes = changedCols
                            });
                        }
                        else
                        {
                            fragmentExists.Id = newId;
                            fragmentExists.ChangeType = SolutionBuilderChangeType.Update;
                            fragmentExists.Attributes = fragmentExists.Attributes.Union(changedCols).ToArray();
                        }
                    }
                }
                else
                {
                    // A key absent from the old rows is an insert: an existing entry is reused,
                    // set to Insert with the new id, and its attribute list cleared.
                    if (fragmentExists == null)
                    {
                        fragmentExists = new SolutionBuilderCiFragmentChange
                        {
                            SchemaName = newSchemaName,
                            Owner = newOwner,
                            Lcid = newLcid
                        };
                        fragmentChanges.Add(fragmentExists);
                    }
                    fragmentExists.Id = newId;
                    fragmentExists.ChangeType = SolutionBuilderChangeType.Insert;
                    fragmentExists.Attributes = Array.Empty<string>();
                }
            }

            // Delete pass: each live old key with LCID other than 9 that is neither matched nor
            // protected gets a Delete entry, appended without looking for an existing entry with
            // the same key.
            fragmentChanges.AddRange(oldDictionary
                .ToArray()
                .Where(oldPair => !foundOldIds.Contains(oldPair.Key) && !updatedNewRows.Contains(oldPair.Key))
                .Select(oldPair =>
                    new SolutionBuilderCiFragmentChange
                    {
                        SchemaName = oldPair.Value.Table.TableName,
                        Id = (Guid)oldPair.Value["ID"],
                        Owner = oldPair.Key.Owner,
                        Lcid = oldPair.Key.Lcid,
                        ChangeType = SolutionBuilderChangeType.Delete
                    }));

            sessionObj.CiFragments = fragmentChanges.ToArray();
        }

        /// <summary>
        /// Handles CI rows whose LCID is 9 and records their changes as plain fragments in
        /// sessionObj.Fragments. The old-row lookup is keyed by the row's ID, but the fragment
        /// entry uses the row's Owner as its id and the table name without the -CI suffix as its
        /// schema name. Only changed columns of rows present on both sides are recorded; this
        /// method records no inserts or deletes.
        /// </summary>
        private static void ComparePseudoCiRow(IEnumerable<DataRow> newRows, IEnumerable<DataRow> oldTable, SolutionBuilderObjectChange sessionObj)
        {
            // ToDictionary throws on duplicate IDs among live old rows with LCID 9.
            Dictionary<Guid, DataRow> oldDictionary = oldTable.Where(row => row.RowState != DataRowState.Deleted && (int)row["LCID"] == 9).ToDictionary(row => (Guid)row["ID"], row => row);

            List<SolutionBuilderFragmentChange> fragmentChanges = new List<SolutionBuilderFragmentChange>(sessionObj.Fragments ?? Array.Empty<SolutionBuilderFragmentChange>());

            string[] dataColumns = null;

            foreach (DataRow newRow in newRows.Where(row => row.RowState != DataRowState.Deleted && (int)row["LCID"] == 9))
            {
                Guid newId = (Guid)newRow["ID"];
                Guid newRealId = (Guid)newRow["Owner"];
                string newSchemaName = newRow.Table.TableName;
                // For example, a table named Product-CI gives the schema name Product; a name
                // without the suffix is used unchanged.
                newSchemaName = newSchemaName.EndsWith("-CI") ? newSchemaName.Substring(0, newSchemaName.Length - 3) : newSchemaName;

                SolutionBuilderFragmentChange fragmentExists = fragmentChanges.FirstOrDefault(f => f.Id == newRealId && f.SchemaName == newSchemaName);

                // An owner whose plain fragment entry is already Insert or Delete takes no
                // attribute changes from its CI row.
                if (fragmentExists != null && (fragmentExists.ChangeType == SolutionBuilderChangeType.Insert || fragmentExists.ChangeType == SolutionBuilderChangeType.Delete))
                {
                    continue;
                }

                // A new-only row is skipped, since inserts are not recorded here.
                if (!oldDictionary.TryGetValue(newId, out var oldRow))
                {
                    continue;
                }

                // Key and bookkeeping columns are left out of the comparison, so only content
                // columns can be listed as changed.
                dataColumns ??= newRow.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName)
                    .Where(w => w != "Entity-DisplayName" && w != "LCID" && w != "Owner" && w != "ID" && w != "TimeStamp" && w != "Expression-ObjectID")
                    .ToArray();

                var changedCols = dataColumns
                    .Where(columnName =>
                    {
                        var newVal = newRow[columnName].ToString();
                        return oldRow.Table.Columns.Contains(columnName) ? newVal != oldRow[columnName].ToString() : !string.IsNullOrEmpty(newVal);
                    })
                    .ToArray();

                if (changedCols.Length == 0)
                {
                    continue;
                }

                if (fragmentExists == null)
                {
                    fragmentChanges.Add(new SolutionBuilderFragmentChange
                    {
                        SchemaName = newSchemaName,
                        Id = newRealId,
                        ChangeType = SolutionBuilderChangeType.Update,
                        Attributes = changedCols
                    });
                }
                else
                {
                    // At this point the existing entry is neither Insert nor Delete, and only its
                    // attribute names are widened.
                    fragmentExists.Attributes = fragmentExists.Attributes.Union(changedCols).ToArray();
                }
            }
            sessionObj.Fragments = fragmentChanges.ToArray();
        }

        /// <summary>
        /// Diffs plain rows keyed by ID against sessionObj.Fragments, then removes contradictory
        /// entries. Example: old rows A and B with new rows A (Name changed) and C give Update A
        /// with Name, Insert C and Delete B.
        /// </summary>
        private static void CompareRow(IEnumerable<DataRow> newRows, IEnumerable<DataRow> oldTable, SolutionBuilderObjectChange sessionObj)
        {
            // Duplicate IDs among the old rows make ToDictionary throw.
            Dictionary<Guid, DataRow> oldDictionary = oldTable.ToDictionary(row => (Guid)row["ID"], row => row);

            var foundOldIds = new List<Guid>();

            List<SolutionBuilderFragmentChange> fragmentChanges = new List<SolutionBuilderFragmentChange>(sessionObj.Fragments ?? Array.Empty<SolutionBuilderFragmentChange>());

            string[] dataColumns = null;

            var updatedNewRows = new List<Guid>();

            foreach (DataRow newRow in newRows)
            {
                if (newRow.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                Guid newId = (Guid)newRow["ID"];
                // Only an Insert entry protects the row; Update and Delete entries for the same id
                // fall through to the normal diff.
                SolutionBuilderFragmentChange fragmentUpdated = fragmentChanges.FirstOrDefault(f => f.Id == newId && f.ChangeType == SolutionBuilderChangeType.Insert);

                if (fragmentUpdated != null)
                {
                    updatedNewRows.Add(newId);
                    continue;
                }

                if (oldDictionary.TryGetValue(newId, out var oldRow))
                {
                    foundOldIds.Add(newId);

                    dataColumns ??= newRow.Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName).Where(w => w != "Entity-DisplayName").ToArray();

                    var changedCols = dataColumns
                        .Where(columnName =>
                        {
                            if (columnName == "Expression-ObjectID")
                            {
                                return false;
                            }
                            var newVal = newRow[columnName].ToString();
                            return oldRow.Table.Columns.Contains(columnName) ? newVal != oldRow[columnName].ToString() : !string.IsNullOrEmpty(newVal);
                        })
                        .ToArray();

                    if (changedCols.Length != 0)
                    {
                        // The first entry with this id, of any change type, is checked; if its
                        // Attributes is null a separate Update entry is appended instead of
                        // merging.
                        SolutionBuilderFragmentChange fragment = fragmentChanges.FirstOrDefault(frg => frg.Id == newId);

                        if (fragment?.Attributes == null)
                        {
                            fragmentChanges.Add(new SolutionBuilderFragmentChange
                            {
                                SchemaName = newRow.Table.TableName,
                                Id = newId,
                                Attributes = changedCols,
                                ChangeType = SolutionBuilderChangeType.Update
                            });
                        }
                        else
                        {
                            fragment.Attributes = fragment.Attributes.Union(changedCols).ToArray();
                        }
                    }
                }
                else if (fragmentChanges.All(frg => frg.Id != newId))
                {
                    // A new-only row becomes Insert only when no entry of any change type exists
                    // for its id.
                    fragmentChanges.Add(new SolutionBuilderFragmentChange
                    {
                        SchemaName = newRow.Table.TableName,
                        Id = newId,
                        ChangeType = SolutionBuilderChangeType.Insert
                    });
                }
            }

            // Delete pass, as in CompareCiRow: old ids that are neither matched nor protected by
            // an Insert entry get Delete entries.
            fragmentChanges.AddRange(oldDictionary
                .ToArray()
                .Where(oldPair => !foundOldIds.Contains(oldPair.Key) && !updatedNewRows.Contains(oldPair.Key))
                .Select(oldPair =>
                    new SolutionBuilderFragmentChange
                    {
                        SchemaName = oldPair.Value.Table.TableName,
                        Id = oldPair.Key,
                        ChangeType = SolutionBuilderChangeType.Delete
                    }));

            // An id that has both an Insert and a Delete entry loses every entry, so creating and
            // then removing a fragment within one session leaves no trace.
            var addedAndRemovedFragments = fragmentChanges.GroupBy(f => f.Id)
                .Where(g => g.Any(i => i.ChangeType == SolutionBuilderChangeType.Insert) && g.Any(i => i.ChangeType == SolutionBuilderChangeType.Delete))
                .Select(g => g.Key)
                .ToList();

            fragmentChanges.RemoveAll(f => addedAndRemovedFragments.Contains(f.Id));

            // An id that has both an Update and a Delete entry keeps only the Delete; its Update
            // entries are dropped.
            var updatedAndRemovedFragments = fragmentChanges.GroupBy(f => f.Id)
                .Where(g => g.Any(i => i.ChangeType == SolutionBuilderChangeType.Update) && g.Any(i => i.ChangeType == SolutionBuilderChangeType.Delete))
                .Select(g => g.Key)
                .ToList();

            fragmentChanges.RemoveAll(f => updatedAndRemovedFragments.Contains(f.Id) && f.ChangeType == SolutionBuilderChangeType.Update);

            // The cleaned list replaces the object's fragment array, discarding the entries
            // removed above.
            sessionObj.Fragments = fragmentChanges.ToArray();
        }

        /// <summary>
        /// Value key of Owner and Lcid for the dictionary and sets in CompareCiRow. Equals and
        /// GetHashCode are overridden because default reference equality would never match two
        /// separately built keys.
        /// </summary>
        private class CiRowKey
        {
            public CiRowKey(Guid owner, int lcid)
            {
                Owner = owner;
                Lcid = lcid;
            }

            public Guid Owner { get; }

            public int Lcid { get; }

            /// <summary>
            /// Equal only to another CiRowKey with the same owner and lcid; null and other types
            /// compare unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                return obj is CiRowKey ciRowKey &&
                       Owner.Equals(ciRowKey.Owner) &&
                       Lcid == ciRowKey.Lcid;
            }

            /// <summary>
            /// Combines both fields by multiply-and-add so that equal keys hash equally; it relies
            /// on the default unchecked arithmetic, in which overflow wraps instead of throwing.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = -134947434;
                hashCode = (hashCode * -1521134295) + EqualityComparer<Guid>.Default.GetHashCode(Owner);
                hashCode = (hashCode * -1521134295) + Lcid.GetHashCode();
                return hashCode;
            }
        }
    }
}
