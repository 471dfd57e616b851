/*
 * Sends requests to a remote core service through a WCF client and hands back its responses. Each
 * public operation first logs in with credentials from the shared settings to get a session token,
 * then takes the client from the CoreService property and sends one request carrying that token.
 * The property keeps a single client in _coreService and rebuilds it when it is missing, faulted,
 * closed or aimed at an address that no longer matches the settings, so a settings change takes
 * effect on the next call. The delete paths turn object ids into filters marked with a Force
 * property and send them all in one request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.ServiceModel;
using Valnonex.Common;
using Valnonex.UEMConsole.Common.Add;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Common.Managers;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using ServiceStore = Valnonex.UEMConsole.BizLogic.Services.ServiceStore;

namespace Valnonex.UEMConsole.BizLogic.Services.Empirum
{
    public class EmpirumEndpointService : IEmpirumEndpointService
    {
        /// <summary>
        /// Cached client shared by every call; only the CoreService getter assigns it.
        /// </summary>
        private CoreServiceClient _coreService;
        private CoreServiceClient CoreService
        {
            get
            {
                // The endpoint path is rebuilt from the current settings on every access, so the
                // Uri comparison below notices when the configured address has changed.
                EmpirumEndpointPathes empirumEndpointPathes = EmpirumEndpointPathes.Create(ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings);
                EndpointAddress endpointAddress = new EndpointAddress(empirumEndpointPathes.CoreServicePath);
                if (_coreService == null ||
                    _coreService.State == CommunicationState.Faulted ||
                    _coreService.State == CommunicationState.Closed ||
                    _coreService.ChannelFactory.State == CommunicationState.Faulted ||
                    _coreService.Endpoint.Address.Uri != endpointAddress.Uri)
                {
                    // Abort is used because it tears down a faulted or closed channel without
                    // throwing, which Close can do in those states.
                    if (_coreService != null)
                        _coreService.Abort();
                    System.ServiceModel.Channels.Binding binder = null;
                    // The protocol setting is trimmed and lower-cased before matching, so " HTTPS
                    // " selects the https case.
                    switch (ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.Protocol.Trim().ToLower())
                    {
                        case "net.tcp":
                            // Both size limits are raised to int.MaxValue so large responses are
                            // not rejected by the WCF default quota of 65536 bytes.
                            binder = new NetTcpBinding(SecurityMode.None)
                            {
                                MaxReceivedMessageSize = int.MaxValue,
                                MaxBufferSize = int.MaxValue
                            };
                            break;
                        case "http":
                            binder = new BasicHttpBinding(BasicHttpSecurityMode.None)
                            {
                                MaxReceivedMessageSize = int.MaxValue,
                                MaxBufferSize = int.MaxValue
                            };
                            break;
                        case "https":
                            // Only the https case uses transport security; net.tcp and http send
                            // without security.
                            binder = new BasicHttpsBinding(BasicHttpsSecurityMode.Transport)
                            {
                                MaxReceivedMessageSize = int.MaxValue,
                                MaxBufferSize = int.MaxValue
                            };
                            break;
                    }
                    CoreServiceClient coreService = new CoreServiceClient(binder, endpointAddress);
                    _coreService = coreService;
                    // The handler is attached to the factory of each newly built client.
                    _coreService.ChannelFactory.Faulted += ChannelFactoryFaulted;
                }
                return _coreService;
            }
        }

        /// <summary>
        /// Performs a full login and reports true when a non-empty token comes back; a failed login
        /// makes GetClientToken throw, so this property throws instead of returning false.
        /// </summary>
        public bool IsReachable
        {
            get
            {
                OpenConnection();
                string clientToken = GetClientToken();
                CloseConnection();
                return !String.IsNullOrEmpty(clientToken);
            }
        }

        private void ChannelFactoryFaulted(object sender, EventArgs e)
        {
        }

        #region ctor

        public EmpirumEndpointService()
        {
        }

        #endregion

        /// <summary>
        /// Returns the id only when the response status is ok, otherwise null.
        /// </summary>
        public int? GetClientId(string name, string domain)
        {
            OpenConnection();
            // GetClientToken reads CoreService itself, so the client is built or refreshed before
            // the request below uses it.
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            GetClientIDResponse clientIDResponse = coreService.GetClientID(new GetClientIDRequest()
            {
                Domain = domain,
                Name = name,
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                }
            });
            CloseConnection();
            if (clientIDResponse.StatusCode == ResponseStatusCode.ok)
                return clientIDResponse.ClientID;
            return null;
        }

        /// <summary>
        /// The action type is sent as its description string, and objects is enumerated once into
        /// an array.
        /// </summary>
        public CoreResponse PerformAction(IEnumerable<CoreObject> objects, EmpirumActionType empirumActionType, Dictionary<string, string> actionProps)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreResponse response = coreService.PerformAction(new ActionCoreRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                ActionProps = actionProps,
                RequestObjects = objects.ToArray(),
                ActionType = empirumActionType.ToDescriptionString()
            });
            CloseConnection();
            return response;
        }


        /// <summary>
        /// Splits the configured user name at backslashes: "CORP\admin" gives domain CORP and user
        /// admin, a name without a backslash leaves domain null, and "a\b\c" gives domain a and
        /// user b with the rest dropped.
        /// </summary>
        private string GetClientToken()
        {
            string empirumUserName = ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.UserName;
            string[] settingsUserName = empirumUserName.Split('\\');
            string domain = null;
            string userName = null;
            if (settingsUserName.Length > 1)
            {
                domain = settingsUserName[0];
                userName = settingsUserName[1];
            }
            else
            {
                userName = settingsUserName[0];
            }
            string clientToken = null;
            // Any failure of the call, including the missing-IPv4 exception from
            // GetLocalIPAddress, is replaced by a translated PandoraException; the original
            // exception is not kept.
            try
            {
                clientToken = CoreService.GetClientToken(new TokenRequest()
                {
                    Credentials = new Credentials()
                    {
                        Domain = domain,
                        UserName = userName,
                        Password = ServiceStore.ServiceStoreUEMSettingsProvider.UEMSettings.EmpirumSettings.UserPassword,
                        ComputerName = GetLocalIPAddress(),
                        LoggedInUserName = WindowsIdentity.GetCurrent().Name
                    }
                });
            }
            catch (Exception)
            {
                throw new PandoraException(TranslationManager.GetTranslation(TranslationKey.E_EMPIRUMDOMAIN_CANNOT_CONNECT));
            }
            
            return clientToken;
        }

        /// <summary>
        /// Returns the first IPv4 address in the order DNS lists them for the local host name, and
        /// throws when the host has none.
        /// </summary>
        private static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// The filters array is passed through unchanged.
        /// </summary>
        public CoreFilterResponse GetObject(CoreObjectFilter[] filters)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreFilterResponse response = coreService.GetObject(new CoreFilterRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = filters
            });
            CloseConnection();
            return response;

        }
        /// <summary>
        /// The single object is wrapped in a one-element array because the request carries an
        /// array.
        /// </summary>
        public CoreResponse CreateObject(CoreObject obj)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreResponse response = coreService.CreateObject(new CoreRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = new CoreObject[] { obj }
            });
            CloseConnection();
            return response;
        }

        /// <summary>
        /// Same request shape as CreateObject, sent to the update operation.
        /// </summary>
        public CoreResponse UpdateObject(CoreObject obj)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreResponse response = coreService.UpdateObject(new CoreRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = new CoreObject[] { obj }
            });
            CloseConnection();
            return response;
        }

        /// <summary>
        /// Delegates to the list version with a one-element list.
        /// </summary>
        public CoreFilterResponse DeleteObject(string objId, EmpirumObjectType objType)
        {
            return this.DeleteObjects(new List<string>() { objId }, objType);
        }

        public CoreFilterResponse DeleteObjects(IEnumerable<string> objIds, EmpirumObjectType objType)
        {
            // objIds is enumerated twice, once by Count() for the capacity and once by the loop.
            var filters = new List<CoreObjectFilter>(objIds.Count());
            foreach (var objId in objIds)
            {
                var filterProps = new Dictionary<string, string>();
                // Every filter built here carries Force=true, whatever the object type.
                filterProps.Add("Force", "true"); // Force for delete group and assignements
                var filter = new CoreObjectFilter()
                {
                    ObjectType = objType.ToDescriptionString(),
                    ObjectId = objId,
                    FilterProps = filterProps
                };
                FillCustomProperties(filter, objType);
                filters.Add(filter);
            }
            return this.DeleteObjects(filters);
        }
        /// <summary>
        /// Creates FilterProps when it is null, then for GROUP objects sets Force to true through
        /// the indexer, which overwrites an existing key rather than throwing as Add would.
        /// </summary>
        private void FillCustomProperties(CoreObjectFilter filter, EmpirumObjectType objType)
        {
            if (filter.FilterProps == null) filter.FilterProps = new Dictionary<string, string>();
            if (objType == EmpirumObjectType.GROUP) filter.FilterProps["Force"] = "true";
        }


        /// <summary>
        /// requestObject is materialized into an array; the target object is sent as given.
        /// </summary>
        public CoreResponse AssignObjectsToTarget(CoreObject targetObject, IEnumerable<CoreObject> requestObject)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreResponse response = coreService.AssignObjectsToTarget(new CoreAssignmentRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = requestObject.ToArray(),
                TargetObject = targetObject
            });
            CloseConnection();
            return response;
        }

        /// <summary>
        /// Mirrors AssignObjectsToTarget, sending the same request shape to the unassign operation.
        /// </summary>
        public CoreResponse UnassignObjectsFromTarget(CoreObject targetObject, IEnumerable<CoreObject> requestObject)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreResponse response = coreService.UnassignObjectsFromTarget(new CoreAssignmentRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = requestObject.ToArray(),
                TargetObject = targetObject
            });
            CloseConnection();
            return response;
        }

        /// <summary>
        /// Sends every filter in a single delete request; this overload differs from the public
        /// DeleteObjects by taking only the filter sequence.
        /// </summary>
        private CoreFilterResponse DeleteObjects(IEnumerable<CoreObjectFilter> objFilters)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            CoreFilterResponse response = coreService.DeleteObject(new CoreFilterRequest()
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                RequestObjects = objFilters.ToArray(),
            });
            CloseConnection();
            return response;

        }

        /// <summary>
        /// Each operation calls OpenConnection before its request and CloseConnection after it;
        /// when the request throws, CloseConnection is not reached.
        /// </summary>
        private void OpenConnection()
        {

        }

        private void CloseConnection()
        {

        }

        /// <summary>
        /// GroupId is taken from objectId.ToString(), so a null objectId throws
        /// NullReferenceException before anything is sent.
        /// </summary>
        public DistributionOptionResponse SetDistributionOptions(object objectId, DistributionOption distributionOption)
        {
            OpenConnection();
            string clientToken = GetClientToken();
            CoreServiceClient coreService = CoreService;
            DistributionOptionResponse response = coreService.SetDistributionOptions(new DistributionOptionRequest
            {
                SessionContext = new SessionContext()
                {
                    Token = clientToken
                },
                GroupId = objectId.ToString(),
                Options = distributionOption,
            });
            CloseConnection();
            return response;
        }
    }
}
