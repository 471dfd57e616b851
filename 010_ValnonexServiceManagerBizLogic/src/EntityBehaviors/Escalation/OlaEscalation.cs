/*
 * Adapts an activity record to IEscalation using its OLA values. The contract id and start date
 * come from the OLA fields, and pausing periods come from DataHelper with true as the flag.
 * Computed reaction and solution times are written to the nullable OLA points.
 */
using System;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.BizLogic.Utility;

namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors.Escalation
{
    internal sealed class OlaEscalation : IEscalation
    {
        private readonly ActivityBaseRecord _record;

        public OlaEscalation(ActivityBaseRecord record)
        {
            _record = record;
        }

        #region IEscalation

        public Guid? GetEscalationContractID()
        {
            return _record.ActivityBase.OLA;
        }

        public DateTime? GetStartDate()
        {
            return _record.ActivityBase.OlaStartDate;
        }

        public PausingPeriod[] GetPausingPeriods()
        {
            // The as cast yields null when the adapter source is not an SPSObject, and that null
            // is passed on to DataHelper.
            return DataHelper.GetPausingPeriods(_record.Adapter.Source as SPSObject, true);
        }

        /// <summary>
        /// OlaReactionPoint is nullable, so a null reaction time is stored as null.
        /// </summary>
        public void SetReactionTime(DateTime? reactionTime)
        {
            _record.ActivityBase.OlaReactionPoint = reactionTime;
        }

        public void SetSolutionTime(DateTime? solutionTime)
        {
            _record.ActivityBase.OlaSolutionPoint = solutionTime;
        }

        #endregion IEscalation
    }
}
