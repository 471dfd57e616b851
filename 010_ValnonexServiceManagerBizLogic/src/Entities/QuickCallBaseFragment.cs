namespace Valnonex.ServiceManager.BizLogic.Entities
{
    using Valnonex.Persistence.Contracts;

    /// <summary>
    /// Entity SPSQuickCallClassBase
    /// </summary>
	public class QuickCallBaseFragment : DbFragment
    {
        /// <summary>
        /// Table name
        /// </summary>
        public const string TableName = "SPSQuickCallClassBase";

        /// <summary>
        /// Inject an instance of the fragment
        /// </summary>
        public QuickCallBaseFragment() : base(TableName)
		{
        }

        /// <summary>
        /// Access to the attribute Urgency
        /// </summary>
        public int Urgency
		{
			// The value is stored as a plain int under the column name "Urgency". Renaming that
			// string breaks the mapping without any compile error.
			get { return this.Adapter.GetValue<int>("Urgency"); }
			set { this.Adapter.SetValue<int>("Urgency", value); }
        }
        
        /// <summary>
        /// Access to the attribute Impact
        /// </summary>
        public int Impact
		{
			// Like Urgency, this is a non-nullable int keyed by the literal column name "Impact".
			get { return this.Adapter.GetValue<int>("Impact"); }
			set { this.Adapter.SetValue<int>("Impact", value); }
        }


    }
}
