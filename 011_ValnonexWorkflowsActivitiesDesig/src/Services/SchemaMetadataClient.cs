/*
 * Wraps the schema metadata REST service for the designer. Each method calls the service through
 * ServiceFactoryManager.Instance and wraps the reply in a ServiceResult. On an exception it logs
 * and publishes the error through ServiceClientHelper, then returns an invalid result with the
 * generic message. The two listing methods keep replies in the process-wide MemoryCache with a
 * ten-minute sliding expiry, and ValidateColumn runs a data-definition lookup before it validates.
 */
using System;
using System.Runtime.Caching;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Contracts.Platform.Schema.ServiceContracts;


namespace Valnonex.Workflows.Activities.Design.Services
{
    public static class SchemaMetadataClient
    {
        /// <summary>
        /// Goes into the user-facing failure text through ServiceClientHelper, so renaming it
        /// changes what users see.
        /// </summary>
        public const string ServiceName = "SchemaMetaDataService";

        /// <summary>
        /// Looks up a configuration item by name. The reply is wrapped without a null check, so
        /// IsValid alone does not show that Result is non-null.
        /// </summary>
        public static ServiceResult<SchemaConfigurationItem> GetConfigurationItemByName(string name)
        {
            try
            {
                var configurationItem = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData,SchemaConfigurationItem>(
                                                    serviceClient => serviceClient.GetConfigurationItemByName(name));

                return new ServiceResult<SchemaConfigurationItem>(configurationItem);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaConfigurationItem>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Same as the by-name lookup, except the service is asked for the item by its id string.
        /// </summary>
        public static ServiceResult<SchemaConfigurationItem> GetConfigurationItemById(string id)
        {
            try
            {
                var configurationItem = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaConfigurationItem>(
                                                    serviceClient => serviceClient.GetConfigurationItemById(id));

                return new ServiceResult<SchemaConfigurationItem>(configurationItem);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaConfigurationItem>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }


        /// <summary>
        /// Returns the full configuration item type rather than SchemaConfigurationItem. Errors are
        /// reported the same way as in the other lookups.
        /// </summary>
        public static ServiceResult<SchemaFullConfigurationItem> GetFullConfigurationItemByName(string name)
        {
            try
            {
                var configurationItem = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaFullConfigurationItem>(
                                                    serviceClient => serviceClient.GetFullConfigurationItemByName(name));

                return new ServiceResult<SchemaFullConfigurationItem>(configurationItem);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaFullConfigurationItem>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// ValidateColumn also uses this lookup, so its errors reach the user there as well.
        /// </summary>
        public static ServiceResult<SchemaDataDefinition> GetDataDefinitionByName(string name)
        {
            try
            {
                var dataDefinition = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaDataDefinition>(
                                                    serviceClient => serviceClient.GetDataDefinitionByName(name));

                return new ServiceResult<SchemaDataDefinition>(dataDefinition);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaDataDefinition>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Cached per options value.
        /// </summary>
        public static ServiceResult<SchemaEntryDescriptor[]> GetConfigurationItems(ConfigurationItemRequestOptions? options = null)
        {
            // A null options value gives the key "ConfigurationItems_", while the service receives
            // options.GetValueOrDefault(), the type's default value.
            var key = $"ConfigurationItems_{options}";
            var cachedResult = MemoryCache.Default.Get(key) as SchemaEntryDescriptor[];

            // Only a non-null array counts as a hit. A miss or an expired entry falls through to
            // the service.
            if (cachedResult != null)
            {
                return new ServiceResult<SchemaEntryDescriptor[]>(cachedResult);
            }

            try
            {
                var fragmentList = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaEntryDescriptor[]>(
                                                    serviceClient => serviceClient.GetConfigurationItems(null, options.GetValueOrDefault()));

                // The ten-minute sliding expiry restarts on every cache read, so a list read often
                // can stay cached for a long time. The cached array instance is handed to every
                // caller, so callers share it.
                MemoryCache.Default.Set(key, fragmentList, new CacheItemPolicy { SlidingExpiration = new TimeSpan(0, 10, 0) });

                return new ServiceResult<SchemaEntryDescriptor[]>(fragmentList);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaEntryDescriptor[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        public static ServiceResult<SchemaEntryDescriptor[]> GetDataDefinitions(string startsWith = null, DataDefinitionRequestOptions? options = null)
        {
            // The key combines startsWith and options. For example, startsWith "Inc" with null
            // options gives "DataDefinitions_Inc_".
            var key = $"DataDefinitions_{startsWith}_{options}";
            var cachedResult = MemoryCache.Default.Get(key) as SchemaEntryDescriptor[];

            if (cachedResult != null)
            {
                return new ServiceResult<SchemaEntryDescriptor[]>(cachedResult);
            }

            try
            {
                var fragmentList = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaEntryDescriptor[]>(
                                                    serviceClient => serviceClient.GetDataDefinitions(null, options.GetValueOrDefault()));

                // Same ten-minute sliding policy as the configuration item list, kept in the same
                // process-wide cache.
                MemoryCache.Default.Set(key, fragmentList, new CacheItemPolicy { SlidingExpiration = new TimeSpan(0, 10, 0) });

                return new ServiceResult<SchemaEntryDescriptor[]>(fragmentList);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaEntryDescriptor[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Id-based counterpart of GetDataDefinitionByName, without caching.
        /// </summary>
        public static ServiceResult<SchemaDataDefinition> GetDataDefinitionById(string id)
        {
            try
            {
                var dataDefinitionById = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaDataDefinition>(
                                                    serviceClient => serviceClient.GetDataDefinitionById(id));

                return new ServiceResult<SchemaDataDefinition>(dataDefinitionById);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaDataDefinition>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// First resolves the descriptor's SchemaObjectName to a data definition. If that lookup
        /// failed, it has already been logged and published, and its message is passed on without a
        /// second service call.
        /// </summary>
        public static ServiceResult<SchemaValidationResult> ValidateColumn(SchemaObjectDescriptor schemaObjectDescriptor, string asql)
        {
            var classRelation = GetDataDefinitionByName(schemaObjectDescriptor.SchemaObjectName);
            if (!classRelation.IsValid)
            {
                return new ServiceResult<SchemaValidationResult>(classRelation.ErrorMessage);
            }

            try
            {
                var schemaValidationResult = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaValidationResult>(
                                                    serviceClient => serviceClient.ValidateColumn(((SchemaEntry)classRelation.Result).Id.ToString(), asql));

                return new ServiceResult<SchemaValidationResult>(schemaValidationResult);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaValidationResult>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Unlike ValidateColumn, the caller supplies the id directly, so no lookup comes first.
        /// </summary>
        public static ServiceResult<SchemaValidationResult> ValidateCondition(string id,  string asql)
        {
            try
            {
                var schemaValidationResult = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, SchemaValidationResult>(
                                                    serviceClient => serviceClient.ValidateCondition(id, asql));

                return new ServiceResult<SchemaValidationResult>(schemaValidationResult);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<SchemaValidationResult>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Asks the service for the names of the mandatory data definitions. A null reply is still
        /// wrapped as valid.
        /// </summary>
        public static ServiceResult<String[]> GetCIMandatoryDataDefinitions()
        {
            try
            {
                String[] definitions = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, String[]>(
                                                    serviceClient => serviceClient.GetCIMandatoryDataDefinitions());
                
                return new ServiceResult<String[]>(definitions);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<String[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }

        /// <summary>
        /// Returns the Guid ids the service lists for the named data definition, with the same
        /// error handling as the other calls.
        /// </summary>
        public static ServiceResult<Guid[]> GetCIsOfDataDefinition(string dataDefinition)
        {
            try
            {
                Guid[] definitions = ServiceFactoryManager.Instance
                                              .ExecuteRest<ISchemaMetaData, Guid[]>(
                                                    serviceClient => serviceClient.GetCIsOfDataDefinition(dataDefinition));

                return new ServiceResult<Guid[]>(definitions);

            }
            catch (Exception e)
            {
                ServiceClientHelper.HandleServiceException(ServiceName, e);
                return new ServiceResult<Guid[]>(ServiceClientHelper.GetErrorMessage(ServiceName));
            }
        }
    }
}
