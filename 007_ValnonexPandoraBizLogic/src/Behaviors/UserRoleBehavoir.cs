/*
 * Ties a role's SecurityGroup to its MembershipMaintenance flag. Before a save, a value of 0
 * clears the group. After a save, a switch to 1 runs the stored procedure that maintains role
 * membership, through DirectDbCommand with no extra parameters.
 */
using System.Data;
using System.Data.Common;
using talnerex.SPS.DataLayer.Command;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;
using Valnonex.Persistence;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	public class UserRoleBehavoir : GenericEntityBehavior<UserRoleRecord>
	{
		private readonly IDependencyResolver _resolver;

		public UserRoleBehavoir(IDependencyResolver resolver)
		{
			this._resolver = resolver;
		}

		public override void OnSaving(UserRoleRecord dbRecord, BehaviorActionContext context)
		{
			if (dbRecord.UserRoleBase.MembershipMaintenance == 0)
			{
				dbRecord.UserRoleBase.SecurityGroup = System.Guid.Empty;
			}
			base.OnSaving(dbRecord, context);
		}
		public override void OnSaved(UserRoleRecord dbRecord, BehaviorActionContext context)
		{
			base.OnSaved(dbRecord, context);

			
			var oldRecord = context.OldValue as UserRoleRecord;

			// A missing old record counts as 0, so a new role saved with 1 also triggers the
			// procedure, while a role that was already 1 does not run it again.
			if (dbRecord.UserRoleBase.MembershipMaintenance == 1 && (oldRecord?.UserRoleBase.MembershipMaintenance ?? 0) == 0)
			{
				DirectDbCommand.ExecuteNonQuery((DbCommand command) =>
				{
					command.CommandText = "[dbo].[usp_MaintainRoleMembership]";
					command.CommandType = CommandType.StoredProcedure;
				},null);
			}
		}
	}
}
