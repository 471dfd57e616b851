/*
 * Gives each test its own temp directory and server root, while every test shares one report
 * server URL chosen once per process. The constructor starts the platform with that URL and base
 * path, then opens a ReportServerManagement that the helpers use to read items back. Dispose
 * closes it and deletes the temp tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Valnonex.ReportingServices.Services;

namespace Valnonex.Tests.Part009
{
    /// <summary>Starts the platform as the Host does, with the local report server, and makes report trees.</summary>
    public abstract class Part009Fixture : IDisposable
    {
        /// <summary>
        /// The field is static, so the port is picked once and every fixture instance points at the
        /// same endpoint.
        /// </summary>
        private static readonly string Url = FreeUrl();

        protected Part009Fixture()
        {
            BasePath = Path.Combine(Path.GetTempPath(), "h009-" + Guid.NewGuid().ToString("N"));
            LocalRoot = Path.Combine(BasePath, "reports");
            Directory.CreateDirectory(LocalRoot);
            // The settings pass the server URL and the base path under which CheckPrerequisits
            // looks for the logo.
            Stubs.PlatformBootstrap.Start(new Dictionary<string, string> { ["ReportServerUrl"] = Url, ["ApplicationBasePath"] = BasePath },
                new[] { typeof(DeployReports).Assembly });
            // A random eight-character prefix keeps roots of different tests apart on the shared
            // server, for example /T1a2b3c4d/Reports.
            Root = "/T" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/Reports";
            Server = new ReportServerManagement(Url, null);
        }

        protected static string ServerUrl() => Url;

        protected string BasePath { get; }
        protected string LocalRoot { get; }
        protected string Root { get; }
        protected ReportServerManagement Server { get; }

        /// <summary>A deployer for <see cref="Root"/>, created and checked on the server.</summary>
        protected DeployReports Deployer(bool withDataSource = true)
        {
            var deployer = new DeployReports(Url, Root, "console.local");
            // The root must exist before a data source or report can be added under it.
            deployer.CheckPrerequisits();
            if (withDataSource)
                deployer.CreateRootDataSource("ValnonexDS", null, ConnectionType.SqlServer, "Data Source=127.0.0.1", "sa", "pw", ConnectionAuthentication.SqlSql);
            return deployer;
        }

        /// <summary>Writes an RDL file under <see cref="LocalRoot"/>; a report ID makes it predefined.</summary>
        protected string Rdl(string relativePath, string reportId, string body = "1in")
        {
            string file = Path.Combine(LocalRoot, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // With no ID the U4UID parameter is left out entirely. U4UCONSOLEURL has no default,
            // and deployment fills one in. The body value alters Height, so two versions differ.
            string id = reportId == null ? "" : "<ReportParameter Name=\"U4UID\"><DataType>String</DataType><DefaultValue><Values><Value>" + reportId + "</Value></Values></DefaultValue></ReportParameter>";
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\">"
                + "<DataSources><DataSource Name=\"ValnonexDS\"><DataSourceReference>ValnonexDS</DataSourceReference></DataSource></DataSources><ReportParameters>" + id
                + "<ReportParameter Name=\"U4UCONSOLEURL\"><DataType>String</DataType><Prompt>Console</Prompt></ReportParameter></ReportParameters><Body><Height>" + body + "</Height></Body></Report>");
            return file;
        }

        /// <summary>
        /// The path is appended to Root, so it needs a leading slash, or is empty for the root.
        /// </summary>
        protected string Type(string serverPath) => Server.GetItemType(Root + serverPath);

        public void Dispose()
        {
            Server.Dispose();
            // Deleting the temp tree is best effort, and an IOException is ignored.
            try { Directory.Delete(BasePath, true); } catch (IOException) { }
        }

        private static string FreeUrl()
        {
            // Port 0 lets the OS choose a free port, which is read and released before the stub
            // server binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/ReportServer/ReportService2010.asmx";
        }
    }
}
