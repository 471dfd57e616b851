/*
 * Reacts when an engine-run workflow instance ends by queueing the continuation tasks described in
 * that process's tracking metadata. OnCompleted looks up the process state through the tracking
 * manager and parses its MetaInfo JSON as an array of entries. For each entry it hands type, task,
 * process and instance ids and parameters to the queue task factory. A failed process stops the
 * chain at the first entry whose ContinueOnError is false. Missing or malformed data is logged and
 * ends processing, and exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.Engines.Contracts.DataContracts;
using Valnonex.Common;
using Valnonex.Queue.Contracts;
using Valnonex.ServiceRepository.Common.Engines.WorkflowFactory;
using Newtonsoft.Json;

namespace Valnonex.ServiceRepository.BizLogic.Engines.WorkflowFactory
{
    public class EngineWorkflowEventHandler : IWorkflowInstanceEventHandler
    {
        private readonly IWorkflowProcessTrackingManager _trackingManager;
        private readonly ILog _log;
        private readonly IQueueTaskFactory _queueTaskFactory;

        public EngineWorkflowEventHandler(IWorkflowProcessTrackingManager trackingManager, IQueueTaskFactory queueTaskFactory, ILog log)
        {
            _trackingManager = trackingManager;
            _log = log;
            _queueTaskFactory = queueTaskFactory;
        }

        /// <summary>
        /// Nothing happens at start; continuations are only queued from OnCompleted.
        /// </summary>
        public void OnStarted(Guid processId, Guid instanceId)
        {
        }

        public void OnCompleted(WorkflowInstanceEndRecord result)
        {
            var binaryData = _trackingManager.GetProcessesStateInfo(new[] { result.ProcessId });
            if (binaryData == null || binaryData.Length == 0)
            {
                _log.Warning($"EngineWorkflowEventHandler: WF data for process '{result.ProcessId}' were not found.");
                return;
            }

            // Only the first state record is used, because exactly one process id was requested.
            var wfProcessStateInfo = binaryData[0];
            if (string.IsNullOrEmpty(wfProcessStateInfo.MetaInfo))
            {
                _log.Debug($"EngineWorkflowEventHandler: WF metaInfo data for process '{result.ProcessId}' is empty.");
                return;
            }

            // Any result other than Completed counts as a failure, including results that are
            // neither success nor explicit error.
            var activationState = result.Result == ProcessResult.Completed ? EngineActivationState.Success : EngineActivationState.Failed;
            try
            {
                var metaInfo = wfProcessStateInfo.MetaInfo;
                // Expected shape:
                // [{"ContinueOnError":true,"ContinuationType":"t","ContinuationParams":{"k":"v"},"ContinuationTask":"x"}].
                // JSON booleans arrive as bool values in the dictionary, so a quoted "true" fails
                // the check below.
                var metaDataDictionaryArray = JsonConvert.DeserializeObject<Dictionary<string, object>[]>(metaInfo);
                if (metaDataDictionaryArray == null || metaDataDictionaryArray.Length == 0)
                {
                    _log.Error($"EngineWorkflowEventHandler: MetaInfo is empty or invalid for process '{result.ProcessId}'.");
                    return;
                }
                foreach (var metaDataDictionary in metaDataDictionaryArray)
                {
                    // Returning here leaves tasks already queued by earlier entries in place, but
                    // skips every later entry.
                    if (metaDataDictionary == null || !metaDataDictionary.TryGetValue("ContinueOnError", out object continueOnErrorObj) || !(continueOnErrorObj is bool continueOnError))
                    {
                        _log.Error($"EngineWorkflowEventHandler: MetaInfo 'ContinueOnError' is not a boolean for process '{result.ProcessId}'.");
                        return;
                    }
                    // If the process failed and ContinueOnError is false, we do not want to activate the next activation
                    if (activationState == EngineActivationState.Failed && !continueOnError)
                    {
                        // The return also ends the loop, so later entries are not queued even when
                        // their own ContinueOnError is true.
                        _log.Info($"EngineWorkflowEventHandler: WF process '{result.ProcessId}' failed and ContinueOnError is false. No further activations will be started.");
                        return;
                    }

                    // finish task for this Activation
                    var continuationType = metaDataDictionary.TryGetValue("ContinuationType", out object contTypeObj) ? contTypeObj?.ToString() : null;
                    var continuationParams = metaDataDictionary.TryGetValue("ContinuationParams", out object contParamsObj) ? contParamsObj?.ToString() : null;
                    var continuationTask = metaDataDictionary.TryGetValue("ContinuationTask", out object contTaskObj) ? contTaskObj?.ToString() : null;
                    if (continuationType == null || continuationParams == null || continuationTask == null)
                    {
                        _log.Error($"EngineWorkflowEventHandler: MetaInfo continuation data is incomplete for process '{result.ProcessId}'.");
                        return;
                    }
                    // ContinuationParams may be a nested JSON object or a JSON string containing
                    // one. Both reach here as JSON text and are read as string-to-string pairs.
                    var parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(continuationParams);
                    _queueTaskFactory.AddTask(continuationType, continuationTask, result.ProcessId, result.WorklowInstanceId, parameters);
                }
            }
            catch (Exception ex)
            {
                // Deserialization and queueing errors are logged and swallowed. Tasks queued
                // before the failure stay queued.
                _log.Error($"EngineWorkflowEventHandler: failed to report engine activation task end: {ex}");
            }

        }
    }
}
