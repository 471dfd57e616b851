/*
 * Declares links into the workflow studio: an auth token from a key, and a base URL and URLs for a
 * workflow definition or a workflow instance, each taking a token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.Components
{
    public interface IWorkflowStudioUrlProvider
    {
        string GetAuthToken(string key);
        string GetBaseUrl(string token);
        string GetUrlForWorkflowDefinition(Guid workflowId, string token);
        string GetUrlForWorkflowInstance(Guid workflowId, Guid workflowInstanceId, string token);
    }
}
