/*
 * Has the same IEscalation shape as the OLA variant but is bound to the SLA fields. The contract
 * id comes from SLA and the start date from CreatedDate. Pausing periods are requested with false,
 * and results are written to ReactionPoint and SolutionPoint.
 */
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.BizLogic.Utility;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors.Escalation
{
    internal sealed class SlaEscalation : IEscalation
    {
        private readonly ActivityBaseRecord _record;

        public SlaEscalation(ActivityBaseRecord record)
        {
            _record = record;
        }

        #region IEscalation

        /// <summary>
        /// SLA is a non-nullable Guid, so the Guid? returned here is never null.
        /// </summary>
        public Guid? GetEscalationContractID()
        {
            return _record.ActivityBase.SLA;
        }

        /// <summary>
        /// CreatedDate converts implicitly to DateTime?, so this never returns null.
        /// </summary>
        public DateTime? GetStartDate()
        {
            return _record.ActivityBase.CreatedDate;
        }

        public PausingPeriod[] GetPausingPeriods()
        {
            // If the adapter source is not an SPSObject, the as cast passes null on to DataHelper.
            return DataHelper.GetPausingPeriods(_record.Adapter.Source as SPSObject, false);
        }

        public void SetReactionTime(DateTime? reactionTime)
        {
            // ReactionPoint is non-nullable, so a null time becomes DateTime.MinValue; the same
            // rule applies to SolutionPoint below.
            _record.ActivityBase.ReactionPoint = reactionTime ?? DateTime.MinValue;
        }

        public void SetSolutionTime(DateTime? solutionTime)
        {
            _record.ActivityBase.SolutionPoint = solutionTime ?? DateTime.MinValue;
        }

        #endregion IEscalation
    }
}
