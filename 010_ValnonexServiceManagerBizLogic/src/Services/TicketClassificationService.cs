/*
 * Classifies a ticket as Ticket, Incident or Service Request by posting its subject and
 * description to a remote classification endpoint, and writes impact, urgency and category changes
 * back to a stored ticket record. Classification can start from a request object or from a ticket
 * id. For an id, the subject and description are read from the database, converted from HTML to
 * plain text, and passed to the request-based overload. The remote reply is deserialized into
 * nested private classes, and the highest-scoring category is mapped to an activity type name.
 * Updates run inside a security context, pick a repository by the type id derived from the object
 * id, and save only when at least one field carries a non-zero, non-empty value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Valnonex.Common;
using Valnonex.Common.Html;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Integration.Aurora.General;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using Valnonex.ServiceManager.BizLogic.Entities;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Newtonsoft.Json;
using talnerex.ServiceManager.BizLogic.Utility;
using talnerex.SPS.Security;
using talnerex.ServiceManager.Common.DataContracts;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class TicketClassificationService : ITicketClassificationService
    {
        /// <summary>
        /// Maps category labels returned by the classifier to activity type names. The keys match
        /// the domain list sent in each request, and the values match the repository names used in
        /// UpdateRecord.
        /// </summary>
        private static readonly Dictionary<string, string> _categoryMap = new Dictionary<string, string>
        {
            { "Ticket", "SPSActivityTypeTicket" },
            { "Incident", "SPSActivityTypeIncident" },
            { "Service Request", "SPSActivityTypeServiceRequest" }
        };
        /// <summary>
        /// Read from configuration once, in the constructor, and used to build ApiUrl.
        /// </summary>
        private readonly string _apiHost;

        public TicketClassificationService(IAuroraConfigService auroraConfigService, IConfigurationProvider configurationProvider, IGenericRecordRepositoryProvider repositoryProvider, IDbProvider dbProvider)
        {
            _auroraConfigService = auroraConfigService;
            _repositoryProvider = repositoryProvider;
            _dbProvider = dbProvider;
            _apiHost = configurationProvider["Valnonex.Aurora.Api.Host"];
        }

        /// <summary>
        /// Evaluated on every access, so the feature check reflects the current configuration at
        /// each call.
        /// </summary>
        private bool IsAvailable => _auroraConfigService.IsFeatureEnabled(Guid.Parse("e902b525-7c02-44db-88dc-285aa7114130"));
        public string ApiUrl => $"https://{_apiHost}/ai/classification";

        public async Task<TicketClassificationResponse> ClassifyTicket(TicketClassificationRequest classificationRequest)
        {
            // Fails before any HTTP call is made when the feature is disabled.
            if (!IsAvailable)
            {
                throw new PandoraException(@"FeatureNotAvailable", "TorreBex classify feature is unavailable. Please contact your administrator");
            }

            HttpClient auroraClient = _auroraConfigService.GetAuroraHttpClient();

            // Line breaks are removed from subject and description before both are combined into
            // one text field; for example a subject "Printer\nbroken" is sent as "Printerbroken".
            var request = JsonConvert.SerializeObject(
                new
                {
                    domain = new[] { "Ticket", "Incident", "Service Request" },
                    schema = new
                    {
                        text = $"Subject(Title): {classificationRequest.TicketSubject.Replace("\n", string.Empty)}.\t Description: {classificationRequest.TicketDescription.Replace("\n", string.Empty)}",
                        labels = "Please classify the type of this issue."
                    }
                },
                Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }
            );

            HttpResponseMessage response = await auroraClient.PostAsync(ApiUrl, new StringContent(request, Encoding.UTF8, "application/json"));

            // The body is read before the status check so that a failure message can include the
            // server's reply text.
            string responseBody = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Classification request failed with status {(int)response.StatusCode} {response.ReasonPhrase}: {responseBody}");
            }

            ClassificationResponse classificationResponse = JsonConvert.DeserializeObject<ClassificationResponse>(responseBody);
            // Picks the highest-scoring category. With scores Incident 0.7 and Ticket 0.2,
            // Incident wins and maps to SPSActivityTypeIncident. An empty list yields null, so
            // ComputedType is null and Score falls back to 0.
            CategoryScore mostProbableType = classificationResponse.Categorisation.Type
                .OrderByDescending(s => s.Score)
                .FirstOrDefault();
            
            return new TicketClassificationResponse
            {
                ComputedType = string.IsNullOrEmpty(mostProbableType?.Category)
                    ? null
                    : _categoryMap[mostProbableType?.Category],
                Score = mostProbableType?.Score ?? 0
            };
        }

        public async Task<TicketClassificationResponse> ClassifyTicket(Guid ticketId)
        {
            // Reads Subject and DescriptionHTML for the matching object inside a UI transaction
            // and converts both from HTML to plain text; only the first returned row is used.
            var (title, description) = _dbProvider.RunInUiTransaction(() =>
                _dbProvider.GetData("SPSActivityClassBase", "Subject, DescriptionHTML", $"[Expression-ObjectID] = '{ticketId}'", r =>
                    (HtmlConverter.ConvertHtmlToPlainText(r["Subject"] as string),
                        HtmlConverter.ConvertHtmlToPlainText(r["DescriptionHTML"] as string))
                ).FirstOrDefault());

            // A missing row gives a default tuple with both parts null, which is reported as not
            // found. A row where only one of the two fields is null passes this check.
            if (title == null && description == null)
            {
                throw new ArgumentException($"Ticket {ticketId} not found");
            }

            TicketClassificationResponse classificationResponse = await ClassifyTicket(new TicketClassificationRequest
            {
                TicketSubject = title,
                TicketDescription = description
            });
            
            return classificationResponse;
        }

        public void UpdateClassifications(Guid ticketId, TicketClassificationsUpdateRequest updateRequest)
        {
            // The update runs inside this security context, which is disposed when the using block
            // ends.
            using (new SpsBizLogicSecurityContext())
            {
                UpdateRecord(ticketId, updateRequest);
            }
        }
        
        private void UpdateRecord(Guid objectId, TicketClassificationsUpdateRequest updateRequest)
        {
            // The type id is derived from the object id itself, so choosing the repository needs
            // no database read.
            Guid typeId = objectId.GetTypeId();
            switch (typeId)
            {
                case var _ when typeId == SVMConst.TicketTypeId:
                    UpdateRecord(_repositoryProvider.GetRepository<TicketRecord>("SPSActivityTypeTicket"), objectId, updateRequest);
                    break;

                case var _ when typeId == SVMConst.IncidentTypeId:
                    UpdateRecord(_repositoryProvider.GetRepository<IncidentRecord>("SPSActivityTypeIncident"), objectId, updateRequest);
                    break;

                case var _ when typeId == SVMConst.ServiceRequestTypeId:
                    UpdateRecord(_repositoryProvider.GetRepository<ServiceRequestRecord>("SPSActivityTypeServiceRequest"), objectId, updateRequest);
                    break;

                default:
                    // Any other type id is rejected with a localized message formatted with that
                    // id.
                    throw new InvalidOperationException(string.Format(GetString("NotAllowedTicketType"), typeId));
            }
        }

        private static void UpdateRecord<T>(IRepository<T> repository, Guid objectId, TicketClassificationsUpdateRequest updateRequest)
            where T : TicketRecord
        {
            // The record is loaded twice. One copy is kept unchanged as the old value for the
            // action context, and the other is edited and saved. Lazy defers both loads, so
            // nothing is read from the repository when the request has no usable field.
            var existingRecord = new Lazy<T>(() => repository.Get(objectId));
            var newRecord = new Lazy<T>(() => repository.Get(objectId));
            var newActivityBase = new Lazy<ActivityBaseFragment>(() => newRecord.Value.ActivityBase);

            // Zero for impact or urgency and Guid.Empty for category count as no change, so those
            // values can never be written through this method.
            bool shouldUpdate = false;
            if (updateRequest.Impact.HasValue && updateRequest.Impact.Value != 0)
            {
                newActivityBase.Value.Impact = updateRequest.Impact.Value;
                shouldUpdate = true;
            }

            if (updateRequest.Urgency.HasValue && updateRequest.Urgency.Value != 0)
            {
                newActivityBase.Value.Urgency = updateRequest.Urgency.Value;
                shouldUpdate = true;
            }

            if (updateRequest.Category.HasValue && updateRequest.Category.Value != Guid.Empty)
            {
                newActivityBase.Value.Category = updateRequest.Category.Value;
                shouldUpdate = true;
            }

            // Modify receives the edited copy by ref together with the untouched original as
            // OldValue; the creation type marks this as a direct database update.
            if (shouldUpdate)
            {
                T target = newRecord.Value;
                repository.Modify(ref target, new ActivityActionContext()
                {
                    Action = BehaviorAction.Save,
                    OldValue = existingRecord.Value,
                    CreationType = JournalEntryCreationType.DirectDatabaseUpdateIgnoreChanges
                });
            }
        }

        /// <summary>
        /// Looks up localized strings keyed by this class's type.
        /// </summary>
        private static string GetString(string key) => GRM.GetString(typeof(TicketClassificationService), key);

        private IGenericRecordRepositoryProvider _repositoryProvider { get; }
        private IDbProvider _dbProvider { get; }
        private IAuroraConfigService _auroraConfigService { get; }

        /// <summary>
        /// Shape of the classifier's JSON reply: Categorisation holds a Type list of category and
        /// score pairs, which ClassifyTicket sorts by score.
        /// </summary>
        private class ClassificationResponse
        {
            public Categorization Categorisation { get; set; }
        }
        
        private sealed class Categorization
        {
            public List<CategoryScore> Type { get; set; }
        }
        private sealed class CategoryScore
        {
            public string Category { get; set; }
            public double Score { get; set; }
        }
    }
}
