using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    /// <summary>
    /// One working-time row of a service time profile.
    /// </summary>
    public class WorkingTimeConfigFragment : DbFragment
    {
        /// <summary>
        /// Table name
        /// </summary>
        public new const string TableName = "SLMConfigClassBase";


        /// <summary>
        /// Inject an instance of the fragment
        /// </summary>
        public WorkingTimeConfigFragment() : base(TableName)
        {
        }

        /// <summary>
        /// Access to the attribute StartTime
        /// </summary>
        public int? StartTime
        {
            // Start, end and weekday number are nullable, so callers must handle a row where any
            // of them is missing.
            get => Adapter.GetValue<Int32?>("StartTime");
            set => Adapter.SetValue("StartTime", value);
        }

        /// <summary>
        /// Access to the attribute EndTime
        /// </summary>
        public int? EndTime
        {
            get => Adapter.GetValue<Int32?>("EndTime");
            set => Adapter.SetValue("EndTime", value);
        }

        /// <summary>
        /// Access to the attribute Weekday
        /// </summary>
        public string Weekday
        {
            // Weekday and WeekDayNumber are stored separately. Nothing here keeps the two
            // consistent.
            get => Adapter.GetValue<String>("Weekday");
            set => Adapter.SetValue("Weekday", value);
        }

        /// <summary>
        /// Access to the attribute WeekDayNumber
        /// </summary>
        public int? WeekDayNumber
        {
            get => Adapter.GetValue<Int32?>("WeekDayNumber");
            set => Adapter.SetValue("WeekDayNumber", value);
        }
    }



}
