/*
 * Reads, creates, deletes and relates Empirum "Computer" objects through a single
 * IEmpirumEndpointService, and converts between core objects and EmpirumDeviceDomain. Reads build
 * a CoreObjectFilter, call GetObject, check the status code and map each object's CustomProps onto
 * a device. Writes and relation edits wrap ids in CoreObject instances and turn the returned
 * CoreResponse into a success, warning or error operation result. Activation and deactivation
 * build a property dictionary from the request's scope, wake-on-LAN value and flags before calling
 * PerformAction. The OData Get loads every computer through GetAll and then filters the list in
 * memory.
 */
namespace Valnonex.UEMConsole.BizLogic.Services.Empirum
{
    using Valnonex.Hosting.Contracts;
    using Valnonex.UEMConsole.BizLogic.Helpers;
    using Valnonex.UEMConsole.Common.EmpirumCoreService;
    using Valnonex.UEMConsole.Common.Models.Enums;
    using Valnonex.UEMConsole.Common.Services;
    using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
    using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
    using Valnonex.UEMConsole.Contracts.Services.Actions;
    using Valnonex.UEMConsole.Contracts.Services.Base;
    using Valnonex.UEMConsole.Contracts.Services.Empirum;
    using Valnonex.UEMConsole.Domain.Models.Empirum;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Valnonex.UEMConsole.Common.Managers;
    using Valnonex.UEMConsole.Contracts.Models.Empirum;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Extensions;
    using Microsoft.AspNet.OData.Query;
    using Valnonex.SDK.Contracts;

    public class EmpirumDeviceService : IEmpirumDeviceService,IEmpirumDeviceActionService
    {
        /// <summary>
        /// Set once in the constructor and used by every call that reaches Empirum.
        /// </summary>
        private readonly IEmpirumEndpointService _empirumEndpointService;

        public EmpirumDeviceService(IDependencyResolver resolver)
        {
            this._empirumEndpointService = resolver.Get<IEmpirumEndpointService>();
        }

        /// <summary>
        /// parentType is not used, so only the parent id narrows the result to computers whose
        /// ParentObjectId matches.
        /// </summary>
        public Contracts.Models.OperationsResults.BaseOperationResult<System.Collections.Generic.IEnumerable<EmpirumDeviceDomain>> GetByParent(string idParent, Common.Models.Enums.ModelType parentType)
        {
            return this.GetComputers(idParent.ToString());
        }

        /// <summary>
        /// A null, empty or whitespace parentId adds no parent filter, so every computer is
        /// returned; GetAll relies on this.
        /// </summary>
        private BaseOperationResult<System.Collections.Generic.IEnumerable<EmpirumDeviceDomain>> GetComputers(string parentId = null)
        {
            var filter = new CoreObjectFilter() { ObjectType = "Computer" };

            if (!string.IsNullOrWhiteSpace(parentId))
                filter.ParentObjectId = parentId;

            var coreResponse = this._empirumEndpointService.GetObject(new[] { filter });

            if (coreResponse.StatusCode != ResponseStatusCode.Success)
                return new ErrorOperationResult<IEnumerable<EmpirumDeviceDomain>>(coreResponse.FaultReason);

            // Only one filter is sent, so exactly one response entry is expected; Single throws if
            // ResponseObjects is empty or holds more than one entry.
            var devicesKeyValues = coreResponse.ResponseObjects.Single();

            if(devicesKeyValues == null)
                return new SuccessNullOperationResult<IEnumerable<EmpirumDeviceDomain>>();

            // ConvertToDevice is a deferred LINQ projection, so a missing property or an
            // unparsable IsDomain value only throws when the caller enumerates the result, not
            // inside this method.
            var result = this.ConvertToDevice(devicesKeyValues.FilteredObjects);

            return new SuccessOperationResult<IEnumerable<EmpirumDeviceDomain>>(result);
        }

        /// <summary>
        /// Only Success counts as success. Every other status, PartialSuccess included, yields the
        /// same translated relation error, and the endpoint's FaultReason is dropped.
        /// </summary>
        private BaseOperationResult GetResultForRelations(
            CoreResponse operationResult)
        {
            switch (operationResult.StatusCode)
            {
                case ResponseStatusCode.Success:
                    return BaseOperationResult.CreateSuccessResult(string.Empty);
                case ResponseStatusCode.GeneralFailure:
                case ResponseStatusCode.InvalidInputData:
                case ResponseStatusCode.BusinessLogicFault:
                case ResponseStatusCode.PartialSuccess:
                default:
                    return BaseOperationResult.CreateErrorResult(TranslationManager.GetTranslation(TranslationKey.editing_relation_error));
            }
        }

        public BaseOperationResult InsertRelationToParent(IEnumerable<string> relationIds, string idParent, ModelType parentType)
        {
            // A null or empty id list returns a warning without calling Empirum. Count() fully
            // enumerates the sequence to decide this.
            if (relationIds == null || relationIds.Count() == 0)
                return BaseOperationResult.CreateWarningResult(TranslationManager.GetTranslation(TranslationKey.editing_relation_warning));

            // Each id becomes a Computer reference carrying only ObjectId and ObjectType; the
            // projection runs when the endpoint enumerates it.
            var objects = relationIds.Select(x => new CoreObject()
                {
                    ObjectId = x.ToString(),
                    ObjectType = "Computer"
                });

            // The target's identity and kind come from the parent id and type passed in.
            var parentObject = EmpirumHelper.GetParentObject(idParent, parentType);

            var operationResult = _empirumEndpointService.AssignObjectsToTarget(parentObject, objects);

            return this.GetResultForRelations(operationResult);
        }

        public BaseOperationResult DeleteRelationFromParent(IEnumerable<string> relationIds, string idParent, ModelType parentType)
        {
            // Same guard as InsertRelationToParent: nothing is unassigned when no ids are given.
            if (relationIds == null || relationIds.Count() == 0)
                return BaseOperationResult.CreateWarningResult(TranslationManager.GetTranslation(TranslationKey.editing_relation_warning));

            IEnumerable<CoreObject> objects = relationIds.Select(x => new CoreObject()
            {
                ObjectId = x.ToString(),
                ObjectType = "Computer"
            });

            var parentObject = EmpirumHelper.GetParentObject(idParent, parentType);

            var operationResult = _empirumEndpointService.UnassignObjectsFromTarget(parentObject, objects);

            return this.GetResultForRelations(operationResult);
        }

        /// <summary>
        /// Each device is built from the Domain, MACAddress and IsDomain custom properties, the
        /// same three keys Insert writes. bool.Parse accepts "True" or "False" in any letter case,
        /// which matches the output of isDomain.ToString() in Insert; any other text throws
        /// FormatException.
        /// </summary>
        private IEnumerable<EmpirumDeviceDomain> ConvertToDevice(CoreObject[] objects)
        {
            return objects.Select(obj => new EmpirumDeviceDomain()
                {
                    Id = obj.ObjectId, Name = obj.Name,
                    Domain = obj.CustomProps["Domain"],
                    MACAddress = obj.CustomProps["MACAddress"],
                    IsDomain = bool.Parse(obj.CustomProps["IsDomain"])
                }
            );
        }

        private BaseOperationResult<EmpirumDeviceDomain> Get(CoreObjectFilter filter)
        {
            var response = this._empirumEndpointService.GetObject(new[] { filter });

            if (response.StatusCode != ResponseStatusCode.Success)
                return new ErrorOperationResult<EmpirumDeviceDomain>(response.FaultReason);

            // SingleOrDefault throws if the response holds more than one entry.
            var resultFilteredObject = response.ResponseObjects.SingleOrDefault();

            if (resultFilteredObject == null)
                return new SuccessNullOperationResult<EmpirumDeviceDomain>();

            // A filter matching more than one computer makes this SingleOrDefault throw. A filter
            // matching none gives a null device wrapped in SuccessOperationResult, not
            // SuccessNullOperationResult.
            var resulDevice = ConvertToDevice(resultFilteredObject.FilteredObjects).SingleOrDefault();

            return new SuccessOperationResult<EmpirumDeviceDomain>(resulDevice);
        }

        /// <summary>
        /// The dictionary always holds OS, PXE and Software as "True" or "False". For example,
        /// Flags = OsDistribution | PXE with a non-local scope and no Wol gives OS "True", PXE
        /// "True" and Software "False". Local and WOL are added only when they apply.
        /// </summary>
        private Dictionary<string, string> GetPropsForDevice(EmpirumActivationDeviceData activationData)
        {
            var dict = new Dictionary<string, string>();

            if (activationData.Scope == ActivationScope.Local)
            {
                // A local scope needs the group id, because it becomes the value of the Local
                // property.
                if(string.IsNullOrEmpty(activationData.GroupId))
                {
                    // The action name is lower-cased into the message, so the message reads as the
                    // requested verb.
                    throw new Exception($"Failed to {activationData.Action.ToString().ToLower()} the computer locally. The group object is not given.");
                }

                dict.Add("Local", activationData.GroupId);
            }

            // A null Wol skips the WOL key entirely; an empty string is not null, so it still
            // reaches CheckWolString and fails the format check.
            if (activationData.Wol != null)
            {
                this.CheckWolString(activationData.Wol);
                dict.Add("WOL", activationData.Wol);
            }

            dict.Add("OS", activationData.Flags.HasFlag(EmpirumActivationFlags.OsDistribution) ? true.ToString() : false.ToString());
            dict.Add("PXE", activationData.Flags.HasFlag(EmpirumActivationFlags.PXE) ? true.ToString() : false.ToString());
            dict.Add("Software", activationData.Flags.HasFlag(EmpirumActivationFlags.SoftwareDistribution) ? true.ToString() : false.ToString());

            return dict;
        }

        /// <summary>
        /// Accepts "runnow" in any letter case, or a timestamp in the exact form dd.MM.yyyy
        /// HH:mm:ss; anything else throws.
        /// </summary>
        protected void CheckWolString(string wolString)
        {
            if(!string.Equals(wolString, "runnow", StringComparison.InvariantCultureIgnoreCase))
            {
                DateTime testDate;
                // Exact parsing with the invariant culture requires two-digit day, month, hour,
                // minute and second, a four-digit year and a 24-hour clock; single-digit parts or
                // extra text fail.
                if (!DateTime.TryParseExact(wolString, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out testDate))
                {
                    throw new Exception($"provided WOL string {wolString} is invalid. The valid format is {"dd.MM.yyyy HH:mm:ss"}");
                }
            }
        }

        #region business specific methods

        /// <summary>
        /// Custom property keys must match the ones ConvertToDevice reads back, or later reads of
        /// this device fail.
        /// </summary>
        public BaseOperationResult<EmpirumDeviceDomain> Insert(string name, string domain, string macAddress, bool isDomain)
        {
            var customProps = new Dictionary<string, string>();
            customProps["Domain"] = domain;
            customProps["MACAddress"] = macAddress;
            customProps["IsDomain"] = isDomain.ToString();

            var device = new CoreObject()
            {
                ObjectType = "Computer",
                Name = name,
                CustomProps = customProps
            };

            var response = this._empirumEndpointService.CreateObject(device);

            // Per-object failures are checked before anything else, and their messages are joined
            // one per line. The response status code is not consulted here.
            if (response.FailedObjects.Length != 0)
            {
                var result = string.Join(Environment.NewLine, response.FailedObjects.Select(e => e.ErrorMessage));
                return new ErrorOperationResult<EmpirumDeviceDomain>(result);
            }
            // A create is expected to return one object; more than one is reported as an error
            // instead of choosing one.
            if (response.ResponseObjects.Length > 1)
            {
                var result = "Empirum API return more than one device";
                return new ErrorOperationResult<EmpirumDeviceDomain>(result);
            }

            // Single still throws if the response has neither failed nor returned objects.
            var resulDevice = this.ConvertToDevice(response.ResponseObjects).Single();

            return new SuccessOperationResult<EmpirumDeviceDomain>(resulDevice);
        }

        public BaseOperationResult<EmpirumDeviceDomain> GetByName(string name)
        {
            var filter = new CoreObjectFilter()
            {
                Name = name,
                ObjectType = "Computer"
            };

            return this.Get(filter);
        }

        /// <summary>
        /// The operation actually requested from Empirum is data.Action, not the method name.
        /// GetPropsForDevice may throw before anything is sent.
        /// </summary>
        public BaseOperationResult Activate(EmpirumActivationDeviceData data)
        {
            var coreObjects = new List<CoreObject>
            {
                new CoreObject()
                {
                    // The endpoint identifies the device by its Empirum client id, converted to
                    // text.
                    ObjectId = data.Device.EmpirumClientId.ToString(),
                    ObjectType = "Computer"
                }
            };

            var dict = this.GetPropsForDevice(data);

            var response = this._empirumEndpointService.PerformAction(coreObjects, data.Action, dict);

            if (response.StatusCode != ResponseStatusCode.Success)
            {
                return new ErrorOperationResult(response.FaultReason);
            }

            return new SuccessOperationResult();
        }

        /// <summary>
        /// Same body as Activate; which action runs depends entirely on data.Action.
        /// </summary>
        public BaseOperationResult Deactivate(EmpirumActivationDeviceData data)
        {
            var coreObjects = new List<CoreObject>
            {
                new CoreObject()
                {
                    ObjectId = data.Device.EmpirumClientId.ToString(),
                    ObjectType = "Computer"
                }
            };

            var dict = this.GetPropsForDevice(data);

            var response = this._empirumEndpointService.PerformAction(coreObjects, data.Action, dict);

            if (response.StatusCode != ResponseStatusCode.Success)
            {
                return new ErrorOperationResult(response.FaultReason);
            }

            return new SuccessOperationResult();
        }


        #endregion

        #region Interface methods, currently raising an exception

        /// <summary>
        /// Batch and generic CRUD members in this region throw NotSupportedException, except GetAll
        /// and Delete(string).
        /// </summary>
        public BaseOperationResult Insert(IEnumerable<EmpirumDeviceDomain> item)
        {
            throw new NotSupportedException();
        }

        public BaseOperationResult Update(IEnumerable<EmpirumDeviceDomain> item)
        {
            throw new NotSupportedException();
        }

        public BaseOperationResult Delete(IEnumerable<string> id)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns every computer, because GetComputers gets no parent id.
        /// </summary>
        public BaseOperationResult<IEnumerable<EmpirumDeviceDomain>> GetAll()
        {
            return this.GetComputers();
        }

        public BaseOperationResult<EmpirumDeviceDomain> Get(string id)
        {
            throw new NotSupportedException();
        }

        public BaseOperationResult Insert(EmpirumDeviceDomain item)
        {
            throw new NotSupportedException();
        }

        public BaseOperationResult Update(EmpirumDeviceDomain item)
        {
            throw new NotSupportedException();
        }

        public BaseOperationResult Delete(string id)
        {
            // Only the id and the Computer object type are sent.
            var response = this._empirumEndpointService.DeleteObject(id.ToString(), EmpirumObjectType.Computer);

            if (response.StatusCode != ResponseStatusCode.Success)
            {
                return new ErrorOperationResult(response.FaultReason);
            }

            // A call can report success overall and still list per-object failures, so both are
            // checked; the failure messages are joined one per line.
            if (response.FailedObjects.Length != 0)
            {
                var result = string.Join(Environment.NewLine, response.FailedObjects.Select(e => e.ErrorMessage));

                return new ErrorOperationResult(result);
            }

            return new SuccessOperationResult();
        }

        #endregion

        #region OData methods 

        /// <summary>
        /// Explicit interface implementation, so it is only reachable through that interface. The
        /// full computer list is fetched on every query.
        /// </summary>
        BaseOperationResult<IEnumerable<EmpirumDeviceDomain>> IODataBaseServiceUnwarranted<EmpirumDeviceDomain>.Get(ODataQueryOptions queryOptions)
        {
            var response = this.GetAll();

            switch (response.OperationResultStatus)
            {
                case OperationResultStatus.Success:
                    // Filtering runs in memory over an IQueryable built from the loaded list, not
                    // on the Empirum side.
                    var queryableResult = ODataService.Filter(response.Value.AsQueryable(), queryOptions);
                    return new SuccessOperationResult<IEnumerable<EmpirumDeviceDomain>>(queryableResult);
                case OperationResultStatus.Warning:
                    // Warnings pass the unfiltered values through, so the query options are not
                    // applied in this case.
                    return new WarningOperationResult<IEnumerable<EmpirumDeviceDomain>>(response.Value, response.Message);
                case OperationResultStatus.Error:
                default:
                    break;
            }
            // Error and any unknown status fall through to here and return an error carrying the
            // original message.
            return new ErrorOperationResult<IEnumerable<EmpirumDeviceDomain>>(response.Message);
        }

        #endregion
    }
}
