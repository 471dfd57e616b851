/*
 * Handles GDIE activation tasks when GDIE sequences are deleted. It finds the tasks whose stored
 * JSON lists a deleted sequence ID. GetRelatedObjects adds those tasks to the deletion, and
 * AfterDelete removes the deleted IDs from the lists of tasks that remain. Both paths read the
 * same column, stored as a one-entry JSON dictionary whose value is the serialized ImportDto.
 */
namespace Valnonex.Pandora.BizLogic.Delete
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  using Valnonex.BizLogic.Client.CascadeDelete;
  using Valnonex.Contracts.GDIE.DataContracts;
  using Valnonex.Hosting.Contracts;

  using Newtonsoft.Json;
  using talnerex.SPS.DataLayer;

  internal class DeleteGdieImportBehavior : CommonSolutionBuilderDeletBehavior
  {
    /// <summary>
    /// Filter value for the Engine column, so both queries load only activation tasks with this
    /// engine.
    /// </summary>
    private const string EngineGdieId = "1562BD77-ED41-4960-8CB7-BA917F262C0A";

    public DeleteGdieImportBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
    {
    }

    /// <summary>
    /// No mappers are returned; related tasks are found by scanning task JSON in GetRelatedObjects
    /// instead.
    /// </summary>
    public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
    {
      return new DeleteObjectRelatedObjectsMapper[0];
    }

    public override DeleteObjectInfo[] GetRelatedObjects(ICollection<DeleteObjectInfo> deletedObjects)
    {
      var delObjIds = new List<Guid>(deletedObjects.ToArray().Select(info => info.Id));
      // With nothing deleted, the task table is not queried at all.
      if (delObjIds.Count == 0)
      {
        return Array.Empty<DeleteObjectInfo>();
      }

      var newObjects = new List<DeleteObjectInfo>();

      // Delete all source import tasks that are only used by the current GDIE import action
      var activationTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName("PLBEActivationType");
      var activationTaskClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("PLBEActivationClassTask");
      // Loads the JSON, task ID and object ID of every task for this engine; each row is then
      // checked against the deleted IDs.
      var tasks = FragmentRequestBase.SimpleLoad(
        activationTaskClassId, 
        "ActivationParmsJson,ID as taskID, [Expression-ObjectID] as objID", 
        $"Engine = '{EngineGdieId}'");

      foreach (DataRow row in tasks.Rows)
      {
        if (!row.IsNull("ActivationParmsJson"))
        {
          var jsonDataWithWrapper = (string)row["ActivationParmsJson"];
          var dto = DeserializeImportDto(jsonDataWithWrapper);
          // Tasks whose JSON cannot be read or has no sequence list are left out.
          if (dto?.SequenceList == null) continue;

          if(dto.SequenceList.Exists( job => delObjIds.Contains(job.SequenceID)))
          {
            // A task is added when any of its sequences is being deleted.
            newObjects.Add(new DeleteObjectInfo
            {
              Id = (Guid)row["objID"],
              TypeId = activationTypeId,
              BlockDelete = false,
              IsFragment = false,
              HideInDialog = false,
              SkipDelete = dto.SequenceList.Count != 1
            });
          } 
        }
      }

      return newObjects.ToArray();
    }

    public override void AfterDelete(DeleteObjectsOperationExecutionContext executionContext)
    {
      // Runs the base cleanup before the task JSON is rewritten.
      base.AfterDelete(executionContext);
      var deletedObjects = executionContext.DeleteObjects;
      List<Guid> delObjIds = new List<Guid>(deletedObjects.ToArray().Select(info => info.Id));

      Guid activationTaskClassId = SPSDataEngineSchemaReader.ClassGetIDFromName("PLBEActivationClassTask");

      DataTable tasks = FragmentRequestBase.SimpleLoad(
        activationTaskClassId, 
        "ActivationParmsJson,ID as taskID, [Expression-ObjectID] as objID", 
        $"Engine = '{EngineGdieId}'");

      foreach (DataRow row in tasks.Rows)
      {
        var jsonDataWithWrapper = row.Field<string>("ActivationParmsJson");
        // Field<string> yields null for a DBNull column, so tasks without JSON are skipped here.
        if (string.IsNullOrEmpty(jsonDataWithWrapper)) continue;
        var taskID = row.Field<Guid>("taskID");
        var dto = DeserializeImportDto(jsonDataWithWrapper);
        if (dto?.SequenceList == null) continue;

        if (dto.SequenceList.Exists( x => delObjIds.Contains(x.SequenceID)))
        {
          // Keeps only the sequences that were not deleted. The result is re-serialized and
          // written back through a fragment that loads just the ActivationParmsJson column.
          dto.SequenceList = dto.SequenceList.Where( x => !delObjIds.Contains(x.SequenceID)).ToList();
          var jsonData = SerializeImportDto(dto);
          var fragment = FragmentRequest.GetSPSFragment(activationTaskClassId, taskID, new[] { "ActivationParmsJson" });
          fragment["ActivationParmsJson"] = jsonData;
          fragment.Update();
        }
      }
    }

    /// <summary>
    /// Expects a JSON object with exactly one string entry. Any other entry count, or any parse
    /// error, yields null.
    /// </summary>
    private static ImportDto DeserializeImportDto(string bytes)
    {
      if (string.IsNullOrEmpty(bytes)) return null;
      try
      {
        var wrapper = JsonConvert.DeserializeObject<Dictionary<string, string>>(bytes);
        if (wrapper.Count == 1)
        {
          // The single value is itself a JSON string, so it is deserialized a second time into
          // ImportDto.
          return JsonConvert.DeserializeObject<ImportDto>(wrapper.First().Value);
        }
      }
      catch
      {
        return null;
      }

      return null;
    }

    /// <summary>
    /// Builds the format DeserializeImportDto reads, always under the key "activationParms".
    /// </summary>
    private static string SerializeImportDto(ImportDto dto)
    {
      var dataJson = JsonConvert.SerializeObject(dto);
      var wrapper = new Dictionary<string, string>
      {
        { "activationParms", dataJson }
      };
      return JsonConvert.SerializeObject(wrapper);
    }
  }
}
