namespace Valnonex.ServiceManager.BizLogic.Utility
{
	/// <summary>
	/// Outcome of comparing a time record with its earlier state; old and new values are filled
	/// only for the parts that changed.
	/// </summary>
	internal class CheckTimeTrackingRecordResult
	{
		/// <summary>
		/// Типа детектированного изменения
		/// </summary>
		public CheckTimeTrackingRecordResultType ResultType { get; set; }
		
		/// <summary>
		/// Составные изменения
		/// </summary>
		public CheckTimeTrackingRecordChanges ResultChanges { get; set; }
		
		/// <summary>
		/// Старая длительность
		/// </summary>
		public float OldDuration { get; set; }
		
		/// <summary>
		/// Новая длительность
		/// </summary>
		public float NewDuration { get; set; }

		/// <summary>
		/// Zero unless the activity type changed.
		/// </summary>
		public int OldActivityType { get; set; }

		public int NewActivityType { get; set; }
	}
}
