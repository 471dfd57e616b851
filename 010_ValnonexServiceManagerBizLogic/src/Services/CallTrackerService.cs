using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Persistence.Contracts;
using talnerex.ServiceManager.BizLogic.Utility;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    ///     Service handling CallTracker operations in ServiceDesk.
    /// </summary>
    public class CallTrackerService : ICallTrackerService
    {
        private const string _userTableName = "SPSUserClassBase";

        private static readonly IReadOnlyList<string> _userPhoneNumberAttributes = new string[]
        {
            "BusinessPhone",
            "Fax",
            "IPPhone",
            "MobilePhone",
            "Pager",
            "PrivatePhone"
        };

        /// <summary>
        /// Characters removed from stored phone fields before comparing. The count sets how many
        /// REPLACE calls get nested, so adding a character here extends the SQL expression by
        /// itself.
        /// </summary>
        private static readonly HashSet<char> _ignoreCharacters = new HashSet<char>
        {
            ' ', '-', '(', ')', '+', '.', ',', '/'
        };

        private readonly IDbProvider _dbProvider;
        private readonly IJournalService _journalService;

        private readonly ISchemaService _schemaService;

        /// <summary>
        ///     Initializes CallTrackerService
        /// </summary>
        /// <param name="dbProvider">Interface for accessing data sources</param>
        /// <param name="schemaService">Interface for schema</param>
        /// <param name="journalService">Interface for journal entries</param>
        public CallTrackerService(IDbProvider dbProvider, ISchemaService schemaService,
            IJournalService journalService)
        {
            _dbProvider = dbProvider;
            _schemaService = schemaService;
            _journalService = journalService;
        }

        /// <summary>
        /// Gets user info by phone number.
        /// </summary>
        /// <param name="phone">The phone number that defines the user.</param>
        /// <returns>User info for a user with phone number equal to passed phone number; null if no such user available.</returns>
        public UserInfo GetUserInfo(string phone)
        {
            // Null or empty input and input with no digits both yield null rather than a query
            // that would match every user.
            if (string.IsNullOrEmpty(phone))
            {
                return null;
            }

            // Keeps only digits, so formatting in the incoming number never takes part in the
            // match. Only digits from here are placed into the SQL text below, which keeps quotes
            // and other symbols out of the predicate.
            var digits = new string(phone.Where(char.IsDigit).ToArray());
            if (string.IsNullOrEmpty(digits))
            {
                return null;
            }

            // Create column list for user phone number attributes.
            string additionalAttributes = GlobalConfigurationProvider.Instance
                .ServiceDeskConfiguration.CallTrackerAdditionalPhoneNumberAttributes;
            // Without configured extras, the shared static list is used directly and is never
            // modified.
            IReadOnlyList<string> columnList = _userPhoneNumberAttributes;
            if (!string.IsNullOrEmpty(additionalAttributes))
            {
                var columnListPlus = new List<string>(_userPhoneNumberAttributes);
                // Additional attributes come from configuration and are spliced into SQL. Only
                // names that the schema service validates as columns of the user table are kept,
                // and invalid entries are dropped without notice.
                columnListPlus.AddRange(additionalAttributes.Split(',').Where(
                    attribute => _schemaService.ValidateColumns(_userTableName, attribute).IsValid));
                columnList = columnListPlus.AsReadOnly();
            }

            // Concatenate the user phone number attributes, each enclosed by '~'.
            string concatAttributes =
                "'~' + " + string.Join(
                    " + '~' + ",
                    columnList.Select(attr => "ISNULL(" + attr + ", '')")) +
                " + '~'";

            // Remove every ignore character to normalize phone numbers.
            string transform = string.Concat(Enumerable.Repeat("REPLACE(", _ignoreCharacters.Count));
            // Each ignore character closes one REPLACE opened by the prefix above, so prefix and
            // suffix always come out with the same count.
            string replace = string.Concat(_ignoreCharacters
                .Select(ch => string.Format(", '{0}', '')", ch)));


            // Example: stored "+49 (30) 123-45" and caller "0049 30 12345" do not match. The
            // column strips to "~493012345~", but the call has digits "00493012345". Matching is
            // exact between the '~' delimiters, so a number that is only a part of a stored number
            // never matches.
            string predicate = transform + concatAttributes + replace +
                               " LIKE '%~" + digits + "~%' AND T(SPSCommonClassBase).State <> 2024";

            // When several users share a number, only one is returned. The descending DisplayName
            // order makes the choice repeatable.
            var options = new QueryOptions
            {
                Top = 1,
                WhereExpression = predicate,
                OrderBy = new Order[]
                {
                    new Order
                    {
                        Column = "DisplayName",
                        Type = OrderType.Descending
                    }
                }
            };

            // DisplayName falls back to "LastName, FirstName", or LastName alone when FirstName is
            // null.
            IEnumerable<UserInfo> userInfoList = _dbProvider.GetData(
                tableName: _userTableName,
                columnList: "ISNULL(DisplayName, LastName + ISNULL(', ' + FirstName, '')) AS DisplayName" +
                            ", ID as ID, [Expression-ObjectID] AS ObjID",
                options: options,
                factory: row => new UserInfo
                {
                    FragmentID = row.Field<Guid>("ID"),
                    ObjectID = row.Field<Guid>("ObjID"),
                    DisplayName = row.Field<string>("DisplayName")
                });

            return userInfoList.FirstOrDefault();
        }

        /// <summary>
        /// Gets URL to create new incident in ServiceDesk
        /// </summary>
        /// <param name="userID">The ID of user requesting the incident.</param>
        /// <param name="phone">The phone number used to identify the user. It is used to find the user ID if it was not passed.</param>
        /// <returns>URL to create new incident (or ticket).</returns>
        public string GetNewIncidentUrl(Guid? userID, string phone)
        {
            // A userID passed in takes precedence over the phone. The lookup runs only when no ID
            // is given, and an unmatched phone leaves userID null.
            if (!userID.HasValue && !string.IsNullOrEmpty(phone))
            {
                var userInfo = GetUserInfo(phone);
                userID = userInfo?.FragmentID;
            }

            bool isTicketActivated = GlobalConfigurationProvider.Instance
                .ServiceDeskConfiguration.TicketAndServiceRequestEnabled;

            // With userID null, the interpolation yields an empty Initiator string. The phone is
            // always passed as Callback, and the whole JSON is URL-encoded below.
            string param = $"{{\"SPSActivityClassBase\": {{\"Initiator\": \"{userID}\"}}" +
                           $", \"SPSActivityClassIncident\": {{\"Callback\": \"{phone}\"}}" +
                           (isTicketActivated
                               ? $",\"InitialData\":{{\"Configuration\": {{\"TicketType\":{0}}}}}"
                               : "") +
                           "}";

            // The ticket setting selects both the target type and whether the TicketType preset is
            // included.
            string urlName = isTicketActivated ? "SPSActivityTypeTicket" : "SPSActivityTypeIncident";

            string uuxUrl = URLHelper.GetUuxUrl();
            return uuxUrl +
                   $"app-ServiceDesk/notset/create-object/{urlName}?presetParams=" +
                   WebUtility.UrlEncode(param);
        }

        /// <summary>
        /// Gets URL of specific user's incidents 
        /// </summary>
        /// <param name="userID">The ID of user whose incidents are requested to display.</param>
        /// <param name="phone">The phone number used to identify the user. It is used to find the user ID if it was not passed.</param>
        /// <returns>URL to an incidents' list that shows incidents of the specified user.</returns>
        /// <remarks>User id or a phone (Callback) parameter must be specified.</remarks>
        public string GetIncidentListUrl(Guid? userID, string phone)
        {
            Guid? userObjectID = null;
            // The phone lookup also supplies the object ID, which avoids the second query below.
            if (!userID.HasValue && !string.IsNullOrEmpty(phone))
            {
                var userInfo = GetUserInfo(phone);
                userID = userInfo?.FragmentID;
                userObjectID = userInfo?.ObjectID;
            }

            // The object ID is queried separately only when the caller passed a user ID.
            if (!userObjectID.HasValue && userID.HasValue)
            {
                var objectIdOptions = new QueryOptions
                {
                    Top = 1,
                    WhereExpression = $"ID = '{userID:D}'",
                    OrderBy = new Order[]
                    {
                        new Order
                        {
                            Column = "ObjID",
                            Type = OrderType.Descending
                        }
                    }
                };
                IEnumerable<Guid> objects = _dbProvider.GetData(
                    tableName: _userTableName,
                    columnList: "[Expression-ObjectID] AS ObjID",
                    options: objectIdOptions,
                    factory: row => row.Field<Guid>("ObjID"));

                // If no row matches, FirstOrDefault yields Guid.Empty rather than null.
                userObjectID = objects.FirstOrDefault();
            }

            var listId = new Guid("8dd3c430-0af6-c7d0-5960-08d37eeb9be6");
            return $@"{URLHelper.GetUuxUrl()}object-details/SPSUserType/{userObjectID}/{listId}";
        }

        /// <summary>
        /// Adds incident related journal entry which creator is the caller.
        /// </summary>
        /// <param name="addEntryInfo">The journal info about the action.</param>
        public void AddJournalEntry(JournalInfo addEntryInfo)
        {
            // Nothing is logged without both a caller ID and an incident; the call returns
            // silently.
            if (addEntryInfo != null && addEntryInfo.UserID.HasValue && addEntryInfo.IncidentObjectID.HasValue)
            {
                ActivityAction activityActionType = addEntryInfo.IsCallAnswered
                    ? ActivityAction.CallTrackerCallAnswered
                    : ActivityAction.CallTrackerCallNotAnswered;

                var addJournalEntryInfo = new AddJournalEntryInfo
                {
                    ObjectId = addEntryInfo.IncidentObjectID.Value,
                    TypeId = SVMConst.IncidentTypeId,
                    Creator = addEntryInfo.UserID.Value,
                    EntryType = (int)activityActionType,
                    Publish = true,
                    Parameters = new JournalEntryParameterBase[]
                    {
                        new JournalEntryDataObjectParameter(
                            name: "caller",
                            classId: SVMConst.UserClassId,
                            fragmentId: addEntryInfo.UserID.Value),
                        new JournalEntryParameter( name: "user", value: addEntryInfo.UserName ?? string.Empty),
                        new JournalEntryParameter( name: "phoneNumber", value: addEntryInfo.Phone ?? string.Empty)
                    }
                };

                _journalService.AddJournalEntry(addJournalEntryInfo);
            }
        }
    }
}
