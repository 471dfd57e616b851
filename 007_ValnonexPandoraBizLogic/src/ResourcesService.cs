/*
 * Lists image subfolders and image files, either under a configured image root or under a request
 * path that passes a prefix whitelist. Both public methods resolve a root through MapPath and then
 * GetFolderPath, which falls back to the root image folder when no acceptable path was given. An
 * empty root string means there is nothing to show, so an empty array is returned. GetFolderImages
 * also checks that the requested subfolder resolves inside that root before reading it. The root
 * image folder is computed once and kept in a static field shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.WebApi.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    public class ResourcesService : IResourcesService
    {
        readonly IConfigurationProvider _configurationProvider;
        private IRequestPropertiesProvider _requestPropertiesProvider;
        /// <summary>
        /// Null means not yet resolved; an empty string means resolution failed, and that result is
        /// kept as well, so the lookup is not retried.
        /// </summary>
        static string _imageFolder;

        public ResourcesService(IConfigurationProvider configurationProvider, IRequestPropertiesProvider requestPropertiesProvider)
        {
            _configurationProvider = configurationProvider;
            _requestPropertiesProvider = requestPropertiesProvider;
        }

        public FolderInfo[] GetImagesFolders(string path = null)
        {
            var rootFolder = GetFolderPath(MapPath(path));
            // GetFolderPath returns an empty string for a missing or unresolvable folder, which is
            // reported as no folders.
            return rootFolder.Length == 0 ? Array.Empty<FolderInfo>() : GetFolderRecursively(rootFolder);
        }

        public ResourceInfo[] GetFolderImages(string folder, string path = null)
        {
            var rootFolder = GetFolderPath(MapPath(path));
            if (rootFolder.Length == 0)
                return Array.Empty<ResourceInfo>();

            folder = folder?.Trim().Replace("\\", "/") ?? "";
            var folderPath = Path.Combine(rootFolder, folder);
            // The "./" test also catches "../". For example, root C:\Img with folder "a/../../x"
            // is rejected before any path resolution.
            if (folder.IndexOf("./", StringComparison.Ordinal) > -1 || !IsWithinFolder(rootFolder, folderPath) || !Directory.Exists(folderPath))
            {
                throw new ArgumentException("Wrong specified folder");
            }

            var dir = new DirectoryInfo(folderPath);
            var allowedExtensions = new[] { ".jpg", ".bmp", ".jpeg", ".gif", ".png", ".tiff", ".tif", ".svg", ".ico" };
            return dir.GetFiles()
                .Where(f => allowedExtensions.Contains(f.Extension.ToLower()))
                .Select(f => new ResourceInfo { Name = f.Name, Size = f.Length }).ToArray();
        }

        static bool IsWithinFolder(string baseFolder, string path)
        {
            // Both paths get a trailing separator so a sibling such as C:\Images2 does not count
            // as being inside C:\Images.
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private string MapPath(string virtualPath)
        {
            var whiteList = new List<string> { "/sps/", "/wm/", "\\sps\\", "\\wm\\" };
            // The path must be non-empty, contain no "..", and start case-insensitively with one
            // of the prefixes. For example, "/SPS/Images" matches "/sps/", while "/other/x" yields
            // null, which makes GetFolderPath use the root image folder.
            return !string.IsNullOrEmpty(virtualPath) && !virtualPath.Contains("..") && whiteList.Exists(x => virtualPath.ToLower().StartsWith(x)) ? _requestPropertiesProvider.GetMapPath(virtualPath) : null;
        }

        static FolderInfo[] GetFolderRecursively(string folder)
        {
            var dir = new DirectoryInfo(folder);
            var dirs = dir.GetDirectories();
            if (dirs.Length == 0)
                return Array.Empty<FolderInfo>();

            // DirectoryInfo.FullName is absolute, so Path.Combine returns it unchanged. Recursion
            // stops at folders without subfolders, which get an empty array.
            return dirs.Select(f => new FolderInfo { Name = f.Name, SubFolders = GetFolderRecursively(Path.Combine(folder, f.FullName)) }).ToArray();
        }

        string GetRootImageFolder()
        {
            if (_imageFolder == null)
            {
                var folder = _configurationProvider["Valnonex.General-imageFolder"];
                if (string.IsNullOrEmpty(folder))
                {
                    var path = _configurationProvider["Valnonex.ServiceLayer-webApplicationPath"];
                    if (!string.IsNullOrEmpty(path))
                    {
                        // Without an explicit setting, the default is the WM\Images folder beside
                        // the web application path.
                        folder = Path.Combine(path, "..", "WM", "Images");
                    }
                }
                else
                {
                    //is it absolute path
                    if (!Regex.IsMatch(folder, @"^\w+:\\", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    {
                        folder = Path.Combine(Directory.GetCurrentDirectory(), folder);
                    }
                }

                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    _imageFolder = folder;
                }
                else
                {
                    _imageFolder = "";
                    LogFactory.GetLogger().Error("Default Folder for Images is not found.", Array.Empty<object>());
                }
            }

            return _imageFolder;
        }

        string GetFolderPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return GetRootImageFolder();
            }

            // An explicitly mapped path that does not exist gives an empty string rather than
            // falling back to the root image folder.
            return Directory.Exists(path) ? path : "";
        }
    }
}
