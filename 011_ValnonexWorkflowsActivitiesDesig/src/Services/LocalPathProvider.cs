/*
 * Supplies the ILocalPathProvider for the designer. It uses the instance registered with the
 * service locator when one resolves, and otherwise a fallback rooted in the user's local
 * application data folder. The choice is made on first access and kept in a static field.
 */
using System;
using System.IO;
using CommonServiceLocator;
using Valnonex.Services.Client.ResourceManagement;

namespace Valnonex.Workflows.Activities.Design.Services
{
	public static class LocalPathProvider
	{
		private static ILocalPathProvider _instance;
		public static ILocalPathProvider Instance
		{
			get
			{
				if (_instance == null)
				{
					// Any locator failure, including no locator being set up, is ignored so that
					// the fallback below is used.
					try
					{
						_instance = ServiceLocator.Current.GetInstance<ILocalPathProvider>();
					}
					catch
					{
					}

					if (_instance == null)
					{
						_instance = new TemporaryStoragePathProvider();
					}
				}

				return _instance;
			}
		}

		private class TemporaryStoragePathProvider : ILocalPathProvider
		{
			private readonly string _binFolder;
			private readonly string _imagesFolder;

			public TemporaryStoragePathProvider()
			{
				string root = Path.Combine(
										 Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
										 @"WFDesignerStorage");

				_binFolder = Path.Combine(root, "bin");
				_imagesFolder = Path.Combine(root, "Images");
			}

			public string GetImageLocalPath(string relativePath)
			{
				// A null or empty path returns the images folder itself. For example, "a.png"
				// gives <LocalAppData>\WFDesignerStorage\Images\a.png.
				return string.IsNullOrEmpty(relativePath)
					? _imagesFolder
					: Path.Combine(_imagesFolder, relativePath);
			}

			public string GetAssemblyLocalPath(string relativePath)
			{
				return string.IsNullOrEmpty(relativePath)
				   ? _binFolder
				   : Path.Combine(_binFolder, relativePath);
			}

			public string GetConfigLocalPath(string relativePath)
			{
				// Config paths come back as given, not rooted in the storage folder, and null
				// becomes an empty string.
				return string.IsNullOrEmpty(relativePath)
					? string.Empty
					: relativePath;
			}
		}
	}
}
