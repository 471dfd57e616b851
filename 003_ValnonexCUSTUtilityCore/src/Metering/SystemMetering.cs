/*
 * Builds a metering report by running six fixed SQL queries against one database and, if a folder
 * is given, reading certificate files from it. A descriptor list, built on first use, pairs each
 * query with a kind (devices, users or agents) and a relevant or irrelevant flag. GenerateReport
 * runs the queries in list order and maps each returned row into an AssetInfo, PersonInfo or
 * AccessInfo. It stores the array in the MeteringResult property that the kind and flag select.
 * Each relevant query has an irrelevant twin whose status filter is the negation of its own.
 * Certificates are loaded, sorted by KnownProduct and projected into CertificateInfo through
 * GetCertificateInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using Valnonex.Mpl.Metering;

namespace Valnonex.CUSTUtility.Core.Metering
{
	/// <summary>
	/// Static class with no instance state; the only shared state is the cached descriptor list.
	/// </summary>
	public static class SystemMetering
	{
		/// <summary>
		/// Cache for MeteringStatements; it stays null until the getter first runs.
		/// </summary>
		private static MeteringDescriptorList _meteringStatements;

		private static MeteringDescriptorList MeteringStatements {
			// The list is built here, not in a field initializer. Static initializers run in
			// textual order, so an initializer at this point would read the query fields declared
			// further down while they are still null.
			get {
				// Reads the field once into a local, so the null check and the return use the same
				// reference. Two callers arriving together may each build a list; both hold the
				// same six entries.
				var statements =	_meteringStatements;
				if ( statements == null ) {
					statements =	new MeteringDescriptorList();
					// The order of these Add calls is the order in which GenerateReport runs the
					// queries. The two device queries share all joins and filters; the irrelevant
					// one wraps the status test in not (...).
					statements.Add( MeteringKind.Devices, true,		_queryDevicesRelevant );
					statements.Add( MeteringKind.Devices, false,	_queryDevicesIrrelevant );

					// The two user queries differ only in whether the status value is inside or
					// outside the same fixed set of three values.
					statements.Add( MeteringKind.Users, true,		_queryUsersRelevant );
					statements.Add( MeteringKind.Users, false, 		_queryUsersIrrelevant );

					// The agent pair is split the same way as the user pair, on the same three
					// status values.
					statements.Add( MeteringKind.Agents, true,		_queryAgentsRelevant );
					statements.Add( MeteringKind.Agents, false,		_queryAgentsIrrelevant );
					// The field is assigned only after all six entries have been added.
					_meteringStatements = statements;
				}

				return statements;
			}
		}

		/// <summary>
		/// Runs every descriptor's query against connectionString and fills the matching result
		/// arrays. Certificates are read only when certificatesFolder holds non-whitespace text.
		/// Any section whose query fails, or the certificate section when no folder is given, is
		/// left as a new MeteringResult sets it.
		/// </summary>
		public static MeteringResult GenerateReport( String connectionString, String certificatesFolder )
		{
			// A single result object collects the sections from all six queries.
			var result = new MeteringResult();
			foreach( var descriptor in MeteringStatements ) {
				// Each query is loaded on its own, with 30 passed as the second argument along
				// with the connection string and SQL text. A failing query does not stop the ones
				// after it.
				var table = DataLayerUtils.LoadRemoteSqlTable( connectionString, 30, descriptor.Sql );
				// A failed load skips only this descriptor. Its result property is not assigned,
				// and no error reaches the caller from here.
				if ( !table.Ok )
					continue;

				// There is no default branch, so a kind without a case would still run its query
				// and its rows would be discarded.
				switch( descriptor.Kind ) {
				// Device rows carry a status label and per-status counts of computers and mobile
				// devices.
				case MeteringKind.Devices: {
					var devices = new List<AssetInfo>();
					// Column names must match the aliases in the device queries exactly, including
					// the space in "Mobile Device". The 'Grand Total' row is mapped like any other
					// row and becomes an ordinary entry in the array.
					foreach( DataRow row in table.Data.Rows ) {
						var info = new AssetInfo() { 
							Status		= row.GetString( "Status" ),
							Computer	= row.GetInteger( "Computer" ),
							MobileDevice= row.GetInteger( "Mobile Device" ),
							Total		= row.GetInteger( "Total" ) };
						devices.Add( info );
					}
					// Each kind and flag pair appears once in the list, so each property is
					// assigned at most once per call.
					if ( descriptor.Relevant )
						result.RelevantDevices = devices.ToArray();
					else
						result.IrrelevantDevices = devices.ToArray();
					break;
				}
				// User rows are split by status and employment type into person and system-account
				// counts.
				case MeteringKind.Users: {
					var users = new List<PersonInfo>();
					// Reads the "System Account" alias with its space, as the user queries spell
					// it.
					foreach( DataRow row in table.Data.Rows ) {
						var info = new PersonInfo() { 
							Status			= row.GetString( "Status" ),
							Type			= row.GetString( "Type" ),
							Person			= row.GetInteger( "Person" ),
							SystemAccount	= row.GetInteger( "System Account" ),
							Total			= row.GetInteger( "Total" ) };
						users.Add( info );
					}
					if ( descriptor.Relevant )
						result.RelevantUsers = users.ToArray();
					else
						result.IrrelevantUsers = users.ToArray();
					break;
				}
				// Agent rows list the status and permission combinations held on the 'Incident'
				// type.
				case MeteringKind.Agents: {
					var agents = new List<AccessInfo>();
					// The permission columns arrive as 'Yes' or '-', and as '' on the Grand Total
					// row, not as numbers. How GetBool turns that text into a bool is left to that
					// extension.
					foreach( DataRow row in table.Data.Rows ) {
						var info = new AccessInfo() { 
							Status	= row.GetString( "Status" ),
							Create	= row.GetBool( "Create" ),
							Read	= row.GetBool( "Read" ),
							Write	= row.GetBool( "Write" ),
							Delete	= row.GetBool( "Delete" ),
							Users	= row.GetInteger( "Users" ) };
						agents.Add( info );
					}
					if ( descriptor.Relevant )
						result.RelevantAgents = agents.ToArray();
					else
						result.IrrelevantAgents = agents.ToArray();
					break;
				}} // switch
			}

			// A null, empty or whitespace folder skips certificates entirely, and Certificates
			// keeps its initial value.
			if ( !String.IsNullOrWhiteSpace( certificatesFolder ) ) {
				// Only top-level files ending in .certificate are read. Directory.GetFiles throws
				// when the folder does not exist, and that exception escapes GenerateReport,
				// discarding the query results already gathered. The sort compares KnownProduct
				// ordinally, ignoring case.
				var certificates = Directory.GetFiles( certificatesFolder, "*.certificate", SearchOption.TopDirectoryOnly )
						.Select( Certificate.LoadCertificate )
						.Sorted( ( a, b ) => String.Compare( a.KnownProduct, b.KnownProduct, StringComparison.OrdinalIgnoreCase ) )
						.ToList();
				// Projection runs after sorting, so the CertificateInfo array follows KnownProduct
				// order.
				result.Certificates = certificates.Select( GetCertificateInfo ).ToArray();
			}

			// Returned even when every query failed and no folder was given.
			return result;
		}

		/// <summary>
		/// Counts assets per status label. The label is the display string plus the value in
		/// brackets, or 'Not Set [null]' when there is no status. Two branches joined by UNION
		/// count distinct asset IDs: ManagementType other than 10 goes into Computer, 10 into
		/// Mobile Device, and each branch puts 0 in the other column. The outer query sums both
		/// columns per status. The two configuration tables are joined on 1 = 1, so their status
		/// list columns are present on every asset row; counting distinct IDs keeps duplicate
		/// configuration rows from inflating counts.
		/// </summary>
		private static readonly String _queryDevicesRelevant =
@"select
isnull('- ' + [Status], 'Grand Total') as [Status], [Computer], [Mobile Device], [Total]
		from(
select distinct [Status], sum(Computer) as Computer, sum([Mobile Device]) as [Mobile Device], sum(Computer) + sum([Mobile Device]) as [Total]
	from

(
select isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]') as [Status], 
					count(distinct assets.ID) as Computer,
					0 as [Mobile Device]
		from SPSAssetClassBase assets
			left join SPSStockKeepingUnitClassBase sku on sku.id = assets.sku
			left join SPSAssetPickupType atype on atype.[Value] = sku.[Type]
			left join SPSCommonClassBase common on common.[Expression-ObjectID] = assets.[Expression-ObjectID]
				left join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSGlobalConfigurationClassAssetManagement cfg on 1 = 1
				left join SPSGlobalConfigurationClassServiceDesk cfg_sd on 1 = 1
			where assets.UsedInTypeSPSComputerType is not null 
			and isnull(atype.AssetGroup,1) in (1,6)
			and isnull(assets.ManagementType,0) <> 10
			and(
				stat.value is null or
				',' + [EligibleEndOfLifeStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForLicenseComplianceStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForAutomaticAssignmentStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [ExcludeComputersWhereStatusIn] + ',' not like '%,' + cast(stat.Value as varchar(10)) + ',%' 				
				)
			group by isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]')
	
			UNION

			select  isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]') as [Status], 
					0 as Computer,
					count(distinct assets.ID) as [Mobile Device]
		from SPSAssetClassBase assets
			left join SPSStockKeepingUnitClassBase sku on sku.id = assets.sku
			left join SPSAssetPickupType atype on atype.[Value] = sku.[Type]
			left join SPSCommonClassBase common on common.[Expression-ObjectID] = assets.[Expression-ObjectID]
				left join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSGlobalConfigurationClassAssetManagement cfg on 1 = 1
				left join SPSGlobalConfigurationClassServiceDesk cfg_sd on 1 = 1
			where assets.UsedInTypeSPSComputerType is not null 
			and isnull(atype.AssetGroup,1) in (1,6)
			and isnull(assets.ManagementType,0) = 10
			and(
				stat.value is null or
				',' + [EligibleEndOfLifeStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForLicenseComplianceStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForAutomaticAssignmentStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [ExcludeComputersWhereStatusIn] + ',' not like '%,' + cast(stat.Value as varchar(10)) + ',%' 				
				)
			group by isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]')
		) as metering

	GROUP BY GROUPING SETS(ROLLUP (Status), CUBE (Status) )
	) relevantdevices
order by[status]"
		;

		/// <summary>
		/// Mirror of the relevant device query with the status test negated, so a status counted
		/// there is not counted here. Lists are matched with commas around both sides. For example,
		/// EligibleEndOfLifeStatuses = '1,12' becomes ',1,12,', which matches '%,12,%' for value 12
		/// but not '%,2,%' for value 2. GROUPING SETS yields the null-status total from both ROLLUP
		/// and CUBE; select distinct keeps one copy, and isnull renames it 'Grand Total' while
		/// every other label gets a '- ' prefix.
		/// </summary>
		private static readonly String _queryDevicesIrrelevant =
@"select
isnull('- ' + [Status], 'Grand Total') as [Status], [Computer], [Mobile Device], [Total]
from (
	select distinct [Status], sum(Computer) as Computer, sum([Mobile Device]) as [Mobile Device], sum(Computer) + sum([Mobile Device]) as [Total]
	from
		(
			select	isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]') as [Status], 
					count(distinct assets.ID) as Computer,
					0 as [Mobile Device]
			from SPSAssetClassBase assets
				left join SPSStockKeepingUnitClassBase sku on sku.id = assets.sku
				left join SPSAssetPickupType atype on atype.[Value] = sku.[Type]
				left join SPSCommonClassBase common on common.[Expression-ObjectID] = assets.[Expression-ObjectID]
				left join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSGlobalConfigurationClassAssetManagement cfg on 1 = 1
				left join SPSGlobalConfigurationClassServiceDesk cfg_sd on 1 = 1
			where assets.UsedInTypeSPSComputerType is not null 
			and	isnull(atype.AssetGroup,1) in (1,6)
			and	isnull(assets.ManagementType,0) <> 10
			and not (
				stat.value is null or
				',' + [EligibleEndOfLifeStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForLicenseComplianceStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForAutomaticAssignmentStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [ExcludeComputersWhereStatusIn] + ',' not like '%,' + cast(stat.Value as varchar(10)) + ',%' 				
				)
			group by isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]')
	
			UNION

			select	isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]') as [Status], 
					0 as Computer,
					count(distinct assets.ID) as [Mobile Device]
			from SPSAssetClassBase assets
				left join SPSStockKeepingUnitClassBase sku on sku.id = assets.sku
				left join SPSAssetPickupType atype on atype.[Value] = sku.[Type]
				left join SPSCommonClassBase common on common.[Expression-ObjectID] = assets.[Expression-ObjectID]
				left join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSGlobalConfigurationClassAssetManagement cfg on 1 = 1
				left join SPSGlobalConfigurationClassServiceDesk cfg_sd on 1 = 1
			where assets.UsedInTypeSPSComputerType is not null 
			and	isnull(atype.AssetGroup,1) in (1,6)
			and	isnull(assets.ManagementType,0) = 10
			and not ( 
				stat.value is null or
				',' + [EligibleEndOfLifeStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForLicenseComplianceStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [RelevantForAutomaticAssignmentStatuses] + ',' like '%,' + cast(stat.Value as varchar(10)) + ',%' or
				',' + [ExcludeComputersWhereStatusIn] + ',' not like '%,' + cast(stat.Value as varchar(10)) + ',%' 				
				)
			group by isnull(stat.DisplayString + ' [' + cast(stat.value as nvarchar(10)) + ']','Not Set [null]')
		) as metering
			
	GROUP BY GROUPING SETS ( ROLLUP (Status), CUBE (Status) )
	) relevantdevices
order by [status]";

		/// <summary>
		/// Counts users per status and employment type. A user counts as a system account when the
		/// linked AD account has PwdDenyChange = 1, or when the first or last name is blank after
		/// trimming; otherwise the user is a person. The inner distinct keeps one row per user
		/// unless their accounts differ on that flag. The NT4Name test is on a left-joined column,
		/// so a user with no AD account in a joined domain has a null name and is excluded. This
		/// query keeps statuses outside the three listed values.
		/// </summary>
		private static readonly String _queryUsersRelevant =
@"select distinct
isnull('- ' + Status,'Grand Total') as [Status], [Type], sum(isHuman) as Person, sum(isSystem) as [System Account], sum(isHuman) + sum(isSystem) as [Total]
from
(
	select  [Status] + ' [' + cast([Value] as nvarchar(10)) + ']' as [Status], [ID], [Person], [Type], [isHuman], case when [isHuman] = 1 then 0 else 1 end as [isSystem]
	from (
		select	distinct stat.DisplayString as [Status], stat.[Value], users.ID, isnull(users.FirstName,'') + ' ' + isnull(users.LastName,'') as Person, typ.DisplayString as [Type],
				case when (isnull(AccountAD.PwdDenyChange,0) = 1) 
					 then 0		-- MACHINE
					 when isnull(rtrim(users.FirstName),'') = '' or isnull(rtrim(users.LastName),'') = ''
					 then 0		-- MACHINE
					 else 1		-- HUMAN
				end as isHuman
			
		from	SPSUserClassBase users
				inner join SPSCommonClassBase common on common.[Expression-ObjectID] = users.[Expression-ObjectID]
				inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSAccountClassBase AccountBase on AccountBase.owner = users.ID
				left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
				left join SPSUserPickupEmploymentType typ on typ.Value = users.EmploymentType
				left join SPSADDomainClassBase domain on AccountAD.Domain = domain.ID
		where	stat.Value not in ( 2024, 2025, 2026 ) and domain.NT4Name <> 'M42CLOUD' and users.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
		) UsersPreselect
	) as Users

GROUP BY Status, Type
WITH ROLLUP 
having isnull(type,'xxx') <> 'xxx' or isnull(Status,'Grand Total') = 'Grand Total'
order by Status, [Type]"
		;

		/// <summary>
		/// Same as the relevant user query, but the status filter is turned around to keep only the
		/// three listed values. ROLLUP adds per-status subtotals and a grand total. HAVING drops
		/// the subtotals and any detail row whose Type is null; such users still count in the grand
		/// total, which isnull labels 'Grand Total'.
		/// </summary>
		private static readonly String _queryUsersIrrelevant =
@"select distinct
isnull('- ' + Status,'Grand Total') as [Status], [Type], sum(isHuman) as Person, sum(isSystem) as [System Account], sum(isHuman) + sum(isSystem) as [Total]
from
(
	select  [Status] + ' [' + cast([Value] as nvarchar(10)) + ']' as [Status], [ID], [Person], [Type], [isHuman], case when [isHuman] = 1 then 0 else 1 end as [isSystem]
	from (
		select	distinct stat.DisplayString as [Status], stat.[Value], users.ID, isnull(users.FirstName,'') + ' ' + isnull(users.LastName,'') as Person, typ.DisplayString as [Type],
				case when (isnull(AccountAD.PwdDenyChange,0) = 1) 
					 then 0		-- MACHINE
					 when isnull(rtrim(users.FirstName),'') = '' or isnull(rtrim(users.LastName),'') = ''
					 then 0		-- MACHINE
					 else 1		-- HUMAN
				end as isHuman
			
		from	SPSUserClassBase users
				inner join SPSCommonClassBase common on common.[Expression-ObjectID] = users.[Expression-ObjectID]
				inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
				left join SPSAccountClassBase AccountBase on AccountBase.owner = users.ID
				left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
				left join SPSUserPickupEmploymentType typ on typ.Value = users.EmploymentType
				left join SPSADDomainClassBase domain on AccountAD.Domain = domain.ID
		where	stat.Value in ( 2024, 2025, 2026 ) and domain.NT4Name <> 'M42CLOUD' and users.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
		) UsersPreselect
	) as Users

GROUP BY Status, Type
WITH ROLLUP 
having isnull(type,'xxx') <> 'xxx' or isnull(Status,'Grand Total') = 'Grand Total'
order by Status, [Type]"
		;

		/// <summary>
		/// Lists status and permission combinations on the 'Incident' object type that users hold
		/// through role membership. The right join on displayname is not null pairs every role with
		/// every named type. Each subquery takes the first matching PLSCTypeRule flag, and create
		/// reads the rule's insert column. Rows with no flag equal to 1 are dropped. Users counts
		/// distinct composed names, not IDs. HAVING removes ROLLUP subtotals by treating a null
		/// flag as 9. The UNION appends a Grand Total row with '' flags.
		/// </summary>
		private static readonly String _queryAgentsRelevant =
@"select distinct
	'- ' + [Status] as [Status],
	case when [create] = 1 then 'Yes' else '-' end as [Create],
	case when [read] = 1 then 'Yes' else '-' end as [Read],
	case when [write] = 1 then 'Yes' else '-' end as [Write],
	case when [delete] = 1 then 'Yes' else '-' end as [Delete],		
	count(distinct [USER]) as Users
from (
	select	[role].Name as RoleName, [object].displayname as ObjectName, [object].[Description], [object].ID as [GUID],
		stat.DisplayString as [Status],
		[read] = ( select top 1 [read] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[write] = ( select top 1 [write] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[create] = ( select top 1 [insert] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[delete] = ( select top 1 [delete] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		isnull(Usr.FirstName + ' ','') + isnull(Upper(Usr.LastName),'') as [User]
	from	dbo.SPSSecurityClassRole [role]
		right join dbo.SchemaObjectType [object] on [object].displayname is not null 
		left join [dbo].[SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] Member on Member.Members = [role].id
		left join SPSUserClassBase Usr on Usr.Id = Member.MemberOf
		left join SPSAccountClassBase AccountBase on AccountBase.owner = Usr.ID
		left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
		left join SPSADDomainClassBase Domain on AccountAD.Domain = Domain.ID
		inner join SPSCommonClassBase common on common.[Expression-ObjectID] = usr.[Expression-ObjectID]
		inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
	where usr.id is not null 
	and stat.Value not in ( 2024, 2025, 2026 ) 
	and Domain.NT4Name <> 'M42CLOUD' 
	and Usr.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
	) as ObjectPermissions
where ObjectName = 'Incident'
and ( [create] = 1 or [read] = 1 or [write] = 1 or [delete] = 1 )
group by 
	[Status],
	[create],
	[read],
	[write],
	[delete]
with rollup
having	isnull([Create],9) <> 9 and
		isnull([Write],9) <> 9 and
		isnull([Read],9) <> 9 and
		isnull([Delete],9) <> 9 

UNION
	
select distinct
	'Grand Total' as [Status],
	'' as [Create],
	'' as [Read],
	'' as [Write],
	'' as [Delete],	
	sum(Users) as Users	
from (

	select 
		[Create],
		[Read],
		[Write],
		[Delete],		
		[Status],
		count(distinct Agent) as Users
	from (
		select --[role].Name as RoleName, [object].displayname as ObjectName, [object].[Description], [object].ID as [GUID],
			stat.DisplayString as [Status],
			[read] = ( select top 1 [read] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[write] = ( select top 1 [write] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[create] = ( select top 1 [insert] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[delete] = ( select top 1 [delete] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			isnull(Usr.FirstName + ' ','') + isnull(Upper(Usr.LastName),'') as [Agent]
		from	dbo.SPSSecurityClassRole [role]
			right join dbo.SchemaObjectType [object] on [object].displayname is not null 
			left join [dbo].[SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] Member on Member.Members = [role].id
			left join SPSUserClassBase Usr on Usr.Id = Member.MemberOf
			left join SPSAccountClassBase AccountBase on AccountBase.owner = Usr.ID
			left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
			left join SPSADDomainClassBase Domain on AccountAD.Domain = Domain.ID
			inner join SPSCommonClassBase common on common.[Expression-ObjectID] = usr.[Expression-ObjectID]
			inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
		where usr.id is not null 
		and [object].displayname = 'Incident'
		and stat.Value not in ( 2024, 2025, 2026 )
		and Domain.NT4Name <> 'M42CLOUD' 
		and Usr.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
		) as ObjectPermissions
	where ( [create] = 1 or [read] = 1 or [write] = 1 or [delete] = 1 )
	group by 
		[Status],
		[Create],
		[Read],
		[Write],
		[Delete]

	) GrandTotal"
		;

		/// <summary>
		/// Twin of the relevant agent query, limited to the three listed status values. Its Grand
		/// Total sums the per-combination counts, so an agent can count more than once. For
		/// example, an agent who is read-only through one role and read-write through another adds
		/// 1 to each of those two rows and 2 to the total.
		/// </summary>
		private static readonly String _queryAgentsIrrelevant =
@"select distinct
	'- ' + [Status] as [Status],
	case when [create] = 1 then 'Yes' else '-' end as [Create],
	case when [read] = 1 then 'Yes' else '-' end as [Read],
	case when [write] = 1 then 'Yes' else '-' end as [Write],
	case when [delete] = 1 then 'Yes' else '-' end as [Delete],		
	count(distinct [USER]) as Users
from (
	select	[role].Name as RoleName, [object].displayname as ObjectName, [object].[Description], [object].ID as [GUID],
		stat.DisplayString as [Status],
		[read] = ( select top 1 [read] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[write] = ( select top 1 [write] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[create] = ( select top 1 [insert] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		[delete] = ( select top 1 [delete] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
		isnull(Usr.FirstName + ' ','') + isnull(Upper(Usr.LastName),'') as [User]
	from	dbo.SPSSecurityClassRole [role]
		right join dbo.SchemaObjectType [object] on [object].displayname is not null 
		left join [dbo].[SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] Member on Member.Members = [role].id
		left join SPSUserClassBase Usr on Usr.Id = Member.MemberOf
		left join SPSAccountClassBase AccountBase on AccountBase.owner = Usr.ID
		left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
		left join SPSADDomainClassBase Domain on AccountAD.Domain = Domain.ID
		inner join SPSCommonClassBase common on common.[Expression-ObjectID] = usr.[Expression-ObjectID]
		inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
	where usr.id is not null 
	and stat.Value in ( 2024, 2025, 2026 )
	and Domain.NT4Name <> 'M42CLOUD' 
	and Usr.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
	) as ObjectPermissions
where ObjectName = 'Incident'
and ( [create] = 1 or [read] = 1 or [write] = 1 or [delete] = 1 )
group by 
	[Status],
	[create],
	[read],
	[write],
	[delete]
with rollup
having	isnull([Create],9) <> 9 and
		isnull([Write],9) <> 9 and
		isnull([Read],9) <> 9 and
		isnull([Delete],9) <> 9 

UNION
	
select distinct
	'Grand Total' as [Status],
	'' as [Create],
	'' as [Read],
	'' as [Write],
	'' as [Delete],	
	sum(Users) as Users	
from (

	select 
		[Create],
		[Read],
		[Write],
		[Delete],		
		[Status],
		count(distinct Agent) as Users
	from (
		select --[role].Name as RoleName, [object].displayname as ObjectName, [object].[Description], [object].ID as [GUID],
			stat.DisplayString as [Status],
			[read] = ( select top 1 [read] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[write] = ( select top 1 [write] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[create] = ( select top 1 [insert] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			[delete] = ( select top 1 [delete] from PLSCTypeRule [rule] where [rule].[Expression-ObjectID] = [role].[Expression-ObjectID] and [rule].type = [object].id ),
			isnull(Usr.FirstName + ' ','') + isnull(Upper(Usr.LastName),'') as [Agent]
		from	dbo.SPSSecurityClassRole [role]
			right join dbo.SchemaObjectType [object] on [object].displayname is not null 
			left join [dbo].[SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] Member on Member.Members = [role].id
			left join SPSUserClassBase Usr on Usr.Id = Member.MemberOf
			left join SPSAccountClassBase AccountBase on AccountBase.owner = Usr.ID
			left join SPSAccountClassAD AccountAD on AccountAD.[Expression-ObjectID] = AccountBase.[Expression-ObjectID]	
			left join SPSADDomainClassBase Domain on AccountAD.Domain = Domain.ID
			inner join SPSCommonClassBase common on common.[Expression-ObjectID] = usr.[Expression-ObjectID]
			inner join SPSCommonPickupObjectStatus stat on stat.Value = common.state
		where usr.id is not null 
		and [object].displayname = 'Incident'
		and stat.Value in ( 2024, 2025, 2026 )
		and Domain.NT4Name <> 'M42CLOUD' 
		and Usr.ID <> '331C52C5-A620-EA11-57A2-305A3A7F938C' --SYSTEM
		) as ObjectPermissions
	where ( [create] = 1 or [read] = 1 or [write] = 1 or [delete] = 1 )
	group by 
		[Status],
		[Create],
		[Read],
		[Write],
		[Delete]

	) GrandTotal"
		;

		/// <summary>
		/// Copies the certificate's fields into a CertificateInfo, turning a very distant expiry
		/// into null and adding Eval when the runtime type allows it.
		/// </summary>
		private static CertificateInfo GetCertificateInfo( ICertificate certificate )
		{
			// The cutoff comes from the local clock at each call. For example, a ValidUntil of
			// DateTime.MaxValue lies past now plus 100 years and becomes null, while one five
			// years ahead is kept as it is.
			var UnlimitedDate = DateTime.Now.AddYears( 100 );
			var info =  new CertificateInfo() {
					ID					= certificate.ID,						
					CreationDate		= certificate.CreationDate,
					ValidUntil			= ( certificate.ValidUntil > UnlimitedDate ) ? (DateTime?)null : certificate.ValidUntil,
					LicenseKey			= certificate.LicenseKey,
					UniqueInstallationID= certificate.UniqueInstallationID,
					Count				= certificate.Count,
					Option				= certificate.Option,
					Product				= certificate.Product,
					CustomerName		= certificate.CustomerName };
			// Eval is read only from a Certificate. Any other ICertificate leaves Eval at the
			// value CertificateInfo gives it.
			if ( certificate is Certificate realCertificate )
				info.Eval = realCertificate.Eval;
			return info;
		}

		/// <summary>
		/// Pairs one query's SQL text with its kind and relevant flag; GenerateReport reads Kind to
		/// choose the row mapping and Relevant to choose the target property.
		/// </summary>
		private class MeteringDescriptor
		{
			public MeteringKind Kind;
			public Boolean Relevant;
			public String Sql;

			/// <summary>
			/// Stores the three values as given, with no checks on them.
			/// </summary>
			public MeteringDescriptor( MeteringKind kind, Boolean relevant, String sql )
			{
				Kind = kind;
				Relevant = relevant;
				Sql = sql;
			}
		}

		/// <summary>
		/// List subclass whose three-argument Add wraps a descriptor, so the query table reads one
		/// line per query. List order is run order.
		/// </summary>
		private class MeteringDescriptorList : List<MeteringDescriptor>
		{
			public void Add( MeteringKind kind, Boolean relevant, String sql ) {
				Add( new MeteringDescriptor( kind, relevant, sql ) );
			}
		}

		/// <summary>
		/// Selects both the row mapping and the pair of result properties in GenerateReport's
		/// switch.
		/// </summary>
		private enum MeteringKind
		{
			Devices,
			Users,
			Agents
		}
	}
}
