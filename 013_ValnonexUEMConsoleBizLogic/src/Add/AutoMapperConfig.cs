/*
 * Holds one process-wide AutoMapper setup for three type pairs: assignment records to assignment
 * group domain objects, and distribution option domain objects to two outward shapes. Each
 * registering method adds its map to one shared static expression and then rebuilds the
 * configuration and mapper from every map registered so far. Init registers all three once, while
 * Map registers a missing map on demand for these same pairs before mapping. Two helpers convert
 * distribution commands between a combined flag integer and a command set.
 */
using System.Collections.Generic;
using System.Data.Common;
using AutoMapper;
using AutoMapper.Configuration;
using Valnonex.UEMConsole.BizLogic.Factories.Empirum;
using Valnonex.UEMConsole.Common;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Contracts.Entities;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups;
using Valnonex.UEMConsole.Domain.Models.Empirum.AssignmentGroups.Enums;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Valnonex.SDK.Contracts.Models;

namespace Valnonex.UEMConsole.BizLogic.Add
{
	public class AutoMapperConfig
	{
		/// <summary>
		/// Only Init reads or sets this flag, so maps registered on demand by Map do not mark the
		/// class as initialised.
		/// </summary>
		private static bool isInit = false;

		// The maps built so far and the mapper over them (rebuilt when a map is added).
		private static readonly MapperConfigurationExpression Maps = new MapperConfigurationExpression();
		private static MapperConfiguration configuration;
		private static IMapper mapper;

		public static void Init()
		{
			if (isInit == false)
			{
				MapFromAssignmentRecordToEmpirumAssignmentGroupDomain();
				MapFromDistributionOptionsDomainToAPIDistributionOptions();
				MapFromDistributionOptionsDomainToSDKDistributionOptions();
				isInit = true;
			}
		}

		/// <summary>
		/// When a destination is given, values are copied into that existing object; otherwise the
		/// mapper creates a new U from the source.
		/// </summary>
		public static U Map<T, U>(T source, U destination = default(U))
		{
			// Ensure, that custom mapping definitions are set before try to map objects
			var typeMap = configuration?.FindTypeMapFor<T, U>();

			// The lookup yields null both when the pair has no map and when nothing has been built
			// yet, because configuration starts as null. Only the three known pairs are registered
			// here; any other pair goes straight to the mapper.
			if (typeMap == null)
			{
				if (typeof(T) == typeof(UEMGroupAssignmentType) && typeof(U) == typeof(UEMAssignmentGroupDomain))
				{
					MapFromAssignmentRecordToEmpirumAssignmentGroupDomain();
				}
				if (typeof(T) == typeof(DistributionOptionsDomain) && typeof(U) == typeof(DistributionOption))
				{
					MapFromDistributionOptionsDomainToAPIDistributionOptions();
				}
				if (typeof(T) == typeof(DistributionOptionsDomain) && typeof(U) == typeof(DistributionOptions))
				{
					MapFromDistributionOptionsDomainToSDKDistributionOptions();
				}
			}

			if (destination != null)
				return mapper.Map(source, destination);

			return mapper.Map<U>(source);
		}

		/// <summary>
		/// Each command's numeric value is ORed into one integer, so an empty set gives 0.
		/// </summary>
		public static int MapDistributionCommandsToOptions(HashSet<DistributionCommandDomain> distributionCommandDomain)
		{
			int options = 0;
			foreach (var cmd in distributionCommandDomain)
			{
				options |= (int)cmd;
			}
			return options;
		}
		/// <summary>
		/// Each of Collect, LocalInstall and Uninstall that is set in the flags adds the matching
		/// API command. Postponement is carried as a fourth command when UserCanPostpone is
		/// Enabled. Other flag bits are not carried over.
		/// </summary>
		public static HashSet<DistributionCommand> MapOptionsToDistributionCommands(DistributionOptionsDomain optionsDomain)
		{
			var set = new HashSet<DistributionCommand>();

			var commands = optionsDomain.Commands;
			if (commands.HasFlag(DistributionCommandDomain.Collect))
				set.Add(DistributionCommand.Collect);
			if(commands.HasFlag(DistributionCommandDomain.LocalInstall))
				set.Add(DistributionCommand.LocalInstall);
			if(commands.HasFlag(DistributionCommandDomain.Uninstall))
				set.Add(DistributionCommand.Uninstall);
			if (optionsDomain.UserCanPostpone == UEMAssignmentGroupPostponeOptionDomain.Enabled)
				set.Add(DistributionCommand.UserCanPostpone);

			return set;
		}

		private static void MapFromAssignmentRecordToEmpirumAssignmentGroupDomain()
		{
			// The nested option objects are built inline for each source. Commands and
			// UserCanPostpone are plain casts of the source numbers, so their numeric values must
			// line up with the domain enums. ApplyToChildElements is set to true whatever the
			// source holds.
			Maps.CreateMap<UEMGroupAssignmentType, UEMAssignmentGroupDomain>()
				.ForMember(destination => destination.EmpirumId, opt => opt.MapFrom(src => src.UEMGroupAssignmentClass.EmpirumId))
				.ForMember(destination => destination.ObjectID, opt => opt.MapFrom(src => src.Id))
				.ForMember(destination => destination.ID, opt => opt.MapFrom(src => src.UEMGroupAssignmentClass.Id))
				.ForMember(destination => destination.Name, opt => opt.MapFrom(src => src.UEMGroupAssignmentClass.Name))
				.ForMember(destination => destination.DistributionOptions, opt => opt.MapFrom(src => new DistributionOptionsDomain()
				{
					ServiceStoreDistributionOptionsId = src.UEMGroupDistributionOptions.Id,
					Scheduler = EmpirumSchedulerFactory.Create(src.UEMGroupDistributionOptions.RolloutStart, src.UEMGroupDistributionOptions.RolloutEnd),
					Commands = (DistributionCommandDomain)src.UEMGroupDistributionOptions.Commands,
					ApplyToChildElements = true,
					RevokeCount = src.UEMGroupDistributionOptions.RevokeCount,
					RevokeDate = src.UEMGroupDistributionOptions.RevokeDate,
					UserCanPostpone = (UEMAssignmentGroupPostponeOptionDomain)src.UEMGroupDistributionOptions.UserCanPostpone,
				}))
				.ForMember(destination => destination.Description, opt => opt.MapFrom(src => src.UEMGroupAssignmentClass.Description))
				.ForMember(destination => destination.Status, opt => opt.MapFrom(src => (UEMAssignmentGroupStatusDomain)src.UEMGroupAssignmentClass.Status))
				.ForMember(destination => destination.UEMAssignmentGroupOptions, opt => opt.MapFrom(src => new UEMAssignmentGroupActionOptionsDomain()
				{
					ServiceStoreEmpirumOptionsId = src.UEMGroupEmpirumActionOptions.Id,
					OS = src.UEMGroupEmpirumActionOptions.OS,
					Software = src.UEMGroupEmpirumActionOptions.Software,
					PXE = src.UEMGroupEmpirumActionOptions.PXE
				}))
			;
			// Rebuilding right after registration makes the new map usable by the very next Map
			// call.
			Build();
		}

		private static void MapFromDistributionOptionsDomainToAPIDistributionOptions()
		{
			// Commands are turned into a command set by MapOptionsToDistributionCommands, which
			// also folds the postpone setting into that set.
			Maps.CreateMap<DistributionOptionsDomain, DistributionOption>()
				.ForMember(destination => destination.ScheduleString, opt => opt.MapFrom(src => src.Scheduler.GetScheduleString()))
				.ForMember(destination => destination.Wol, opt => opt.MapFrom(src => src.Wol))
				.ForMember(destination => destination.RevokeCount, opt => opt.MapFrom(src => src.RevokeCount))
				.ForMember(destination => destination.Commands, opt => opt.MapFrom(src => MapOptionsToDistributionCommands(src)))
				.ForMember(destination => destination.ApplyToChildElements, opt => opt.MapFrom(src => src.ApplyToChildElements))
				.ForMember(destination => destination.RevokeDate, opt => opt.MapFrom(src => src.RevokeDate))
				.AfterMap((src,destination) =>
				{
					// AfterMap runs after the member mappings above, so it overrides the copied
					// revoke values. When postponing is Disabled, both values are cleared to null.
					if (src.UserCanPostpone == UEMAssignmentGroupPostponeOptionDomain.Disabled)
					{
						destination.RevokeCount = null;
						destination.RevokeDate = null;
					}
				});
			Build();
		}

		private static void MapFromDistributionOptionsDomainToSDKDistributionOptions()
		{
			// Commands pass through as their raw integer value. UserCanPostpone becomes a bool
			// that is true only for Enabled.
			Maps.CreateMap<DistributionOptionsDomain, DistributionOptions>()
				.ForMember(destination => destination.Schedule, opt => opt.MapFrom(src => src.Scheduler.GetScheduleString()))
				.ForMember(destination => destination.Commands, opt => opt.MapFrom(src => (int)src.Commands))
				.ForMember(destination => destination.UserCanPostpone, opt => opt.MapFrom(src => src.UserCanPostpone == UEMAssignmentGroupPostponeOptionDomain.Enabled));
			Build();
		}

		private static void Build()
		{
			// The configuration is rebuilt from the whole shared expression, and the fresh mapper
			// replaces the previous one.
			configuration = new MapperConfiguration(Maps);
			mapper = configuration.CreateMapper();
		}

	}
}
