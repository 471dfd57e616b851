/*
 * Contract for escalation input and output: supplies contract id, start date and pausing periods,
 * and receives computed reaction and solution times.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors.Escalation
{
    using System;

    using talnerex.SPS.Contracts.ServiceManager.DataContracts;

    internal interface IEscalation
    {
        Guid? GetEscalationContractID();

        DateTime? GetStartDate();

        PausingPeriod[] GetPausingPeriods();

        void SetReactionTime(DateTime? reactionTime);

        void SetSolutionTime(DateTime? solutionTime);
    }
}
