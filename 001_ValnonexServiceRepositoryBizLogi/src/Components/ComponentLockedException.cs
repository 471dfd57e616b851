/*
 * Reports a component locked by another user, with the component name or id and the lock holder's
 * name or id as message arguments.
 */
using System;
using System.Collections;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.Contracts.Components;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public class ComponentLockedException : ComponentException
	{

		private string _userName;

		public ComponentLockedException()
		{
			UserProvider = ServiceLocator.Current.GetInstance<IUserProvider>();
		}

		public IUserProvider UserProvider { get; set; }

		public Guid UserId { get; set; }
		
		public string UserName
		{
			// The name is looked up on first read; a null result is not stored, so later reads
			// query again.
			get { return _userName ?? (_userName = UserProvider.GetUserNameById(this.UserId)); }
			set { _userName = value; }
		}

		protected override IEnumerable GetMessageFormatParams()
		{
			return new[]
				{
					this.ComponentName ?? this.ComponentId.ToString() ,
					this.UserName ?? this.UserId.ToString()
				};
		}
	}
}
