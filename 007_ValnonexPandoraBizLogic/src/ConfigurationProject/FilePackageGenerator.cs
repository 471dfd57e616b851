/*
 * Gathers files into a configuration project archive through IArchiveCreator.AddToArchive, using
 * archive-relative paths. It handles four kinds of input: assemblies from the bin, service bin,
 * service repository or package directories, together with their config, runtime subfolder and
 * satellite resource files; user files chosen by folder-relative wildcard patterns; and whole
 * workspace folders. All disk paths resolve against _rootDir, the parent of the current working
 * directory. For pattern files, IsConfigProjectFilePathValid builds the pattern, GetFilesByMask
 * walks the tree through SearchByPattern while skipping forbidden directories and unsafe names,
 * and PackFiles stores each match under "Files".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.InfoUtils;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
	public class FilePackageGenerator : IFilePackageGenerator
	{
		private readonly IAssemblyHelper _assemblyHelper;
		private readonly ILog _logger;
		private readonly IConfigurationProvider _configurationProvider;
		private readonly IEnumerationProvider _enumProvider;
		private readonly string _logPrefix;
		private readonly string _rootDir;
		/// <summary>
		/// Culture names used to recognize satellite resource folders; the list is built once per
		/// process, on the first localized pack.
		/// </summary>
		private static readonly Lazy<string[]> CultureCodes = new Lazy<string[]>(() =>
			CultureInfo.GetCultures(CultureTypes.AllCultures).Select(c => c.Name).ToArray());
		/// <summary>
		/// Top-level directory names relative to _rootDir. IsInForbiddenDirectory compares them
		/// case-insensitively as whole names or as prefixes followed by a backslash.
		/// </summary>
		private readonly List<string> _forbiddenFileDirectories;
		/// <summary>
		/// Exceptions inside forbidden directories: WM is forbidden, but paths under WM\Images
		/// still pass.
		/// </summary>
		private readonly List<string> _allowedSubDirectories;

		public FilePackageGenerator(IAssemblyHelper assemblyHelper, ILog logger, IConfigurationProvider configurationProvider,IEnumerationProvider enumProvider)
		{
			_assemblyHelper = assemblyHelper;
			_logger = logger;
			_configurationProvider = configurationProvider;
			_enumProvider = enumProvider;
			_logPrefix = "FilePackageGenerator";

			_rootDir = Directory.GetCurrentDirectory();
			// The trailing separator is stripped so that GetDirectoryName returns the parent
			// instead of the same folder. For example, "C:\App\bin\" becomes "C:\App\bin" and then
			// "C:\App". A drive root has no parent, which leaves "".
			if (_rootDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
			    _rootDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				_rootDir = _rootDir.Substring(0, _rootDir.Length - 1);
			}
			_rootDir = Path.GetDirectoryName(_rootDir) ?? "";

			_forbiddenFileDirectories = new List<string>
			{
				_assemblyHelper.BinDir,
				_assemblyHelper.ServiceRepositoryDir,
				"svc",
				"WM",
				"Messages",
				"Certificates",
				"Logs"
			};

			_allowedSubDirectories = new List<string>
			{
				@"WM\Images"
			};
		}

		public Dictionary<int, string> GetFileFolders()
		{
			var folders = new Dictionary<int, string>();

			// Maps each row's int Value to its DisplayString; a repeated Value overwrites the
			// earlier name.
			var enumeration = _enumProvider.GetEnumeration("PDRConfigurationProjectPickupFilesFolders", true);
			foreach (DataRow row in enumeration.Rows)
			{
				var value = (int)row["Value"];
				var name = row["DisplayString"].ToString();
				folders[value] = name;
			}

			return folders;
		}

		public bool PackAssembly(IArchiveCreator archiveCreator, ConfigurationProjectAssembly packageAssembly, bool includeLocalization = true, bool includeConfig = true, Guid? packageId = null)
		{
			var name = packageAssembly?.AssemblyFileName;
			// An empty name or one without a .dll extension (case-insensitive) fails before any
			// disk access.
			if (!IsAssemblyPathSafe(name))
			{
				return false;
			}

			var hasFailures = false;
			
			if (packageAssembly.DeployToBin)
			{
				// Writing the call before "|| hasFailures" makes every selected target get packed
				// even after an earlier one failed. A name that contains a directory part fails
				// each target through PackAssemblySafe.
				hasFailures = !PackAssemblySafe(archiveCreator, name, _assemblyHelper.BinDir, includeLocalization, includeConfig) || hasFailures;
			}

			if (packageAssembly.DeployToSvcBin)
			{
				hasFailures = !PackAssemblySafe(archiveCreator, name, _assemblyHelper.SvcDir, includeLocalization, includeConfig) || hasFailures;
			}

			if (packageAssembly.DeployToServiceRepository)
			{
				hasFailures = !PackAssemblySafe(archiveCreator, name, _assemblyHelper.ServiceRepositoryDir, includeLocalization, includeConfig) || hasFailures;
			}
			
			if (packageId != null && string.IsNullOrEmpty(Path.GetDirectoryName(name)))
			{
				// The package directory copy is packed with custom placement and runtime
				// subfolders. Its result does not change the return value.
				PackAssembly(archiveCreator, name, _assemblyHelper.PackageDir(packageId.Value), includeLocalization, includeConfig, true, true);
			}

			return !hasFailures;
		}

		/// <summary>
		/// Checks run in order: both parts non-empty, not rooted, no ".." segment, not in a
		/// forbidden directory. The empty check never throws; the others throw only when
		/// throwException is set. For example, folder "Files" with path "../x" becomes
		/// "Files\..\x", which contains "\..\" and is rejected.
		/// </summary>
		public bool IsConfigProjectFilePathValid(string fileFolder, string filePath, out string errorMessage, out string normalizedFilePath, bool throwException = false)
		{
			normalizedFilePath = null;

			// validate `fileFolder` and `filePath`
			if (string.IsNullOrEmpty(fileFolder) || string.IsNullOrEmpty(filePath) || fileFolder.Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length == 0)
			{
				errorMessage = $"File Folder and (''{fileFolder}'') and File Path (''{filePath}'') can''t be empty.";
				return false;
			}

			// Forward slashes become backslashes so the rooted, ".." and forbidden checks below
			// only have to handle "\".
			fileFolder = fileFolder.Replace("/", "\\");
			filePath = filePath.Replace("/", "\\");

			if (Path.IsPathRooted(fileFolder) || Path.IsPathRooted(filePath))
			{
				errorMessage = $"File Folder and (''{fileFolder}'') and File Path (''{filePath}'') can''t be rooted and should be relative.";
				if (throwException)
				{
					throw new PandoraException(
						true,
						"Files.PathShouldBeRelative",
						errorMessage,
						fileFolder,
						filePath
					);
				}
				return false;
			}

			// This combined path is also the wildcard pattern that PackFiles hands to
			// GetFilesByMask.
			normalizedFilePath = Path.Combine(fileFolder, filePath);

			if (normalizedFilePath.StartsWith(@"..\") || normalizedFilePath.Contains(@"\..\"))
			{
				errorMessage = $"Incorrect file path ''{normalizedFilePath}'': parent folder path parts (''..'') are not allowed.";
				if (throwException)
				{
					throw new PandoraException(
						true, 
						"Files.PathParentNoAllowed", 
						errorMessage,
						normalizedFilePath
					);
				}
				return false;
			}

			if (IsInForbiddenDirectory(normalizedFilePath, out var bad))
			{
				errorMessage = $"File path ''{normalizedFilePath}'' is not allowed: ''{bad}'' is forbidden for Configuration Project files export.";
				if (throwException)
				{
					throw new PandoraException(
						true, 
						"Files.PathFolderForbiddenForExport",
						errorMessage,
						normalizedFilePath,
						bad
					);
				}
				return false;
			}

			errorMessage = string.Empty;
			return true;
		}

		private bool IsInForbiddenDirectory(string filePath, out string directory)
		{
			// Normalizes before comparing: drops a leading ".\", lowercases, and collapses
			// repeated separators. For example, "WM\\Images\a.png" becomes "wm\images\a.png",
			// which matches forbidden "WM" but also allowed "WM\Images", so it is not reported.
			// The first forbidden entry without an allowed exception is the one returned.
			if (filePath.StartsWith(@".\"))
			{
				filePath = filePath.Substring(2, filePath.Length - 2);
			}
			filePath = string.Join("\\", filePath.ToLower().Split("\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

			foreach (var forbiddenDir in _forbiddenFileDirectories)
			{
				if (filePath.StartsWith(forbiddenDir + "\\", StringComparison.OrdinalIgnoreCase) ||
				    filePath.Equals(forbiddenDir, StringComparison.OrdinalIgnoreCase))
				{
					bool isAllowed = false;
					foreach (var allowedDir in _allowedSubDirectories)
					{
						if (filePath.StartsWith(allowedDir + "\\", StringComparison.OrdinalIgnoreCase) ||
						    filePath.Equals(allowedDir, StringComparison.OrdinalIgnoreCase))
						{
							isAllowed = true;
						}
					}

					if (!isAllowed)
					{
						directory = forbiddenDir;
						return true;
					}
				}
			}

			directory = null;
			return false;
		}

		public Dictionary<string, string> GetFilesByMask(string pattern)
		{
			var results = new Dictionary<string, string>();

			// The pattern is split on both slash kinds, and its first part is taken literally as a
			// folder under _rootDir. For "Files\img\*.png", the search starts in root\Files; level
			// 1 matches subdirectories named "img", and level 2 matches files "*.png". A one-part
			// pattern finds nothing, because the level check below returns at once.
			var paternParts = pattern.Split("\\/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			SearchByPattern(_rootDir, Path.Combine(_rootDir, paternParts[0]), paternParts, 1, results);

			return results;
		}

		private void SearchByPattern(string baseDir, string directory, string[] patternParts, int level, Dictionary<string, string> results)
		{
			if (!Directory.Exists(directory) || patternParts == null || patternParts.Length <= level)
			{
				return;
			}

			var relPath = GetFileRelativePath(baseDir, directory);
			// A forbidden directory is still entered if extending it with the pattern parts
			// reaches a path that is not forbidden, as an allowed subdirectory would. Only when
			// every extension stays forbidden is the branch logged and skipped.
			if (IsInForbiddenDirectory(relPath, out var bad))
			{
				var canBeEnumerable = true;
				var fullRelativePath = relPath;
				for(var i = 1; i < patternParts.Length; i++)
				{
					var part = patternParts[i];
					fullRelativePath = fullRelativePath + Path.DirectorySeparatorChar + part;

					// check if any more allowed directories in pattern
					var isForbidden = IsInForbiddenDirectory(fullRelativePath, out _);
					if (!isForbidden)
					{
						canBeEnumerable = false;
						break;
					}
				}
				if (canBeEnumerable)
				{
					_logger.Warning($"{_logPrefix}: skipping files export from directory '{relPath}' as it belongs to directory which is forbidden for export ('{bad}')");
					return;
				}
			}


			var searchOption = SearchOption.TopDirectoryOnly;

			var currentPattern = patternParts[level];
			// "**" switches to a recursive search. If it is the last part, it matches all files;
			// otherwise it takes the next part as the name pattern. For "Files\**\*.txt", level 1
			// turns into a recursive file search for "*.txt".
			if (currentPattern == "**")
			{
				searchOption = SearchOption.AllDirectories;

				if (level == patternParts.Length - 1)
				{
					currentPattern = "*";
				}
				else
				{
					level++;
					currentPattern = patternParts[level];
				}
			}

			if (level == patternParts.Length - 1)
			{
				var files = Directory.GetFiles(directory, currentPattern, searchOption);
				foreach (var f in files)
				{
					// Results are keyed by absolute path, so overlapping matches are stored once;
					// the value is the path relative to _rootDir.
					if (results.ContainsKey(f) || !IsFileSafeForExport(f))
					{
						continue;
					}

					relPath = GetFileRelativePath(baseDir, f);

					results.Add(f, relPath);
				}
			}
			else
			{
				// Every matching subdirectory, found recursively after "**", continues the walk at
				// the next pattern level.
				var subDirectories = Directory.GetDirectories(directory, currentPattern, searchOption);
				foreach (var d in subDirectories)
				{
					SearchByPattern(baseDir, d, patternParts, level + 1, results);
				}
			}
		}

		private static readonly HashSet<string> UnsafeFiles = new HashSet<string>(
			new string[] 
			{
				".config",
				"connectionstrings.xml"
			},
			StringComparer.OrdinalIgnoreCase
		);

		private bool IsFileSafeForExport(string filePath)
		{
			// The whole lowercased file name is compared against the set; extensions are not
			// parsed.
			if (UnsafeFiles.Contains(Path.GetFileName(filePath).ToLower()))
				return false;
			return true;
		}

		public void PackFiles(IArchiveCreator archiveCreator, ConfigurationProjectFile[] files)
		{
			if (files == null || files.Length == 0)
			{
				return;
			}

			// Each file's FileFolder must be a key in this enumeration, or the dictionary indexer
			// throws.
			var fileFolders = GetFileFolders();

			foreach (var file in files)
			{
				// Invalid paths are logged and skipped rather than thrown, because throwException
				// keeps its default of false.
				if (!IsConfigProjectFilePathValid(fileFolders[file.FileFolder], file.FilePath, out var message, out var resultPattern))
				{
					_logger.Warning($"{_logPrefix}: Export: {message}.");
					continue;
				}

				var fileList = GetFilesByMask(resultPattern);
				if (fileList.Count == 0)
				{
					_logger.Info($"{_logPrefix}: No files found by Configuration Project file path pattern '{resultPattern}'.");
					continue;
				}

				foreach (var f in fileList)
				{
					if (!IsFileSafeForExport(f.Key))
					{
						continue;
					}

					if (IsInForbiddenDirectory(f.Value, out var bad))
					{
						continue;
					}

					try
					{
						// Opening with ReadWrite and Delete sharing lets files that other
						// processes hold open still be read. A read failure is logged and only
						// that file is skipped.
						using (var sourceStream = new FileStream(f.Key, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
						{
							archiveCreator.AddToArchive(Path.Combine("Files", f.Value), sourceStream);
						}
					}
					catch (Exception ex)
					{
						_logger.Error($"{_logPrefix}: Failed to read file '{f.Key}': {ex.Message}");
						continue;
					}
				}
			}
		}

		public void PackWorkSpaces(IArchiveCreator archiveCreator, string[] uuxWorkSpaces)
		{
			var webPath = _configurationProvider["Valnonex.ServiceLayer-webApplicationPath"];
			if (string.IsNullOrEmpty(webPath))
			{
				_logger.Error($"{_logPrefix}: Configuration item `Valnonex.ServiceLayer-webApplicationPath` not set");
				return;
			}

			var spaceRoot = Path.Combine(webPath, "workspaces");
			foreach (var space in uuxWorkSpaces)
			{
				// A workspace name must be a single folder name: not rooted, with no slash of
				// either kind, and not made only of dots, which rules out "." and "..".
				if (Path.IsPathRooted(space) || space.Contains(@"\") || space.Contains("/") || space.Trim('.').Length == 0)
				{
					_logger.Warning($"{_logPrefix}: skipping wrong WorkSpace name ('{space}').");
					continue;
				}

				var workSpacePath = Path.Combine(spaceRoot, space);
				if (!Directory.Exists(workSpacePath))
				{
					_logger.Error($"{_logPrefix}: Workspace '{space}' directory not found.");
					continue;
				}

				var files = Directory.GetFiles(workSpacePath, "*", SearchOption.AllDirectories);
				foreach (var file in files)
				{
					using (var sourceStream = new FileStream(file, FileMode.Open, FileAccess.Read))
					{
						// Archive paths are taken relative to _rootDir, not to the workspace
						// folder.
						archiveCreator.AddToArchive(Path.Combine("Files", GetFileRelativePath(_rootDir, file)), sourceStream);
					}
				}
			}
		}

		/// <summary>
		/// Uses Uri.MakeRelativeUri and then unescapes the result. For example, base "C:\App" and
		/// file "C:\App\Files\a b.txt" give "Files/a%20b.txt", which becomes "Files/a b.txt" and,
		/// for file URIs, "Files\a b.txt".
		/// </summary>
		private static string GetFileRelativePath(string baseDir, string filePath)
		{
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
			    baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				baseDir = baseDir + Path.DirectorySeparatorChar;
			}

			var uri = new Uri(baseDir);
			var uri2 = new Uri(filePath);
			var relative = uri.MakeRelativeUri(uri2);
			var result = Uri.UnescapeDataString(relative.ToString());

			// Uri.UnescapeDataString is using AltDirectorySeparatorChar for directory separator instead
			// of DirectorySeparatorChar. This is probably not suitable behavior, so replacing AltDirectorySeparatorChar
			// into DirectorySeparatorChar
			if (string.Equals(uri2.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
			{
				result = result.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
			}

			return result;
		}

		private bool PackAssemblySafe(IArchiveCreator archiveCreator, string asmFileName, string directory, bool includeLocalization, bool includeConfig)
		{
			// Only bare file names are packed here; a name that contains a directory returns false
			// without touching the disk.
			return string.IsNullOrEmpty(Path.GetDirectoryName(asmFileName)) &&
			       PackAssembly(archiveCreator, asmFileName, directory, includeLocalization, includeConfig);
		}

		/// <summary>
		/// With custom set, the assembly lands at Assemblies\&lt;name&gt; instead of
		/// Assemblies\&lt;directory&gt;\&lt;name&gt;. The satellite resources follow the same
		/// placement.
		/// </summary>
		private bool PackAssembly(IArchiveCreator archiveCreator, string asmFileName, string directory, bool includeLocalization, bool includeConfig, bool custom = false, bool includeRuntime = false)
		{
			var packagePath = Path.Combine(_rootDir, directory);

			var asmPath = Path.Combine(packagePath, asmFileName);
			// If the main assembly is missing, nothing is added and the result is false.
			if (!File.Exists(asmPath))
			{
				return false;
			}

			var assemblyDir = custom ? string.Empty : directory;
			using (var sourceStream = new FileStream(asmPath, FileMode.Open, FileAccess.Read))
			{
				archiveCreator.AddToArchive(Path.Combine("Assemblies", assemblyDir, asmFileName), sourceStream);
			}

			if (includeConfig)
			{
				// The config name keeps the full assembly name, so "X.dll" looks for
				// "X.dll.config".
				var asmConfigName = asmFileName + ".config";
				var asmConfigPath = Path.Combine(packagePath, asmConfigName);
				if (File.Exists(asmConfigPath))
				{
					if (IsFileSafeForExport(asmConfigPath))
					{
						using (var sourceStream = new FileStream(asmConfigPath, FileMode.Open, FileAccess.Read))
						{
							archiveCreator.AddToArchive(Path.Combine("Assemblies", assemblyDir, asmConfigName), sourceStream);
						}
					}
				}
			}

			if (includeRuntime)
			{
				// Check for subfolders (net27, net451, etc.) for the assembly and for *.dll.host.config and *.deps.json
				var subFolders = Directory.GetDirectories(packagePath);
				foreach (var sf in subFolders)
				{
					var subFolderName = Path.GetFileName(sf);

					var asmRuntimeNameWithoutExt = Path.GetFileNameWithoutExtension(asmFileName);
					var files = new[] { ".dll", ".dll.host.config", ".deps.json" };
					foreach (var extension in files)
					{
						var currentAsmRuntimeName = asmRuntimeNameWithoutExt + extension;

						var asmPathRuntimeFile = Path.Combine(sf, currentAsmRuntimeName);
						if (File.Exists(asmPathRuntimeFile))
						{
							using (var sourceStream = new FileStream(asmPathRuntimeFile, FileMode.Open, FileAccess.Read))
							{
								archiveCreator.AddToArchive(Path.Combine("Assemblies", subFolderName, currentAsmRuntimeName), sourceStream);
							}
						}
						else
						{
							// Runtime subfolder is missing .dll
							if (extension == files[0])
							{
								continue;
							}
						}
						
					}
				}
			}

			if (!includeLocalization)
			{
				return true;
			}

			// Only subfolders named after a culture are considered. Each one prefers
			// X.resources.dll and falls back to a file named X.dll. For directory "bin",
			// "de\X.resources.dll" goes to "Assemblies\bin\de\X.resources.dll".
			var localizationAsmName = Path.GetFileNameWithoutExtension(asmFileName) + ".resources.dll";
			var localizationSubFolders = Directory.GetDirectories(packagePath);
			foreach (var sf in localizationSubFolders)
			{
				var resDirName = Path.GetFileName(sf);
				if (CultureCodes.Value.All(c => !c.Equals(resDirName, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}

				var asmLocalizatioinPath = Path.Combine(sf, localizationAsmName);
				var directoryName = Path.Combine(assemblyDir, resDirName, localizationAsmName);
				if (!File.Exists(asmLocalizatioinPath))
				{
					asmLocalizatioinPath = Path.Combine(sf, asmFileName);
					directoryName = Path.Combine(assemblyDir, resDirName, asmFileName);
				}

				if (!File.Exists(asmLocalizatioinPath))
				{
					continue;
				}
				using (var sourceStream = new FileStream(asmLocalizatioinPath, FileMode.Open, FileAccess.Read))
				{
					archiveCreator.AddToArchive(Path.Combine("Assemblies", directoryName), sourceStream);
				}
			}

			return true;
		}

		private static bool IsAssemblyPathSafe(string assemblyPath)
		{
			// Accepts only non-empty names that end in ".dll", compared case-insensitively.
			return !string.IsNullOrEmpty(assemblyPath) &&
			       Path.GetExtension(assemblyPath).Equals(".dll", StringComparison.OrdinalIgnoreCase);
		}
	}
}
