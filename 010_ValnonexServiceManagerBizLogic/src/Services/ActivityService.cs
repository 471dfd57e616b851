/*
 * Each table lookup sends one query through the injected IDbProvider, maps every returned row with
 * a lambda, and keeps FirstOrDefault, so no match gives the default value. Ids are written into
 * the filter text as quoted GUID strings. Moving activities between queues instead builds and runs
 * one parameterized update command per object id. The default change template takes its id from
 * the global service desk configuration, and the SLA proposal is delegated to
 * ServiceLevelAgreement, whose result is copied into an SlaInfo.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using talnerex.ServiceManager.BizLogic.Components;
using talnerex.ServiceManager.Common;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Reads the common data of activities, their templates and categories, proposes service level agreements and
    /// moves activities between queues.
    /// </summary>
    public class ActivityService : IActivityService
    {
        /// <summary>
        /// Set by the constructor and never replaced; used by the four lookups that query a table
        /// directly.
        /// </summary>
        private readonly IDbProvider _dbProvider;

        public ActivityService(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Shorthand for GetActivityInfo with loadDetails set to false.
        /// </summary>
        public ActivityTicketInfo GetTicketInfo(Guid ticketId) => GetActivityInfo(ticketId, false);

        public ActivityTicketInfo GetActivityInfo(Guid objectId, bool loadDetails)
        {
            // Takes type id and state from the SPSCommonClassBase part. A null State reads as 0,
            // and a Recipient that is not a Guid, such as DBNull, reads as Guid.Empty. A null
            // TicketNumber becomes an empty string through Convert.ToString.
            return _dbProvider.GetData("SPSActivityClassBase",
                    "[Expression-ObjectID] AS Id, T(SPSCommonClassBase).TypeID AS TypeId, TicketNumber, Recipient, T(SPSCommonClassBase).State AS State",
                    $"[Expression-ObjectID] = '{objectId}'",
                    row => new ActivityTicketInfo
                    {
                        Id = row.Field<Guid>("Id"),
                        TypeId = row.Field<Guid>("TypeId"),
                        TicketNumber = Convert.ToString(row["TicketNumber"]),
                        State = row.IsNull("State") ? 0 : Convert.ToInt32(row["State"]),
                        Recipient = row["Recipient"] is Guid recipient ? recipient : Guid.Empty
                    })
                .FirstOrDefault();
        }

        public void UpdateQueueProfile(ActivityQueueInfo info)
        {
            // A null request throws, but a null ObjectIds list counts as empty, so nothing is
            // updated.
            if (info == null) throw new ArgumentNullException(nameof(info));
            foreach (var id in info.ObjectIds ?? new Guid[0])
            {
                // Each id gets its own command, run before the next id is handled.
                var command = new talnerex.SPS.DataLayer.Command.UpdateQueryCommand("SPSActivityClassBase", "Queue", "@Queue AS Queue", "[Expression-ObjectID] = @Id");
                command.AsqlParameters.Add("@Queue", info.QueueProfile);
                command.AsqlParameters.Add("@Id", id);
                command.Execute();
            }
        }
    

        public UserDetailsInfo GetUserDetails(Guid userId) => ActivityHelper.GetUserDetails(userId);

        /// <summary>The change template the service desk settings name as default, or null.</summary>
        public ChangeTemplateInfo GetDefaultChangeTemplate()
        {
            // An empty configured id means there is no default template, so null comes back
            // without a query.
            var templateId = GlobalConfigurationProvider.Instance.ServiceDeskConfiguration.DefaultChangeTemplate;
            if (templateId == Guid.Empty)
            {
                return null;
            }
            // The id may match either the object id or the ID column, and the first row wins.
            // Numeric columns go through ToInt, so null reads as 0; text that is not a string
            // reads as null.
            return _dbProvider.GetData("SVMChangeTemplateClassBase",
                    "Impact, Urgency, Summary, Description, ChangeClassification, TypeOfChange",
                    $"[Expression-ObjectID] = '{templateId}' OR ID = '{templateId}'",
                    row => new ChangeTemplateInfo
                    {
                        Impact = ToInt(row["Impact"]),
                        Urgency = ToInt(row["Urgency"]),
                        Summary = row["Summary"] as string,
                        Description = row["Description"] as string,
                        ChangeClassification = ToInt(row["ChangeClassification"]),
                        TypeOfChange = ToInt(row["TypeOfChange"])
                    })
                .FirstOrDefault();
        }

        public QuickCallTemplateInfo GetQuickCallTemplateInfo(Guid quickCallId)
        {
            return _dbProvider.GetData("SPSQuickCallClassBase", "[Expression-ObjectID] AS Id, Classification", $"[Expression-ObjectID] = '{quickCallId}'",
                    row => new QuickCallTemplateInfo { Id = row.Field<Guid>("Id"), Classification = ToInt(row["Classification"]) })
                .FirstOrDefault();
        }

        public CategoryInfo GetCategoryInfo(Guid categoryId)
        {
            // Categories match on the ID column only, unlike the change template lookup.
            return _dbProvider.GetData("SPSScCategoryClassBase", "Impact, Urgency, Summary, Description", $"ID = '{categoryId}'",
                    row => new CategoryInfo
                    {
                        Impact = ToInt(row["Impact"]),
                        Urgency = ToInt(row["Urgency"]),
                        Summary = row["Summary"] as string,
                        Description = row["Description"] as string
                    })
                .FirstOrDefault();
        }

        /// <summary>
        /// Copies the six fields the SLA lookup uses into the SPS TicketInfo contract; a null
        /// ticket throws here. Items is then turned into an array, while TightestItem passes
        /// through unchanged.
        /// </summary>
        public SlaInfo GetSuitableSLAsForTicket(TicketInfoForSla ticket)
        {
            var slas = ServiceLevelAgreement.GetSuitableSLAsForTicket(new talnerex.SPS.Contracts.ServiceManager.DataContracts.TicketInfo
            {
                TicketType = ticket.TicketType,
                Priority = ticket.Priority,
                Category = ticket.Category,
                Service = ticket.Service,
                Asset = ticket.Asset,
                CreatedDate = ticket.CreatedDate
            });
            return new SlaInfo { TightestItem = slas.TightestItem, Items = slas.Items.ToArray() };
        }

        /// <summary>
        /// Maps null and DBNull to 0 and sends anything else to Convert.ToInt32, which throws on a
        /// value it cannot convert. Example: DBNull.Value gives 0, a boxed short 3 gives 3.
        /// </summary>
        private static int ToInt(object value) => value == null || value is DBNull ? 0 : Convert.ToInt32(value);
    }
}
