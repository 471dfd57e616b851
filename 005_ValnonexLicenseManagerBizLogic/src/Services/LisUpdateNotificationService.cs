/*
 * Reflects LIS update progress in a background-process operation. StartOperation replaces the
 * operation linked to a connector configuration with a new one and stores its ID on that
 * configuration. ReportProgress reads the stored ID back and maps the reported stage and its
 * percentage onto one overall percentage. The OperationId column is the only link between the two
 * calls.
 */
using System;
using System.Data;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.DataProcessing.Contracts;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Resources;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.DataReader;
using talnerex.SPS.Security;


namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class LisUpdateNotificationService : ILisUpdateNotificationService
    {
        public LisUpdateNotificationService(IBackgroundProcessManager processManager)
        {
            _processManager = processManager;
        }

        public Guid StartOperation(Guid configObjId)
        {
            Guid operationId = Guid.Empty;

            using (new SpsBizLogicSecurityContext())
            {
                // The previously stored operation ID is read under the business-logic security
                // context; a missing value parses to Guid.Empty.
                operationId = ConvertHelper.ParseGuid(ObjectReader.GetValue("SPSGenericConnectorConfigurationTypeLisUpdate", configObjId, "RelatedSPSLisUpdateConnectorConfigurationClassBase.OperationId"), Guid.Empty);
            }

            // Deleting the old operation first keeps at most one operation per configuration.
            if (operationId != Guid.Empty)
                _processManager.DeleteOperation(operationId);

            operationId = _processManager.StartOperation(GetLocalizationString("OperationName"), GetLocalizationString("WaitForDataProvider"), string.Empty);

            // Writes the new operation ID onto the configuration so ReportProgress can find it.
            var command = new UpdateQueryCommand(
                SPSDataEngineSchemaReader.ClassGetIDFromName("SPSLisUpdateConnectorConfigurationClassBase"),
                "OperationId",
                string.Format("'{0}' as OperationId", operationId),
                string.Format("[Expression-ObjectID] = '{0}'", configObjId));

            DataLayerHelper.ExecuteCommand(command);

            return operationId;
        }

        public void ReportProgress(LisUpdateProgressChangedInfo progressInfo)
        {
            var operationId = Guid.Empty;
            // Without a configuration ID, the lookup falls back to enabled connector
            // configurations whose connector state is 10; only the first matching row is used.
            var where = progressInfo.ConfigurationId != Guid.Empty ?
                             string.Format("[Expression-ObjectId] = '{0}'", progressInfo.ConfigurationId) :
                             string.Format("T(SPSGenericConnectorConfigurationClassBase)[Connector.T(SPSCommonClassBase).State = {0} AND Enabled = 1]", 10);

            using (new SpsBizLogicSecurityContext())
            {
                var req = new FragmentRequestBase("SPSLisUpdateConnectorConfigurationClassBase", ColumnSelectOption.SelectColumnNames, "OperationId as OperationId");
                req.Where = where;
                req.Load();

                DataRowCollection dr = req.DataSet.Tables[0].Rows;
                if (dr.Count > 0)
                {
                    operationId = ConvertHelper.ParseGuid(dr[0]["OperationId"], Guid.Empty);
                }
            }
            if (operationId != Guid.Empty)
            {
                // Each stage fills a band of the overall bar: download 5, upload 5 to 10, upload
                // result 10 to 30, processing 30 to 50, export 50 to 100, finished 100. Integer
                // division applies, e.g. processing at 60 gives 60/5+30 = 42. States not listed
                // report 0.
                var percentage = 0;
                switch(progressInfo.State)
                {
                    case LisUpdateProgressState.OnDownload:
                        percentage = 5;
                        break;
                    case LisUpdateProgressState.OnUpload:
                        percentage = progressInfo.ProgressPercentage / 20 + 5;
                        break;
                    case LisUpdateProgressState.OnUploadResult:
                        percentage = progressInfo.ProgressPercentage / 5 + 10;
                        break;
                    case LisUpdateProgressState.OnProcess:
                        percentage = progressInfo.ProgressPercentage / 5 + 30;
                        break;
                    case LisUpdateProgressState.OnExportResult:
                        percentage = progressInfo.ProgressPercentage / 2 + 50;
                        break;
                    case LisUpdateProgressState.Finished_Warning:
                        // For Finished_Warning, non-empty details are wrapped in parentheses
                        // before being formatted into the message.
                        progressInfo.Details = string.IsNullOrEmpty(progressInfo.Details) ? string.Empty : " (" + progressInfo.Details + ")";
                        percentage = 100;
                        break;
                    case LisUpdateProgressState.Finished:
                        percentage = 100;
                        break;
                }

                // The message is the localized text for "State." plus the state name, with the
                // lower-cased details as its argument.
                _processManager.UpdateOperation(
                    operationId, 
                    string.Format(GetLocalizationString("State." + progressInfo.State.ToString()), progressInfo.Details?.ToLower()),
                    percentage);
            }
        }

        private string GetLocalizationString(string id)
        {
            // Strings are looked up in resources keyed by this type.
            return GRM.GetString(typeof(LisUpdateNotificationService), id);
        }

        private IBackgroundProcessManager _processManager;
    }
}
