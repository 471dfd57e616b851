/*
 * Wraps the object service's fragment-list REST call, which goes through ServiceFactoryManager, in
 * a ServiceResult so callers check IsValid instead of catching exceptions.
 */
using System;
using talnerex.SPS.Instrumentation;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Contracts.Platform.Data;


namespace Valnonex.Workflows.Activities.Design.Services
{
    public static class DataServiceClient
    {
       
        private const string ServiceName = "ObjectService";

        /// <summary>
        /// Paging and ordering arguments go to the service unchanged, including the defaults start
        /// 0, count -1 and a null orderBy.
        /// </summary>
        public static ServiceResult<JsonDataRow[]> GetFragmentList(String dataDefinition, String where, String columns, int start = 0, int count = -1, String orderBy = null)
        {
            try
            {
                var fragmentList = ServiceFactoryManager.Instance
                                              .ExecuteRest<IObjectService, JsonDataRow[]>(
                                                    serviceClient => serviceClient.GetFragmentList(dataDefinition, @where, columns, start, count,orderBy));

                return new ServiceResult<JsonDataRow[]>(fragmentList);

            }
            catch (Exception e)
            {
                // The helper logs the failure and shows it to the user. The caller gets an invalid
                // result holding the generic per-service message, not the exception text.
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<JsonDataRow[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }
    }
}
