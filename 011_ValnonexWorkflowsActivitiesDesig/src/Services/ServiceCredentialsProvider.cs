/*
 * Provides service credentials kept as XML in a file under the user's local application data
 * folder. The Instance getter reloads that file on every access. When the file can't be read, it
 * writes and returns a default with empty credentials. UpdateCredentials refreshes an existing
 * object from the file and returns whether the file was read.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Valnonex.Services.Client;

namespace Valnonex.Workflows.Activities.Design.Services
{
	public class ServiceCredentialsProvider : ICredentialsProvider
	{
		public ServiceCredentialsProvider()
		{
			// Defaults are localhost and Jwt. XmlSerializer in Load also builds objects through
			// this public parameterless constructor before it applies the saved values.
			this.ServerName = "localhost";
			this.AuthenticationType = AuthenticationType.Jwt;
		}

		public static ICredentialsProvider Instance
		{
			get
			{
				// No caching: each access reads the file again and returns a new object.
				ServiceCredentialsProvider provider = Load();
				if (provider == null)
				{
					provider = new ServiceCredentialsProvider();
					provider.Password = String.Empty;
					provider.ServiceIdentity = string.Empty;
					provider.UserName = String.Empty;
					provider.Save();

					return provider;
				}
				return provider;
			}

		}

		public AuthenticationType AuthenticationType { get; set; }

		public String Password { get; set; }
		public string JwtToken { get; set; }
		public bool UseHttps { get; set; }
		public String ServerName { get; set; }

		public String ServiceIdentity { get; set; }

		public Boolean UpdateCredentials(Exception ex)
		{
			ServiceCredentialsProvider provider = Load();

			if (provider != null)
			{
				this.AuthenticationType = provider.AuthenticationType;
				this.Password = provider.Password;
				this.ServerName = provider.ServerName;
				this.ServiceIdentity = provider.ServiceIdentity;
				// Only these five values are copied from the file, so JwtToken and UseHttps keep
				// their current values.
				this.UserName = provider.UserName;

				return true;
			}
			else
			{
				return false;
			}
		}

		public String UserName { get; set; }

		private static ServiceCredentialsProvider Load()
		{
			// Any failure, such as a missing file or bad XML, gives null, which callers treat as
			// no saved credentials.
			try
			{
				var sz = new XmlSerializer(typeof(ServiceCredentialsProvider));
				using (var fs = new FileStream(ConfigurationPath, FileMode.Open))
				{
					return (ServiceCredentialsProvider)sz.Deserialize(fs);
				}
			}
			catch
			{
			}

			return null;

		}

		private void Save()
		{
			// Write errors are ignored, so Instance still returns the in-memory default when the
			// folder or file can't be written.
			try
			{
				FileInfo fi = new FileInfo(ConfigurationPath);
				if (!fi.Directory.Exists)
				{
					fi.Directory.Create();
				}

				var sz = new XmlSerializer(typeof(ServiceCredentialsProvider));
				var sw = new StreamWriter(ConfigurationPath);
				sz.Serialize(sw, this);
				sw.Close();
			}
			catch
			{

			}
		}

		private static string ConfigurationPath
		{
			get
			{
				return Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					@"SPS\ServiceCredentialsProvider.dat");
			}
		}
	}
}
