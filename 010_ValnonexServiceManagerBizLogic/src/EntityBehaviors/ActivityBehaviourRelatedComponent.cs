using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceManager.BizLogic.Entities;
using talnerex.ServiceManager.Common.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    /// <summary>
    /// BehaviorHelper for objects of type <see cref="ActivityBaseRecord"/>
    /// </summary>
    public class ActivityBehaviourRelatedComponent
    {
        #region members & properties

        /// <summary>
        /// Database provider used to read the related objects
        /// </summary>
        private IDbProvider DbProvider { get; }

        #endregion

        #region initialization

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="dbProvider"></param>
        public ActivityBehaviourRelatedComponent(IDbProvider dbProvider) => this.DbProvider = dbProvider;

        #endregion

        #region public methods

        /// <summary>
        /// Add records reacted by see also relations (Configuration Item,Service,Activity) to activity record
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="objectsTypeId">Objects type</param>
        /// <param name="selectedObjects">Selected objects</param>
        public void AddSelectedObjects(ActivityBaseRecord dbRecord, Guid objectsTypeId, Guid[] selectedObjects)
        {
            // Null or empty selection leaves the record untouched; only the first matching type
            // group applies, and an unknown type adds nothing.
            if (selectedObjects != null && selectedObjects.Length > 0)
            {
                // type group of objects fetched from comon class
                List<Guid> commonObjectTypeIds = new List<Guid> { SVMConst.SPSAssetTypeID, SVMConst.SPSAssetTypeGenericPeripheralDeviceID, SVMConst.SPSAssetTypeNetworkDeviceID, SVMConst.SPSComputerTypeID, SVMConst.SPSPrinterTypeID, SVMConst.SPSMonitorTypeID, SVMConst.SPSAssetTypeSIMID, SVMConst.SPSPortableStorageTypeID };

                // type group of objects fetched from activity class
                List<Guid> activityObjectTypeIds = new List<Guid> { SVMConst.TicketTypeId, SVMConst.ServiceRequestTypeId, SVMConst.IncidentTypeId };

                // type group of objects fetched from wacrticle class
                List<Guid> articleObjectTypeIds = new List<Guid> { SVMConst.ServiceTypeID, SVMConst.ServiceBundleTypeID, SVMConst.ConfigurationGroupTypeID, SVMConst.ServiceSetTypeID };

                // filter selected objects and get common records just needed records
                string expressionInCondition = AsqlHelper.BuildInCondition("[Expression-ObjectID]", selectedObjects);

                // Filled by GetRelatedObjects; the ID query only keeps selected IDs that really
                // exist in the chosen class table.
                List<Guid> relatedObjects = new List<Guid>();

                // Fetch activity related object type records
                if (activityObjectTypeIds.Contains(objectsTypeId))
                {
                    // Tickets, service requests and incidents are read from the activity table and
                    // linked as child activities.
                    this.GetRelatedObjects(SVMConst.SPSActivityClassBase, expressionInCondition, relatedObjects);

                    this.AddObjectsToActivityRelation(dbRecord, "ChildActivities", relatedObjects);

                    // Records the relation as initial after the IDs are added, so this step must
                    // follow AddObjectsToActivityRelation.
                    dbRecord.AddInitialMultiRelation(dbRecord.ActivityBase, "ChildActivities");
                }
                else if (articleObjectTypeIds.Contains(objectsTypeId)) // Fetch article related object type records
                {
                    // Services, bundles, configuration groups and service sets are read from the
                    // article table.
                    this.GetRelatedObjects(SVMConst.SPSArticleClassBase, expressionInCondition, relatedObjects);

                    this.AddObjectsToActivityRelation(dbRecord, "Services", relatedObjects);

                    dbRecord.AddInitialMultiRelation(dbRecord.ActivityBase, "Services");
                }
                else if (commonObjectTypeIds.Contains(objectsTypeId)) // Fetch common class related object type records
                {
                    // Assets, computers, printers, monitors, SIMs, peripherals, network and
                    // storage devices are read from the common class table.
                    this.GetRelatedObjects(SVMConst.SPSCommonClassBase, expressionInCondition, relatedObjects);

                    this.AddObjectsToActivityRelation(dbRecord, "ConfigurationItems", relatedObjects);

                    dbRecord.AddInitialMultiRelation(dbRecord.ActivityBase, "ConfigurationItems");
                }
            }
        }
        
        /// <summary>
        /// Add to ticket related configuration items
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="activityInCondition">activity condition</param>
        /// <param name="relatedObjects">related out objects</param>
        public void AddTicketRelatedConfigurationItems(ActivityBaseRecord dbRecord, string activityInCondition, ICollection<Guid> relatedObjects)
        {
            // The "Tasks." prefix makes the condition match items whose task relation satisfies
            // the activity condition; the caller's collection also collects the IDs found.
            this.GetRelatedObjects(SVMConst.SPSCommonClassBase, "Tasks." + activityInCondition, relatedObjects);
            this.AddObjectsToActivityRelation(dbRecord,"ConfigurationItems", relatedObjects);
        }

        /// <summary>
        /// Add to ticket related users
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="activityInCondition">activity condition</param>
        /// <param name="relatedObjects">related out objects</param>
        public void AddTicketRelatedUsers(ActivityBaseRecord dbRecord, string activityInCondition, ICollection<Guid> relatedObjects)
        {
            // Users are matched through their AttachedActivities relation; found IDs are appended
            // to the caller's collection.
            this.GetRelatedObjects(SVMConst.SPSUserClassBase, "AttachedActivities." + activityInCondition, relatedObjects);
            this.AddObjectsToActivityRelation(dbRecord,"AttachedUsers", relatedObjects);
        }

        /// <summary>
        /// Add to ticket related services
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="activityInCondition">activity condition</param>
        /// <param name="relatedObjects">related out objects</param>
        public void AddTicketRelatedServices(ActivityBaseRecord dbRecord,string activityInCondition, ICollection<Guid> relatedObjects)
        {
            // Services are matched through their RelatedTickets relation.
            this.GetRelatedObjects(SVMConst.SPSArticleClassBase, "RelatedTickets." + activityInCondition, relatedObjects);
            this.AddObjectsToActivityRelation(dbRecord, "Services", relatedObjects);
        }

        /// <summary>
        /// Add to ticket related activities
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="toChild">Add to child flag</param>
        /// <param name="toParent">Add to parent flag</param>
        /// <param name="activityInCondition">activity condition</param>
        /// <param name="relatedObjects">related out objects</param>
        public void AddTicketRelatedActivities(ActivityBaseRecord dbRecord,bool toChild, bool toParent,string activityInCondition, ICollection<Guid> relatedObjects)
        {
            // Only activities whose incident type field is set are taken, matched through their
            // ParentActivities relation.
            this.GetRelatedObjects(SVMConst.SPSActivityClassBase, "NOT (UsedInTypeSPSActivityTypeIncident IS NULL) AND ParentActivities." + activityInCondition,
                relatedObjects);
            // The same ID list feeds both relations; each flag decides on its own whether that
            // side gets linked.
            this.AddObjectsToActivityRelation(dbRecord, "ChildActivities", relatedObjects, () => toChild);
            this.AddObjectsToActivityRelation(dbRecord, "ParentActivities", relatedObjects, () => toParent);
        }
        #endregion

        #region virtual methods

        /// <summary>
        /// Gets objects in relations
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="whereExpression">Where expression</param>
        /// <param name="relatedObjects"> Out objects</param>
        protected virtual void GetRelatedObjects(string tableName, string whereExpression,
            ICollection<Guid> relatedObjects)
        {
            // A null collection gets a local list, so the IDs found are lost to the caller; pass a
            // collection to read them back.
            if (relatedObjects == null)
                relatedObjects = new List<Guid>();

            var values = this.DbProvider.GetData(tableName, "ID AS ID", whereExpression);
            foreach (DataRow row in values.Rows)
            {
                Guid id = (Guid)row["ID"];
                // Skips IDs already present, so repeated calls with one shared collection collect
                // no duplicates.
                if (!relatedObjects.Contains(id))
                {
                    relatedObjects.Add(id);
                }
            }
        }

        /// <summary>
        /// Adds objects to activity relation
        /// </summary>
        /// <param name="dbRecord">Db record</param>
        /// <param name="relationName">Relation name</param>
        /// <param name="objects">objects</param>
        /// <param name="addCondition">Add condition</param>
        protected virtual void AddObjectsToActivityRelation(ActivityBaseRecord dbRecord, string relationName,
            ICollection<Guid> objects, Func<bool> addCondition = null)
        {
            if (objects != null && objects.Count > 0)
            {
                var relations = dbRecord.ActivityBase.GetRelations(relationName);

                foreach (var related in objects)
                {
                    // Existing relations are skipped to avoid duplicate links; the condition is
                    // checked once per object, not once per call.
                    if (!relations.Contains(related) && (addCondition == null || addCondition()))
                    {
                        dbRecord.ActivityBase.AddRelation(relationName, related);
                    }
                }
            }
        }

        #endregion
    }
}
