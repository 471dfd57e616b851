/*
 * Event argument types that carry a Guid plus, in two subclasses, a class or type name, or that
 * carry an SPS transaction; each value is set in the constructor behind a private setter, so it
 * stays fixed once the event is raised.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
	public class ModelEventArgs : EventArgs
	{
		public Guid ID { get; private set; }

		public ModelEventArgs(Guid id)
		{
			ID = id;
		}
	}

	public class DataDefinitionEventArgs : ModelEventArgs
	{
		public string ClassName { get; private set; }

		public DataDefinitionEventArgs(Guid id, string classname)
			: base(id)
		{
			ClassName = classname;
		}
	}

	public class ConfigurationItemEventArgs : ModelEventArgs
	{
		public string TypeName { get; private set; }

		public ConfigurationItemEventArgs(Guid id, string typename)
			: base(id)
		{
			TypeName = typename;
		}
	}

	public class TransactionEventArgs : EventArgs
	{
		public talnerex.SPS.DataLayer.Transaction.SPSTransaction Transaction { get; private set; }

		public TransactionEventArgs(talnerex.SPS.DataLayer.Transaction.SPSTransaction transaction)
		{
			Transaction = transaction;
		}
	}


}
