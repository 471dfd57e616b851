namespace Valnonex.CUSTUtility.Core
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// UuxConfiguration class represents a configuration data for uux application.
	/// This class is being serielazed to JSON before pushed to client.
	/// </summary>
	[DataContract]
	public class UuxConfiguration
	{
		/// <summary>
		/// Gets or sets rest hosts.
		/// </summary>
		/// <value>
		/// Rest hosts.
		/// </value>
		[DataMember(Name = "restHosts")]
		public UuxConfigRestHost RestHosts { get; set; }

		/// <summary>
		/// Gets or sets the search configuration.
		/// </summary>
		/// <value>
		/// Search configuration.
		/// </value>
		[DataMember(Name = "search")]
		public UuxConfigSearch Search { get; set; }

		/// <summary>
		/// Gets or sets the toolbar config.
		/// </summary>
		/// <value>
		/// Toolbar.
		/// </value>
		[DataMember(Name = "toolbar")]
		public UuxConfigToolbar Toolbar { get; set; }

		/// <summary>
		/// Gets or sets Navigation configuration.
		/// </summary>
		/// <value>
		/// The navigation.
		/// </value>
		[DataMember(Name = "navigation")]
		public UuxConfigNavigation Navigation { get; set; }

		/// <summary>
		/// Gets or sets help uri.
		/// </summary>
		/// <value>
		/// Help uri.
		/// </value>
		[DataMember(Name = "helpUri")]
		public string HelpUri { get; set; }

		/// <summary>
		/// Gets or sets the authentication.
		/// </summary>
		/// <value>
		/// Authentication.
		/// </value>
		[DataMember(Name = "authentication")]
		public UuxConfigAuthentication Authentication { get; set; }

		/// <summary>
		/// Gets or sets the name of the page title.
		/// </summary>
		/// <value>
		/// The name of the page title.
		/// </value>
		[DataMember(Name = "pageTitle")]
		public string PageTitle { get; set; }

		/// <summary>
		/// Gets or sets the product identifier.
		/// </summary>
		/// <value>
		/// The product identifier.
		/// </value>
		[DataMember(Name = "productId")]
		public string ProductId { get; set; }

		/// <summary>
		/// Gets or sets the base path.
		/// </summary>
		/// <value>
		/// The base path.
		/// </value>
		[DataMember(Name = "basePath")]
		public string BasePath { get; set; }

		/// <summary>
		/// Gets or sets the online help base path.
		/// </summary>
		/// <value>
		/// The online help base path.
		/// </value>
		[DataMember(Name = "onlineHelpBasePath")]
		public string OnlineHelpBasePath { get; set; }

		/// <summary>
		/// Gets or sets the favicons.
		/// </summary>
		/// <value>
		/// The favicons.
		/// </value>
		[DataMember(Name = "favicons")]
		public List<UuxConfigFavicon> Favicons { get; set; }

		/// <summary>
		/// Gets or sets the image hosts.
		/// </summary>
		/// <value>
		/// The image hosts.
		/// </value>
		[DataMember(Name = "imgHosts")]
		public UuxConfigImgHosts ImgHosts { get; set; }

		/// <summary>
		/// Gets or sets the currency configuration
		/// </summary>
		/// <value>
		/// The currency configuration.
		/// </value>
		[DataMember(Name = "currency")]
		public UuxConfigCurrency Currency { get; set; }
		/// <summary>
		/// Gets or sets the maximum file size
		/// </summary>
		/// <value>
		/// The maximum file size.
		/// </value>
		[DataMember(Name = "maxFileSize")]
		public int MaxFileSize { get; set; }

		/// <summary>
		/// Gets or sets the link allow protocols
		/// </summary>
		/// <value>
		/// The link allow protocols.
		/// </value>
		[DataMember(Name = "linkAllowProtocols")]
		public List<string> LinkAllowProtocols { get; set; }

		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		/// <value>
		/// Mode.
		/// </value>
		[DataMember(Name = "mode")]
		public string Mode { get; set; }

		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		/// <value>
		/// The option data source.
		/// </value>
		[DataMember(Name = "dataSource")]
		public UuxConfigDataSource DataSource { get; set; }

		/// <summary>
		/// Gets or sets the export source.
		/// </summary>
		/// <value>
		/// The export source.
		/// </value>
		[DataMember(Name = "exportSource")]
		public UuxConfigExportSource ExportSource { get; set; }
		
		/// <summary>
		/// Gets or sets reporting hosts.
		/// </summary>
		/// <value>
		/// Reporting hosts.
		/// </value>
		[DataMember(Name = "reportingHosts")]
		public UuxConfigReportingHosts ReportingHosts { get; set; }

		/// <summary>
		/// Gets or sets the user data profile model configuration
		/// </summary>
		/// <value>
		/// The user data profile model configuration.
		/// </value>
		[DataMember(Name = "profile")]
		public UuxConfigProfile Profile { get; set; }

		/// <summary>
		/// Gets or sets integration configuration.
		/// </summary>
		/// <value>
		/// Integration configuration.
		/// </value>
		[DataMember(Name = "integration")]
		public UuxConfigIntegration Integration { get; set; }

		/// <summary>
		/// Gets or sets a value telling the client whether the installation is uux only. It is sent
		/// under the JSON name "uuxOnlyInstallation", so renaming the property does not change the
		/// payload, but changing the Name breaks clients that read that key. DataMember emits
		/// default values unless EmitDefaultValue is set to false, so false is still written out.
		/// DataContractSerializer does not run property initializers when it deserializes, but a
		/// missing member still comes back as false, the default for bool.
		/// </summary>
		[DataMember(Name = "uuxOnlyInstallation")]
		public bool UuxOnlyInstallation { get; set; } = false;
	}
}
