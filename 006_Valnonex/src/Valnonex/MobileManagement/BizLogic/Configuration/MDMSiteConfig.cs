/*
 * Loads an MDM site's settings from a data row and turns such a row into the connection info used
 * to reach the AirWatch services. GetServiceConnectionFromLocationFragment also queries the device
 * platform names tied to the row's connector type and stores them as a blacklist in Settings.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.MobileManagement.BizLogic.Api;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using Valnonex.Resources;
using talnerex.SPS.Connectors.Engine;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility;
using Constants = Valnonex.MobileManagement.BizLogic.Constants;

namespace Valnonex.MobileManagement.BizLogic.Configuration
{
    public class MDMSiteConfig : BaseLocationConfiguration
    {
        public Guid Id { get; set; } = Guid.Empty;

        public ServiceConnectionInfo ServiceConnectionSettings { get; private set; }

        public Guid ImportDeviceDefaultOU { get; set; }

        public string Authentication { get; set; }

        public string PartialImport { get; set; }

        public Constants.AirWatchVersion Version { get; set; }

        private static readonly ResHelper _res = GRM.GetHelper(typeof(MDMSiteConfig));
        public override string Description => $"{_res.GetTypeString("LocationPrefix")}: {Name}";

        public override void LoadConfiguration(DataRow configRow, SPSObject obj)
        {
            // The ID column must hold a Guid; DBNull or any other type makes this cast throw
            // before any other field is set.
            Id = (Guid)configRow["ID"];
            ServiceConnectionSettings = GetServiceConnectionFromLocationFragment(configRow);
            ImportDeviceDefaultOU = ConvertHelper.ParseGuid(configRow["ImportDeviceDefaultOU"], Guid.Empty);
            Authentication = ConvertHelper.ParseString(configRow["Authentication"], "");
            // Partial import is always off here, whatever the row holds.
            PartialImport = "false";
            // A value of 1, or a missing or unparseable value (which defaults to 1), means 5.17;
            // any other number, such as 2 or 0, means 6.1.
            Version = ConvertHelper.ParseInt(configRow["Version"], 1) == 1 ? Constants.AirWatchVersion.AirWatch_5_17 : Constants.AirWatchVersion.AirWatch_6_1;
            base.LoadConfiguration(configRow, obj);
        }

        public static ServiceConnectionInfo GetServiceConnectionFromLocationFragment(DataRow locationFragment)
        {
            string locationServicesProtocol = locationFragment["MDMServicesProtocol"].ToString();
            var protocol = TransportProtocols.Http;
            // Only "https", in any letter case, selects HTTPS; empty and all other values stay
            // HTTP.
            if (string.Compare(locationServicesProtocol, "https", StringComparison.CurrentCultureIgnoreCase) == 0)
                protocol = TransportProtocols.Https;

            string usedInConnectorType = locationFragment["UsedInTypeSPSConnectorTypeMDM"].ToString();
            // Single quotes in the connector type are doubled so the value stays inside the string
            // literal of the filter.
            var locationFragmentRequest = new FragmentRequestBase("SPSConnectorMDMDevicePlatform", ColumnSelectOption.DefinedColumns, "Name") { Where = $"UsedInTypeSPSConnectorTypeMDM = '{usedInConnectorType.Replace("'", "''")}'" };
            locationFragmentRequest.Load();
            // Each row's Name becomes one blacklist entry, and no rows give an empty array.
            DataRowCollection blackListRows = locationFragmentRequest.DataSet.Tables[0].Rows;

            // A missing port becomes -1, which ServiceConnectionInfo.Port turns into 80 or 443 by
            // protocol; a missing UserAccount stays null, and the other text fields become empty.
            return new ServiceConnectionInfo()
            {
                LocationName = ConvertHelper.ParseString(locationFragment["Name"], ""),
                Host = ConvertHelper.ParseString(locationFragment["MDMServicesHost"], ""),
                UserAccount = ConvertHelper.ParseString(locationFragment["MDMUserName"], null),
                CertificateThumbprint = locationFragment["CertificateThumbprint"].ToString(),
                LocationGroupName = locationFragment["MDMRootLocationGroupName"].ToString(),
                Protocol = protocol,
                Port = ConvertHelper.ParseInt(locationFragment["MDMServicesPort"], -1),
                Authentication = ConvertHelper.ParseString(locationFragment["Authentication"], ""),
                Version = ConvertHelper.ParseInt(locationFragment["Version"], 1) == 1 ? AirWatchVersion.AirWatch_5_17 : AirWatchVersion.AirWatch_6_1,
                Settings = new Settings()
                {
                    DevicePlatformBlackList = blackListRows.Cast<DataRow>().Select(row => row["Name"].ToString()).ToArray()
                }
            };

        }

    }

    /// <summary>
    /// Per-connection options carried in ServiceConnectionInfo; the blacklist holds device platform
    /// names.
    /// </summary>
    public class Settings
    {
        public string[] DevicePlatformBlackList { get; set; }
    }
}
