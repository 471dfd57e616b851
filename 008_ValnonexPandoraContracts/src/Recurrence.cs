namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Recurrence pattern.
    /// </summary>
    public enum Recurrence
    {
        /// <summary>
        /// Absolute time.
        /// </summary>
        ByTime,
        /// <summary>
        /// Every day.
        /// </summary>
        Daily,
        /// <summary>
        /// Every week.
        /// </summary>
        Weekly,
        /// <summary>
        /// Every Month.
        /// </summary>
        Monthly,
        /// <summary>
        /// Every Year.
        /// </summary>
        Yearly,
        /// <summary>
        /// Every X Month in week.
        /// </summary>
        MonthlyOnWeek,
        /// <summary>
        /// Every X Year in week.
        /// </summary>
        YearlyOnWeek,
        /// <summary>
        /// Every other week.
        /// </summary>
        BiWeekly
    }
}
