/*
 * Builds and sends outgoing email for incidents and knowledge-base articles. SendEmail and
 * SendKbArticle each create an email contract and fill it through FillBaseEmailInfo. That method
 * resolves To, CC and BCC ids for users, contacts, suppliers and roles to expression object ids
 * with database lookups, splits free-text addresses, and merges everything into one recipient list
 * along with the subject, body and attachments. The filled contract then goes to a sender inside a
 * security context, and send failures are rewrapped as ServiceManagerException. GetEmailTemplate
 * reads one template row, and Resend forwards ids to the injected email service.
 */
using Valnonex.Common;
using Valnonex.Common.Html.Helpers;
using Valnonex.Contracts.ServiceManagement;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.Email.Contracts.ServiceContracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelriDorBiz = talnerex.ServiceManager.BizLogic.Components;
using pelriDorContract = talnerex.SPS.Contracts;
using pelriDorDataContract = talnerex.SPS.Contracts.ServiceManager.DataContracts;
using pelriDorService = talnerex.ServiceManager.BizLogic.Services;
using pelriDorSecurity = talnerex.SPS.Security;
using pelriDorUtility = talnerex.ServiceManager.BizLogic.Utility;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    /// <summary>
    ///     Service for sending emails
    /// </summary>
    public class SendEmailService : ISendEmailService
    {
        private readonly IDbProvider _dbProvider;
        private readonly IEmailService _emailService;
        private readonly pelriDorContract.ServiceManager.ServiceContracts.ICommonActivityService _commonActivityService;

        #region Fields
        /// <summary>
        /// These type ids are stamped as TypeId on each resolved recipient of the matching class;
        /// _roleTypeID serves both role classes.
        /// </summary>
        private static readonly Guid _userTypeID = new Guid("46C86C68-42AE-4089-8398-6E4140FE8658");
        private static readonly Guid _supplierTypeID = new Guid("cfafe6a3-2bc9-471a-9553-adc84982e611");
        private static readonly Guid _contactsTypeID = new Guid("2c495a80-592b-432d-9941-fdd13b478de4");
        private static readonly Guid _roleTypeID = new Guid("F64D3D1D-E2AB-4A43-A453-52CAFF9B0CCD");
        #endregion

        /// <summary >
        ///    Constructor for producting
        /// </summary>
        public SendEmailService(IDbProvider dbProvider, IEmailService emailService, pelriDorContract.ServiceManager.ServiceContracts.ICommonActivityService commonActivityService)
        {
            // Only the database provider is null-checked; the email and activity services are
            // stored as given and fail only when used.
            _dbProvider = Guard.NullArgument(dbProvider, nameof(dbProvider));
            _emailService = emailService;
            _commonActivityService = commonActivityService;
        }

        /// <summary>
        ///    Sends an email message with/without binary attachments.
        /// </summary>
        /// <param name="data">Information for sending email.</param>
        public void SendEmail(SendEmailInfo data)
        {
            // The security context lasts until the using block ends, so it covers both filling the
            // contract and sending it.
            using (new pelriDorSecurity.SpsBizLogicSecurityContext())
            {
                var emailInfo = new pelriDorDataContract.EmailInfo
                {
                    SkipSplitting = false,
                    AddRecipientsToAttachedUsers = data.AddRecipientsToAttachedUsers,
                };

                // FillBaseEmailInfo sits outside the try, so its exceptions, including the
                // empty-recipient one, reach the caller without the outer "Unable to send email."
                // wrapper.
                FillBaseEmailInfo(data, emailInfo);

                try
                {
                    SendEmailInternal(data, emailInfo);
                }
                catch (Exception ex)
                {
                    throw new ServiceManagerException("Unable to send email.", ex);
                }
            }
        }

        /// <summary>
        /// Just send email - mockable function on all tests
        /// </summary>
        /// <param name="data"> email data </param>
        /// <param name="email"> Additional email data</param>
        protected virtual void SendEmailInternal(SendEmailInfo data, pelriDorDataContract.EmailInfo email)
        {
            // The value from DataHelper.GetTypeId and the original incident id are passed together
            // to the activity service's SendEmail.
            var incidentId = DataHelper.GetTypeId(data.IncidentId);
            _commonActivityService.SendEmail(incidentId, data.IncidentId, email);
        }

        /// <summary>
        /// Callers must supply non-null To lists. CC and BCC are read only when IsActiveCC or
        /// IsActiveBCC is set, so they may be null otherwise.
        /// </summary>
        private void FillBaseEmailInfo(SendBaseEmailInfo data, pelriDorDataContract.EmailInfo email)
        {
            Guard.NullArgument(data, nameof(data));
            Guard.NullArgument(email, nameof(email));

            // This shared empty array stands in for every CC or BCC group whose flag is off, so
            // that group contributes nothing to the union.
            var recipientInfos = Array.Empty<pelriDorDataContract.EmailRecipientInfo>();

            // Each id-based call runs one database query when its id list is non-empty, so one
            // email can trigger up to fifteen lookups.
            var usersToInfo = GetRecipientsInfo(data.To.Users, "SPSUserClassBase", _userTypeID, pelriDorContract.Alerting.ReceptionKind.To);

            var usersCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.Users, "SPSUserClassBase", _userTypeID, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var usersBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.Users, "SPSUserClassBase", _userTypeID, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;

            var contactsToInfo = GetRecipientsInfo(data.To.BusinessContacts, "SPSContactClassBase", _contactsTypeID, pelriDorContract.Alerting.ReceptionKind.To);

            var contactsCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.BusinessContacts, "SPSContactClassBase", _contactsTypeID, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var contactsBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.BusinessContacts, "SPSContactClassBase", _contactsTypeID, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;

            var suppliersToInfo = GetRecipientsInfo(data.To.BusinessPartners, "SPSSupplierClassBase", _supplierTypeID, pelriDorContract.Alerting.ReceptionKind.To);

            var suppliersCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.BusinessPartners, "SPSSupplierClassBase", _supplierTypeID, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var suppliersBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.BusinessPartners, "SPSSupplierClassBase", _supplierTypeID, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;

            var rolesToInfo = GetRecipientsInfo(data.To.Roles, "SPSScRoleClassBase", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.To);

            var rolesCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.Roles, "SPSScRoleClassBase", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var rolesBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.Roles, "SPSScRoleClassBase", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;

            // The same role ids are looked up a second time against another class with the same
            // type id; an id found in both classes yields two recipient entries.
            var secRolesToInfo = GetRecipientsInfo(data.To.Roles, "SPSSecurityClassRole", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.To);

            var secRolesCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.Roles, "SPSSecurityClassRole", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var secRolesBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.Roles, "SPSSecurityClassRole", _roleTypeID, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;

            // Free-text addresses need no database lookup and carry no ObjectId or TypeId.
            var singleEmailToInfo = GetRecipientsInfo(data.To.Emails, pelriDorContract.Alerting.ReceptionKind.To);
            var singleEmailCCInfo = data.IsActiveCC ? GetRecipientsInfo(data.CC.Emails, pelriDorContract.Alerting.ReceptionKind.CC) : recipientInfos;
            var singleEmailBCCInfo = data.IsActiveBCC ? GetRecipientsInfo(data.BCC.Emails, pelriDorContract.Alerting.ReceptionKind.BCC) : recipientInfos;


            // Union drops duplicates by EmailRecipientInfo's own equality. ToList forces the lazy
            // Select projections so the count check below sees real entries.
            var emailRecipients = usersToInfo
                .Union(usersCCInfo)
                .Union(usersBCCInfo)
                .Union(contactsToInfo)
                .Union(contactsCCInfo)
                .Union(contactsBCCInfo)
                .Union(suppliersToInfo)
                .Union(suppliersCCInfo)
                .Union(suppliersBCCInfo)
                .Union(rolesToInfo)
                .Union(rolesCCInfo)
                .Union(rolesBCCInfo)
                .Union(secRolesToInfo)
                .Union(secRolesCCInfo)
                .Union(secRolesBCCInfo)
                .Union(singleEmailToInfo)
                .Union(singleEmailCCInfo)
                .Union(singleEmailBCCInfo)
                .ToList();

            // Example: To holds no ids and a blank address string while CC and BCC are inactive;
            // every group is empty, so the count is 0 and this throws.
            if (emailRecipients.Count == 0)
            {
                throw new ServiceManagerException("Unable to send email. Empty recipients list.", null);
            }

            // Only the subject passes through HtmlSanitizer. The message, reply text and
            // attachments are copied as given.
            email.Subject = HtmlSanitizer.SanitizeHtml(data.Subject);
            email.MessageHTML = data.Text;
            email.ReplyMessage = data.ReplyText;
            email.ReplyToJournal = data.ReplyToJournal;
            email.SignatureId = data.Signature;
            email.Attachments = data.Attachments;
            email.EmailRecipients = emailRecipients;
            // A blank sender address leaves whatever the contract already holds instead of
            // overwriting it with empty text.
            if (!string.IsNullOrWhiteSpace(data.SendersEmailAddress))
            {
                email.SendersEmailAddress = data.SendersEmailAddress;
            }
        }

        /// <summary>
        /// Returns email template by identifier
        /// </summary>
        public EmailTemplateInfo GetEmailTemplate(Guid id)
        {
            // The Guid is formatted into the condition string. FirstOrDefault yields null when no
            // row matches, and the whole read runs in a UI transaction.
            var templateRow =
                _dbProvider.RunInUiTransaction(
                    () =>
                        _dbProvider
                            .GetData(
                                "SVMEmailTemplateClassBase",
                                "MessageHTML, Subject, SendersMailAddress",
                                $"ID = '{id}'").Rows.Cast<DataRow>().FirstOrDefault());
            // This stays null when the template id has no row, so callers must handle a null
            // result.
            EmailTemplateInfo db = null;
            if (templateRow != null)
            {
                db = new EmailTemplateInfo
                {
                    Subject = templateRow.Field<string>("Subject"),
                    Message = templateRow.Field<string>("MessageHTML"),
                    SendersEmailAddress = templateRow.Field<string>("SendersMailAddress")
                };
            }
            return db;
        }

        /// <summary>
        /// Send email about link to KB article.
        /// </summary>
        /// <param name="emailMessageInfo">Email info</param>
        public void SendKbArticle(KBArticleSendEmailInfo emailMessageInfo)
        {
            using (new pelriDorSecurity.SpsBizLogicSecurityContext())
            {
                var emailInfo = new pelriDorDataContract.KbEmailInfo();
                // KbEmailInfo goes through the same recipient and body filling as SendEmail before
                // the article-specific fields are set.
                FillBaseEmailInfo(emailMessageInfo, emailInfo);
                emailInfo.AddLinkToPortal = emailMessageInfo.AddLinkToPortal;
                emailInfo.KbObjId = emailMessageInfo.KbArticleObjectId;
                // The preview URL is built only when a portal link is requested; otherwise KbUrl
                // is an empty string.
                emailInfo.KbUrl = emailMessageInfo.AddLinkToPortal ? pelriDorUtility.URLHelper.GetKbaPreviewUrl(emailMessageInfo.KbArticleObjectId) : string.Empty;

                try
                {
                    // Article emails go through the notification singleton rather than the
                    // injected activity service.
                    pelriDorBiz.Notifications.KbEmailNotification.Instance.SendEmail(emailInfo);
                }
                catch (Exception ex)
                {
                    throw new ServiceManagerException("Unable to send email.", ex);
                }
            }
        }

        /// <summary>
        /// A null array does nothing. Ids are resent in order, and an exception stops the loop with
        /// earlier resends already done and the error not wrapped.
        /// </summary>
        public void Resend(Guid[] objectIds)
        {
            using (new pelriDorSecurity.SpsBizLogicSecurityContext())
            {
                if (objectIds != null)
                {
                    foreach (var objectId in objectIds)
                    {
                        this._emailService.Resend(objectId);
                    }
                }
            }
        }

        /// <summary>
        /// Ids with no matching row are dropped silently, so the result can be shorter than the
        /// input; order follows the dictionary's enumeration.
        /// </summary>
        private IEnumerable<pelriDorDataContract.EmailRecipientInfo> GetRecipientsInfo(IReadOnlyCollection<Guid> ids, string className, Guid typeId, pelriDorContract.Alerting.ReceptionKind receptionKind)
        {
            var objectIds = GetExpressionObjectIds(ids, className);
            return objectIds.Values.Select(id => new pelriDorDataContract.EmailRecipientInfo
            {
                ObjectId = id,
                TypeId = typeId,
                ReceptionKind = receptionKind
            });
        }

        private static IEnumerable<pelriDorDataContract.EmailRecipientInfo> GetRecipientsInfo(string emailAddresses, pelriDorContract.Alerting.ReceptionKind receptionKind)
        {
            return string.IsNullOrWhiteSpace(emailAddresses)
                ? new List<pelriDorDataContract.EmailRecipientInfo>()
                : emailAddresses
                    .Split(new[] { ',', ';' })
                    .Select(e => e.Trim())
                    .Where(e => !string.IsNullOrEmpty(e))
                    .Select(e => new pelriDorDataContract.EmailRecipientInfo
                    {
                        EmailAddress = e,
                        ReceptionKind = receptionKind
                    });
        }

        /// <summary>
        /// A null or empty input returns an empty map without querying. ToDictionary throws if two
        /// rows share an ID, and Field&lt;Guid&gt; throws on a null Expression-ObjectID.
        /// </summary>
        private IDictionary<Guid, Guid> GetExpressionObjectIds(IReadOnlyCollection<Guid> fragmentIds, string className)
        {
            if (fragmentIds != null && fragmentIds.Count > 0)
            {
                // This query runs directly through GetData, not through RunInUiTransaction as the
                // template read does.
                var dataTable = _dbProvider.GetData(className, "ID, [Expression-ObjectID]",
                    AsqlHelper.BuildInCondition("ID", fragmentIds));
                return dataTable.Rows
                    .Cast<DataRow>()
                    .ToDictionary(x => x.Field<Guid>("ID"),
                        x => x.Field<Guid>("Expression-ObjectID"));
            }
            else
            {
                return new Dictionary<Guid, Guid>();
            }
        }
    }
}
