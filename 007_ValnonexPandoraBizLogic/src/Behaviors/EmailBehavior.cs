/*
 * Before an email record is saved, checks its email configuration condition against the linked
 * document template. Every @placeholder in the condition must name a property of that template
 * that is not deleted. Each distinct placeholder becomes one query parameter, holding a default
 * value of the property's CLR type. The condition is then test-run as a count query on
 * SVMEmailConfigurationClassBase. A missing property or a failing query throws PandoraException
 * with code InvalidEmailConfigurationCondition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class EmailBehavior : GenericEntityBehavior<EmailRecord>
    {
        private readonly IDbProvider _dbProvider;

        private const string EmailConfigurationEntity = "SVMEmailConfigurationClassBase";
        private const string DocumentTemplateEntity = "PDRContentWidgetClassDocumentTemplate";

        private IDependencyResolver DependencyResolver { get; set; }

        public EmailBehavior(IDependencyResolver resolver)
        {
            DependencyResolver = resolver;
            _dbProvider = DependencyResolver.Get<IDbProvider>();
        }

        public override void OnSaving(EmailRecord dbRecord, BehaviorActionContext context)
        {
            var condition = dbRecord.Email.ExpressionEmailConfiguration;

            if (!string.IsNullOrEmpty(condition))
            { 
                // Properties are loaded only when a condition exists. With no DocumentTemplate the
                // list is empty, so any placeholder fails.
                var emailProperties = GetDocumentTemplateProperties(dbRecord);

                var emailConfigurationParameters = new Queue<(string, object)>();
                // Group 1 is the text after '@': any single character, then word characters. For
                // example, "Status = @state AND Id = @id" yields state and id.
                var regex = new Regex(@"@(.[^\W]*)");
                var matches = regex.Matches(condition);

				foreach (Match match in matches)
                {
                    var placeholder = match?.Groups[1].Value;
                    

                    if (string.IsNullOrEmpty(placeholder)) continue;
                    // Each placeholder is queued once, so a second @id in the condition adds no
                    // second parameter.
                    if (emailConfigurationParameters.All(emailConfigParam => emailConfigParam.Item1 != $"@{placeholder}"))
                    {
                      // Names are matched case-sensitively, and deleted properties are skipped.
                      var emailPropertyFragment = emailProperties.FirstOrDefault(s => s.IsDeleted == false && s.Name.Equals(placeholder));

                      if (emailPropertyFragment == null)
                      {
                       
                      var message = $"Referenced parameter '@{placeholder}' does not exist";
                            throw new PandoraException(true, "InvalidEmailConfigurationCondition", "The provided Email Configuration Condition is invalid. {0}", message);

                      }

                       var propertyType = GetPropertyType((ContentWidgetEmailPropertyType) emailPropertyFragment.Type);

                       // Value types get their default: Guid.Empty, false, 0, 0m or
                       // DateTime.MinValue. A string property gets null. For example, an Integer
                       // property adds ("@count", 0).
                       var param = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;

                       emailConfigurationParameters.Enqueue(("@" + placeholder, param));
                      }
                }

                // The count result is discarded. The query only shows whether the condition runs
                // with these parameters, and any exception becomes a PandoraException carrying its
                // message.
                try
                {
                    _dbProvider.GetData(EmailConfigurationEntity, "count(1) as cnt", condition,
                        emailConfigurationParameters.ToArray());
                }
                catch (Exception e)
                {
                    throw new PandoraException(true, "InvalidEmailConfigurationCondition",
                        "The provided Email Configuration Condition is invalid. {0}", e.Message);
                }
            }

            base.OnSaving(dbRecord, context);
        }

        /// <summary>
        /// Resolves the DocumentTemplate id to the owning widget's Expression-ObjectID, then loads
        /// that widget's properties through the repository. If no row matches, Guid.Empty is passed
        /// to GetById.
        /// </summary>
        private EmailPropertyFragment[] GetDocumentTemplateProperties(EmailRecord dbRecord)
        {
            var expressionDocumentTemplate = dbRecord.Email.DocumentTemplate;

            if (expressionDocumentTemplate == Guid.Empty)
            {
                return Array.Empty<EmailPropertyFragment>();
            }

            var templateWidgetIdTable = _dbProvider.GetUnsecureData(DocumentTemplateEntity,
                "[Expression-ObjectID] AS DocumentWidgetID",
                $"ID = '{expressionDocumentTemplate}'");

            var documentWidgetId = templateWidgetIdTable.Rows.Count == 0
                ? Guid.Empty
                : (Guid)templateWidgetIdTable.Rows[0]["DocumentWidgetID"];

            var documentTemplateRepository =
                DependencyResolver.Get<IContentWidgetDocumentTemplateRepository>();

            var documentTemplateRecord =
                documentTemplateRepository.GetById(documentWidgetId);

            return documentTemplateRecord.Properties.ToArray();
        }

        /// <summary>
        /// Decimal and ExtendedDecimal both map to decimal, and ScriptItem and Resource map to
        /// Guid. An unmapped type throws a plain Exception, raised outside the try in OnSaving, so
        /// it is not turned into a PandoraException.
        /// </summary>
        private static Type GetPropertyType(ContentWidgetEmailPropertyType propertyType)
        {
            switch (propertyType)
            {
                case ContentWidgetEmailPropertyType.Guid:
                    return typeof(Guid);
                case ContentWidgetEmailPropertyType.String:
                    return typeof(string);
                case ContentWidgetEmailPropertyType.Boolean:
                    return typeof(bool);
                case ContentWidgetEmailPropertyType.Integer:
                    return typeof(int);
                case ContentWidgetEmailPropertyType.Float:
                    return typeof(float);
                case ContentWidgetEmailPropertyType.Decimal:
                    return typeof(decimal);
                case ContentWidgetEmailPropertyType.ExtendedDecimal:
                    return typeof(decimal);
                case ContentWidgetEmailPropertyType.ScriptItem:
                    return typeof(Guid);
                case ContentWidgetEmailPropertyType.Resource:
                    return typeof(Guid);
                case ContentWidgetEmailPropertyType.DateTime:
                    return typeof(DateTime);

                default:
                    throw new Exception("incorrect Type");
            }
        }
    }
}
