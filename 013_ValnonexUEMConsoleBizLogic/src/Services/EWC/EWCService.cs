/*
 * Builds the address of a web console's software depot log page for one device. The device is
 * looked up by object id, then the stored console settings supply the protocol, base path,
 * location, credentials and password style. Every query value goes through EncodeQueryValue before
 * it is joined into the result.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.EWC;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.BizLogic.Services.EWC
{
    public class EWCService : IEWCService
    {
        private IServiceStoreDeviceService _serviceStoreDeviceService;
        private IServiceStoreUEMSettingsService _serviceStoreUEMSettingsService;

        public EWCService(IDependencyResolver resolver)
        {
            _serviceStoreDeviceService = new ServiceStoreDeviceService(resolver);
            _serviceStoreUEMSettingsService = new ServiceStoreUEMSettingsService(resolver.Get<IDbProvider>());
        }

        /// <summary>
        /// Returns null when no device matches the id; otherwise it returns the assembled address
        /// with the user and password parameters appended last.
        /// </summary>
        public string GetDeviceLogPath(string deviceObjId)
        {
            var device = _serviceStoreDeviceService.Get(deviceObjId);

            if (device == null)
            {
                return null;
            }

            var ewcOptions = _serviceStoreUEMSettingsService.Get().EmpirumWebConsoleOptions;

            string passwordString;

            // Every style other than Encrypted, including unknown values, sends the password as
            // passwordplain; Encrypted sends it as password.
            switch (ewcOptions.PasswordStyle)
            {
                case UEMEwcPasswordStyleDomain.Plain: passwordString = $"&passwordplain={EncodeQueryValue(ewcOptions.Password)}"; break;
                case UEMEwcPasswordStyleDomain.Encrypted: passwordString = $"&password={EncodeQueryValue(ewcOptions.Password)}"; break;
                default: passwordString = $"&passwordplain={EncodeQueryValue(ewcOptions.Password)}"; break;
            }

            string userString;

            // A domain made only of whitespace counts as absent; with domain CORP and user ops the
            // value is CORP\ops, sent encoded as CORP%5Cops.
            if (!string.IsNullOrEmpty(ewcOptions.Domain) && ewcOptions.Domain.Trim() != string.Empty)
            {
                userString = $"&user={EncodeQueryValue($"{ewcOptions.Domain.Trim()}\\{ewcOptions.Username.Trim()}")}";
            }
            else
            {
                userString = $"&user={EncodeQueryValue(ewcOptions.Username.Trim())}";
            }
            string ewcPath;

            // Removes one trailing slash so the page name is not joined after a double slash; an
            // empty PathToEwc makes the index -1 and throws IndexOutOfRangeException.
            if (ewcOptions.PathToEwc[ewcOptions.PathToEwc.Length - 1] == '/')
            {
                ewcPath = ewcOptions.PathToEwc.Substring(0, ewcOptions.PathToEwc.Length - 1);
            }
            else
            {
                ewcPath = ewcOptions.PathToEwc;
            }

            return $"{ewcOptions.Protocol}://{ewcPath}/logSWDepot.jsp?location={EncodeQueryValue(ewcOptions.Location)}&computer={EncodeQueryValue(device.Name)}&domain={EncodeQueryValue(device.Domain)}{userString}{passwordString}";
        }

        /// <summary>
        /// Null and empty values pass through unchanged, so null renders as nothing in the
        /// interpolated string; other values are percent-encoded, e.g. a space becomes %20.
        /// </summary>
        private static string EncodeQueryValue(object value)
        {
            var text = value?.ToString();
            return string.IsNullOrEmpty(text) ? text : Uri.EscapeDataString(text);
        }
    }
}
