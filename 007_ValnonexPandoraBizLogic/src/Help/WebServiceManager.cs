/*
 * Implements IWebServiceManager by turning schema entities, data definitions, data queries and
 * registered services into contract descriptions. The constructor hooks a callback into the web
 * API explorer that copies schema metadata from custom attributes onto described properties.
 * Entity and data-definition structures are built from a fresh DescribeOptions whose ContractInfo
 * receives the described type. Names prefixed "service_" are instead resolved to a registered
 * service's list operation.
 */
using Valnonex.Contracts.Common;
using Valnonex.Pandora.BizLogic.Help.Descriptors;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Help;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.Services.Description.Explorers;
using System;
using System.Linq;

using Valnonex.Pandora.Contracts.EntityService;
namespace Valnonex.Pandora.BizLogic.Help
{
    public class WebServiceManager : IWebServiceManager
    {
        private readonly ISchemaService _schemaService;
        private readonly IWebApiExplorer _webApiExplorer;
        private readonly IDataQueryRepository _dataQueryRepository;
        private readonly IServiceManager _serviceManager;
        private readonly IDataQueryService _dataQueryService;

        public WebServiceManager(
            ISchemaService schemaService,
            IDataQueryService dataQueryService,
            IDataQueryRepository dataQueryRepository,
            IServiceManager serviceManager,
            IWebApiExplorer webApiExplorer)
        {
            _schemaService = schemaService;
            _dataQueryService = dataQueryService;
            _dataQueryRepository = dataQueryRepository;
            _serviceManager = serviceManager;
            _webApiExplorer = webApiExplorer;

            // The explorer is optional; without it only GetServiceOperation depends on it.
            if (_webApiExplorer != null)
            {
                // Called per attribute on each described member. Only property descriptors are
                // changed, and each call handles one attribute kind before returning.
                _webApiExplorer.ProcessExternalAttributes = (attribute, memberDescriptor) => {
                    if (!(memberDescriptor is PropertyInfoDescriptor propertyDescriptor))
                    {
                        return;
                    }

                    if (attribute is SchemaRelationAttribute relationAttribute)
                    {
                        propertyDescriptor.ReferenceTo = relationAttribute.Name;
                        return;
                    }

                    if (attribute is TargetAttributePathAttribute targetAttribute)
                    {
                        propertyDescriptor.Paths = targetAttribute.Paths;
                        return;
                    }

                    if (attribute is AssociatedSchemaAttributeAttribute attributeAttribute)
                    {
                        // The schema column's MaxLength, ReferenceTo and ResourceKey replace the
                        // property's values. Documentation is copied only when the property has
                        // none, so text already on the property is kept.
                        var columnInfo = _schemaService.GetEntityAttribute(attributeAttribute.EntityClassName, attributeAttribute.AttributeName);
                        if (columnInfo != null)
                        {
                            var sourceDescriptor = TableTypeDescriptor.GetPropertyMemberDescriptor(columnInfo);
                            propertyDescriptor.MaxLength = sourceDescriptor.MaxLength;
                            propertyDescriptor.ReferenceTo = sourceDescriptor.ReferenceTo;
                            propertyDescriptor.ResourceKey = sourceDescriptor.ResourceKey;
                            if (string.IsNullOrEmpty(propertyDescriptor.Documentation) && !string.IsNullOrEmpty(sourceDescriptor.Documentation))
                            {
                                propertyDescriptor.Documentation = sourceDescriptor.Documentation;
                            }
                        }
                    }
                };
            }
        }

        public OperationDescriptor GetServiceOperation(ApiDescriptionWrapper apiDescription)
        {
            return _webApiExplorer.GetServiceOperation(apiDescription);
        }

        /// <summary>
        /// Maps each operation of the service to a WebApiOperation carrying the service's id and
        /// name. A service without an operations list yields null rather than an empty array.
        /// </summary>
        public WebApiOperation[] GetServiceOperations(Guid serviceId)
        {
            var serviceInfo = _serviceManager.GetService(serviceId);
            return serviceInfo.Operations?.Select(s => new WebApiOperation()
            {
                Name = s.ActionName,
                RouteTemplate = s.RouteTemplate,
                Id = s.Id,
                ServiceId = serviceId,
                ServiceName = serviceInfo.Name,
                HttpMethod = (HttpMethod)s.GetHttpMethodCode()
            }).ToArray();
        }

        public ContractInfo GetEntityStructure(string entityName)
        {
            // Example: "service_<guid>" takes the text between the first and second underscore as
            // the id. If it parses, the response contract of the List-capable operation with the
            // lowest SupportedOperation value is returned; otherwise null.
            if (entityName.StartsWith("service_"))
            {
                if (Guid.TryParse(entityName.Split('_')[1], out var guid))
                {
                    var serviceInfo = _serviceManager.GetService(guid);

                    var mainOperation = serviceInfo.Operations.Where(w => w.SupportedOperation.HasFlag(OperationType.List)).OrderBy(o => o.SupportedOperation).FirstOrDefault();
                    return mainOperation?.ResponseContract;
                }

                return null;
            }

            // The ContractInfo comes from these options, so the descriptor result is stored on the
            // same object whose used types the options hold.
            DescribeOptions options = new DescribeOptions();

            ContractInfo contractInfo = options.ContractInfo;
            // Unknown entity names return null instead of an empty contract.
            var dataObject = _schemaService.GetEntityStructure(entityName);

            if (dataObject == null)
            {
                return null;
            }

            var descriptor = new DataObjectTypeDescriptor(dataObject);

            contractInfo.ContractDescriptor = descriptor.DescribeType(options);
            return contractInfo;
        }

        public ContractInfo GetDataDefinitionStructure(string dataDefinitionName)
        {
            DescribeOptions options = new DescribeOptions();
            ContractInfo contractInfo = options.ContractInfo;

            var tableInfo = _schemaService.GetClassStucture(dataDefinitionName);

            if (tableInfo == null)
            {
                return null;
            }

            // ExposeObjectId makes the object id part of the described type, unlike the data-query
            // description below.
            var descriptor = new TableTypeDescriptor(tableInfo, _dataQueryRepository, _serviceManager)
            {
                ExposeObjectId = true
            };

            contractInfo.ContractDescriptor = descriptor.DescribeType(options);

            return contractInfo;
        }

        /// <summary>
        /// Describes a data query's help table. UsedTypes is taken from the same options passed to
        /// DescribeType, and Tag is copied from the table info.
        /// </summary>
        public DataQueryContractInfo GetDataQueryColumns(Guid dataQueryId)
        {
            var tableInfo = _dataQueryService.GetHelp(dataQueryId);
            DescribeOptions options = new DescribeOptions();
            var descriptor = new TableTypeDescriptor(tableInfo, _dataQueryRepository, _serviceManager);

            return new DataQueryContractInfo()
            {
                Tag = tableInfo.Tag,
                UsedTypes = options.ContractInfo.UsedTypes,
                ContractDescriptor = descriptor.DescribeType(options)
            };
        }
    }
}
