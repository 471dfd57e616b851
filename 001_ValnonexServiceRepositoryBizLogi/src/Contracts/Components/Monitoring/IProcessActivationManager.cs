/*
 * Declares how the activation status of process definitions is kept: a reset, optionally limited
 * by a where expression, and the reporting of success or of failure with an error for one
 * definition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.Components.Monitoring
{
    public interface IProcessActivationManager
    {
        void ResetProcessStatus(string whereExpression = null);
        void ReportProcessSuccess(Guid processDefinitionId);
        void ReportProcessFailure(Guid processDefinitionId, string error);
    }
}
