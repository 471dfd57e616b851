/*
 * Collects static Windows file helpers: a search that turns a flat Directory.GetFiles listing into
 * a folder tree, registry reads and writes for file-type associations and install paths,
 * byte-order-mark encoding detection, relative-path trimming, a single-image PNG-in-ICO writer,
 * and thin wrappers over System.IO.File. The association lookup goes through the AssocQueryString
 * P/Invoke, which FileExtentionInfo calls twice, first to size its buffer and then to fill it.
 * Many helpers catch every exception and report it through GenericResult or a null return, so
 * callers check the result instead of wrapping calls in try blocks. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.Win32;

namespace Valnonex.CUSTUtility.Core
{
    public static class FileUtils
    {
        #region Links
        //https://pinvoke.net/default.aspx/shlwapi/AssocQueryString.html

        #region AssocQueryString
        [DllImport("Shlwapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In][Out] ref uint pcchOut);
        #endregion
        #region AssocF
        /// <summary>
        /// AssocF values are bit flags passed as the first AssocQueryString argument.
        /// Init_ByExeName and Open_ByExeName share 0x2, so the two cannot be told apart in a
        /// combined value.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
        }
        #endregion
        #region AssocStr
        /// <summary>
        /// AssocStr selects which association string AssocQueryString returns. Command is pinned to
        /// 1 and the later members count up from it (Executable = 2, FriendlyDocName = 3 and so
        /// on), so the order of the members must not change.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
        }
        #endregion
        #endregion

        #region Search

        /// <summary>
        /// Base of the result tree built by Search. Name holds a single path segment, not a full
        /// path.
        /// </summary>
        public abstract class FileSystemItem
        {
            public string Name { get; internal set; }
            public Folder ParentFolder { get; internal set; }
        }

        /// <summary>
        /// Subfolders and Files return fresh array copies, so callers cannot change the tree
        /// through them. Search fills the internal lists directly.
        /// </summary>
        public abstract class FileSystemItemContainer : FileSystemItem
        {
            public Folder[] Subfolders => _subfolders.ToArray();
            public File[] Files => _files.ToArray();

            internal List<Folder> _subfolders = new List<Folder>();
            internal List<File> _files = new List<File>();
        }

        public class Folder : FileSystemItemContainer
        {
        }

        public class File : FileSystemItem
        {
            public string FullPath { get; internal set; }
        }

        /// <summary>
        /// Root of a Search result: it carries the absolute RootPath and the top-level folders and
        /// files found under it.
        /// </summary>
        public class SearchResult : FileSystemItemContainer
        {
            public string RootPath { get; internal set; }
        }

        /// <summary>
        /// Returns null when rootPath is not an existing directory. Otherwise every matching file
        /// is placed in the tree at the position of its relative path. Folders are created the
        /// first time a segment is seen and reused afterwards by an exact, case-sensitive name
        /// match. Folders that hold no matching file do not appear.
        /// </summary>
        public static SearchResult Search(string rootPath, string searchPattern, SearchOption searchOption)
        {
            if (!Directory.Exists(rootPath)) return null;
            DirectoryInfo di = new DirectoryInfo(rootPath);

            // DirectoryInfo.FullName turns a relative or unnormalised rootPath into absolute form.
            // GetFiles is then given that same string, so every returned path starts with it,
            // which the prefix cut further down relies on.
            var result = new SearchResult { RootPath = di.FullName };
            string[] dirs = Directory.GetFiles(result.RootPath, searchPattern, searchOption);
            // index is a scratch root. Its children are copied into result at the end, so result
            // itself stands for the root folder.
            var index = new Folder();
            foreach (string filePath in dirs)
            {
                var file = new File
                {
                    Name = Path.GetFileName(filePath),
                    FullPath = filePath
                };
                // Example: RootPath C:\r and file C:\r\a\b\x.txt leave \a\b\x.txt, which is
                // trimmed to a\b\x.txt and split into [a, b, x.txt]. Every element but the last is
                // a folder name.
                string[] pathElements = filePath.Substring(result.RootPath.Length).TrimStart('\\').Split('\\');
                var folder = index;
                // Walks down one level per folder segment, creating any missing folder. A file
                // directly in the root has a single element and skips the loop.
                for (int i = 0; i < pathElements.Length - 1; i++)
                {
                    var pathElement = pathElements[i];
                    Folder nextFolder = folder._subfolders.FirstOrDefault(a => string.Equals(a.Name, pathElement, StringComparison.Ordinal));
                    if (nextFolder == null)
                    {
                        nextFolder = new Folder { Name = pathElement };
                        folder._subfolders.Add(nextFolder);
                    }
                    folder = nextFolder;
                }
                folder._files.Add(new File { Name = pathElements.Last() });
            }
            result._subfolders.AddRange(index._subfolders);
            result._files.AddRange(index._files);

            return result;
        }

        #endregion

        /// <summary>
        /// Writes file-type association keys under HKEY_CLASSES_ROOT. Each extension key gets
        /// classroot as its default value. The classroot key gets the display name, an empty
        /// AlwaysShowExt value, an optional DefaultIcon and an optional open command. Any
        /// exception, including one from a write partway through, is returned as a failed
        /// GenericResult, and keys written before it stay in place.
        /// </summary>
        public static GenericResult RegisterExtensions(string classroot, string name, string iconFile, string appFile, bool registerApp, params string[] extensions)
        {
            try
            {
                RegistryKey key, key2;
                // A path counts only when it is non-blank and the file exists at this moment. A
                // missing file silently drops the icon or the command instead of failing the call.
                bool hasIcon = !string.IsNullOrWhiteSpace(iconFile) && System.IO.File.Exists(iconFile);
                bool hasApp = !string.IsNullOrWhiteSpace(appFile) && System.IO.File.Exists(appFile);

                // create extension links
                foreach (string ext in extensions)
                {
                    // create HKEY_CLASSES_ROOT\.cust links to myapp
                    key = Registry.ClassesRoot.CreateSubKey(ext, RegistryKeyPermissionCheck.ReadWriteSubTree);

                    // change default value in this registry
                    key.SetValue("", classroot, RegistryValueKind.String);

                    // close registry key
                    key.Close();
                }

                // create HKEY_CLASSES_ROOT\myapp\DefaultIcon with link to iconFile
                key = Registry.ClassesRoot.CreateSubKey(classroot, RegistryKeyPermissionCheck.ReadWriteSubTree);
                key.SetValue("", name, RegistryValueKind.String);
                key.SetValue("AlwaysShowExt", "", RegistryValueKind.String);
                // The icon falls back to appFile when no icon file exists, so an application path
                // alone still produces a DefaultIcon entry.
                if (hasIcon | hasApp)
                {
                    key2 = key.CreateSubKey("DefaultIcon", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key2.SetValue("", (hasIcon ? iconFile : appFile), RegistryValueKind.String);
                }

                // create HKEY_CLASSES_ROOT\myapp\shell\open\command with link to myapp.exe
                if (hasApp & registerApp)
                {
                    key2 = key.CreateSubKey("shell", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key2 = key2.CreateSubKey("open", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key2 = key2.CreateSubKey("command", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // Both the executable and %1 are quoted. The shell replaces %1 with the opened
                    // file's path, so paths containing spaces survive; for example, C:\My
                    // App\a.exe gives "C:\My App\a.exe" "%1".
                    key2.SetValue("", "\"" + appFile + "\" \"%1\"", RegistryValueKind.String);
                }
                key.Close();
            }
            catch (Exception e)
            {
                return new GenericResult(e, "Registering extensions failed");
            }
            return new GenericResult(true, null);
        }
        /// <summary>
        /// Materializes the sequence with ToArray and forwards it to the params overload, so a
        /// lazily computed sequence is enumerated exactly once here.
        /// </summary>
        public static GenericResult RegisterExtensions(string classroot, string name, string iconFile, string appFile, bool registerApp, IEnumerable<string> extensions)
        {
            return RegisterExtensions(classroot, name, iconFile, appFile, registerApp, extensions.ToArray());
        }

        /// <summary>
        /// Returns null when the App Paths key is absent or any exception occurs. The key is opened
        /// read-only.
        /// </summary>
        public static string GetApplicationPath(string exeName)
        {
            try
            {
                RegistryKey regkey = Registry.LocalMachine;
                regkey = regkey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\" + exeName, false);
                // A missing key gives null here. A key without a default value makes GetValue
                // return null, ToString then throws, and the catch turns that into a null result
                // as well.
                if (regkey != null)
                    return regkey.GetValue("").ToString();
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Reads the default value of a fixed HKLM key, treats it as an install folder and appends
        /// the executable name. A missing key yields null. A non-string value makes the cast throw,
        /// which the catch also turns into null. The existence of the resulting file is not
        /// checked.
        /// </summary>
        public static string GetNotepadPath()
        {
            try
            {
                var path = (string)Registry.GetValue($@"HKEY_LOCAL_MACHINE\SOFTWARE\Notepad++", null, null);
                if (path != null)
                {
                    return Path.Combine(path, "Notepad++.exe");
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Reads a text file line by line. The encoding comes from a byte order mark when one is
        /// present, and otherwise from encoding or the system default. Only lines holding more than
        /// filler punctuation are kept. FileShare.ReadWrite lets the file be opened while another
        /// process has it open for writing. Failures come back in the GenericResult with the path
        /// in the message.
        /// </summary>
        private static GenericResult<List<string>> ReadAllLines(string path, Encoding encoding = null)
        {
        var lines = new List<string>();
            try
            {
                // set default encoding to encoding initialization parameter 
                // or to default encoding of this system
                Encoding enc = encoding ?? Encoding.Default;

                // Open the file handle and create a streamReader
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.SequentialScan))
                {
                    // Try to read the first 4 bytes and determine preamble by analyzing the bytes 
                    byte[] buffer = new byte[4];
                    // Only the first four bytes are examined, and the checks run in order, so the
                    // three-byte UTF-8 mark is tested before the two-byte UTF-16 marks. When no
                    // mark matches, the stream is rewound so those bytes are read as text.
                    fs.Read(buffer, 0, 4);

                    if (buffer[0] == 0x2b && buffer[1] == 0x2f && buffer[2] == 0x76) enc = Encoding.UTF7;
                    else if (buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf) enc = Encoding.UTF8;
                    else if (buffer[0] == 0xff && buffer[1] == 0xfe) enc = Encoding.Unicode; //UTF-16LE
                    else if (buffer[0] == 0xfe && buffer[1] == 0xff) enc = Encoding.BigEndianUnicode; //UTF-16BE
                    else if (buffer[0] == 0 && buffer[1] == 0 && buffer[2] == 0xfe && buffer[3] == 0xff) enc = Encoding.UTF32;
                    else fs.Seek(0, SeekOrigin.Begin);

                    using (StreamReader sr = new StreamReader(fs, enc, true))
                    {
                        string line;

                        //Read the line.
                        while ((line = sr.ReadLine()) != null)
                        {
                            // A line is kept only if something remains after stripping the
                            // characters - * # ~ + . _ : ; , from both ends and then whitespace.
                            // For example, "---" and "*.*" are dropped, while "- item" is kept in
                            // its untrimmed form. A leading space stops the first trim, so " ** "
                            // trims only to "**" and is kept.
                            string lineTrimmed = line.Trim('-', '*', '#', '~', '+', '.', '_', ':', ';', ',').Trim();
                            //If the line is not a whitespace, Live it.
                            if (!String.IsNullOrWhiteSpace(lineTrimmed))
                                lines.Add(line.AdjustLineBreaks("\r\n"));
                        }
                    }
                    fs.Close();
                }

                return new GenericResult<List<string>>(lines, null);
            }
            catch (Exception e)
            {
                return new GenericResult<List<string>>(e, "'" + path + "' could not be read.");
            }
        }

        /// <summary>
        /// Reports the encoding named by the file's byte order mark and falls back to ASCII when
        /// there is none, so a UTF-8 file without a mark is reported as ASCII. Only the first four
        /// bytes are read. In a shorter file the unread buffer bytes stay zero, so only a mark that
        /// fits in the bytes actually present can match.
        /// </summary>
        public static Encoding GetEncoding(string filename)
        {
            var bom = new byte[4];
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Read(bom, 0, 4);
                file.Close();
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return Encoding.UTF32;
            return Encoding.ASCII;
        }

        /// <summary>
        /// Strips rootpath from an absolute filepath that lies inside it, comparing
        /// case-insensitively. A relative filepath is returned unchanged, and an absolute one
        /// outside the root comes back in GetFullPath form. The separator checks make the match end
        /// on a folder boundary: with root C:\a, C:\a\b\c.txt becomes b\c.txt, C:\ab\c.txt stays
        /// whole, and C:\a itself becomes an empty string.
        /// </summary>
        public static string GetRelativePath(string filepath, string rootpath)
        {
            if (Path.IsPathRooted(filepath))
            {
                filepath = Path.GetFullPath(filepath);
                rootpath = Path.GetFullPath(rootpath);

                if (filepath.StartsWith(rootpath, StringComparison.InvariantCultureIgnoreCase)
                    && (filepath.Length == rootpath.Length
                        || rootpath[rootpath.Length - 1] == Path.DirectorySeparatorChar
                        || filepath[rootpath.Length] == Path.DirectorySeparatorChar))
                {
                    filepath = filepath.Substring(rootpath.Length).TrimStart(Path.DirectorySeparatorChar);
                }
            }
            return filepath;
        }

        /// <summary>
        /// Writes image as a single-entry ICO file whose one image is the rescaled bitmap stored as
        /// PNG data. The 6-byte ICONDIR plus one 16-byte ICONDIRENTRY make 22 header bytes, which
        /// is why the data offset is 22. The BinaryWriter is flushed but not disposed, so output
        /// stays open for the caller. A null image or null output writes nothing.
        /// </summary>
        public static void SaveIco(this Bitmap image, Stream output, int size = 16, bool preserveAspectRatio = false)
        {
            if (image == null || output == null) return;

            int width, height;
            // With preserveAspectRatio the width is fixed to size and the height follows in
            // integer arithmetic; for example, a 200x100 image at size 16 gives 16x8.
            if (preserveAspectRatio)
            {
                width = size;
                height = image.Height * size / image.Width;
            }
            else
            {
                width = height = size;
            }
            var scaledBitmap = new Bitmap(image, new Size(width, height));

            using (var msImage = new MemoryStream())
            {
                scaledBitmap.Save(msImage, ImageFormat.Png);

                var writer = new BinaryWriter(output);
                // ICONDIR structure
                writer.Write((byte)0); // reserved
                writer.Write((byte)0);
                writer.Write((short)1); // image type (icon)
                writer.Write((short)1); // number of images
                // ICONDIRENTRY structure
                writer.Write((byte)width); // image width
                writer.Write((byte)height); // image height
                writer.Write((byte)0);  // number of colors
                writer.Write((byte)0);  // reserved
                writer.Write((short)0); // color planes
                writer.Write((short)32);// bits per pixel
                writer.Write((int)msImage.Length); // size of image data
                writer.Write(22);       // offset of image data
                writer.Write(msImage.ToArray()); // the actual image data

                writer.Flush();
            }
        }

        /// <summary>
        /// Finds the program the shell would run for an extension. It first tries the association's
        /// executable string, and if that is empty, the command line with any leading quoted path
        /// cut out. The result is returned only if it names an existing file that is neither a .dll
        /// nor openwith.exe; otherwise the method returns null. A missing leading dot is added, so
        /// "txt" and ".txt" behave alike.
        /// </summary>
        public static string GetExecFileAssociatedToExtension(string ext, string verb = null)
        {
            if (ext[0] != '.')
            {
                ext = "." + ext;
            }

            string execFile = FileExtentionInfo(AssocStr.Executable, ext, verb);

            if (string.IsNullOrEmpty(execFile))
            {
                execFile = FileExtentionInfo(AssocStr.Command, ext, verb);

                if (!string.IsNullOrEmpty(execFile) && execFile.Length > 1)
                {
                    if (execFile[0] == '"')
                    {
                        // Example: "C:\Apps\ed.exe" "%1" splits on quotes into ["",
                        // C:\Apps\ed.exe, " ", %1, ""], and element 1 is the path. An unquoted
                        // command is left whole, arguments included, before the existence check
                        // below.
                        execFile = execFile.Split('"')[1];
                    }
                    else if (execFile[0] == '\'')
                    {
                        execFile = execFile.Split('\'')[1];
                    }
                }
            }

            if (!string.IsNullOrEmpty(execFile) && System.IO.File.Exists(execFile) && !execFile.ToLower().EndsWith(".dll"))
            {
                // openwith.exe is the shell's application picker rather than a handler, so it is
                // reported as no association.
                if (execFile.ToLower().EndsWith("openwith.exe"))
                {
                    return null;
                }
                return execFile;
            }
            return null;
        }

        /// <summary>
        /// Uses a two-call pattern. The first AssocQueryString call passes a null buffer so that
        /// pcchOut receives the needed length in characters, and the second call fills a
        /// StringBuilder of that capacity. A length of zero yields an empty string.
        /// </summary>
        private static string FileExtentionInfo(AssocStr assocStr, string doctype, string verb)
        {
            uint pcchOut = 0;
            AssocQueryString(AssocF.Verify, assocStr, doctype, verb, null, ref pcchOut);

            if (pcchOut == 0)
            {
                return "";
            }

            StringBuilder pszOut = new StringBuilder((int)pcchOut);
            AssocQueryString(AssocF.Verify, assocStr, doctype, verb, pszOut, ref pcchOut);
            return pszOut.ToString();
        }

        /// <summary>
        /// Reads attribute values from an XML file. nodeAttributes is taken as pairs of element
        /// name and attribute name, and one value is returned per pair, in order. For each pair the
        /// first element anywhere in the document with that name is used: an absent element gives
        /// null, and an element without the attribute gives an empty string. A missing file gives a
        /// successful result with an empty array.
        /// </summary>
        public static GenericResult<string[]> ReadFromSpsConfig(string path, params string[] nodeAttributes)
        {
            var ret = new List<string>();

            try
            {
                var configFile = new FileInfo(path);
                if (configFile.Exists)
                {
                    var config = new XmlDocument();
                    // Setting XmlResolver to null stops Load from fetching external resources the
                    // document refers to, such as an external DTD.
                    config.XmlResolver = null;
                    config.Load(configFile.FullName);

                    // Rounds the argument count down to an even number, so a trailing name without
                    // a partner is ignored; for example, 5 arguments give 4, that is, two pairs.
                    int length = nodeAttributes.Length / 2 * 2;
                    string lastnode = "";
                    for (int i = 0; i < length; i += 2)
                    {
                        string node = nodeAttributes[i];
                        // A node name of "~" repeats the previous pair's node, so ("item", "a",
                        // "~", "b") reads attributes a and b of the same element. A "~" in the
                        // first pair leaves an empty name, whose XPath "//" makes SelectNodes
                        // throw, so the whole call fails.
                        if (string.Equals(node, "~")) node = lastnode;
                        string attribute = nodeAttributes[i + 1];

                        string value = null;
                        foreach (XmlElement element in config.SelectNodes("//" + node))
                        {
                            value = element.GetAttribute(attribute);
                            break;
                        }

                        ret.Add(value);
                        lastnode = node;
                    }
                }
            }
            catch (Exception e)
            {
                return new GenericResult<string[]>(e, "SPS.config could not be read.");
            }

            return new GenericResult<string[]>(ret.ToArray(), null);
        }

        /// <summary>
        /// This method and the read and write wrappers after it each call the matching
        /// System.IO.File method. They report success as GenericResult(true, null) and turn any
        /// exception into a failed GenericResult naming the path. The read variants also set their
        /// out value to null on failure.
        /// </summary>
        public static GenericResult ReadAllText(string filePath, out string text)
        {
            try
            {
                text = System.IO.File.ReadAllText(filePath);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                text = null;
                return new GenericResult(e, $"Text could not be read from file '{filePath}'.");
            }
        }

        public static GenericResult ReadAllText(string filePath, Encoding encoding, out string text)
        {
            try
            {
                text = System.IO.File.ReadAllText(filePath, encoding);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                text = null;
                return new GenericResult(e, $"Text could not be read from file '{filePath}'.");
            }
        }

        public static GenericResult ReadAllLines(string filePath, out string[] lines)
        {
            try
            {
                lines = System.IO.File.ReadAllLines(filePath);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                lines = null;
                return new GenericResult(e, $"Lines could not be read from file '{filePath}'.");
            }
        }

        public static GenericResult ReadAllLines(string filePath, Encoding encoding, out string[] lines)
        {
            try
            {
                lines = System.IO.File.ReadAllLines(filePath, encoding);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                lines = null;
                return new GenericResult(e, $"Lines could not be read from file '{filePath}'.");
            }
        }

        public static GenericResult ReadAllBytes(string filePath, out byte[] bytes)
        {
            try
            {
                bytes = System.IO.File.ReadAllBytes(filePath);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                bytes = null;
                return new GenericResult(e, $"Bytes could not be read from file '{filePath}'.");
            }
        }

        /// <summary>
        /// Overwrites any existing file. Without an encoding argument, File.WriteAllText writes
        /// UTF-8 without a byte order mark.
        /// </summary>
        public static GenericResult WriteAllText(string filePath, string text)
        {
            try
            {
                System.IO.File.WriteAllText(filePath, text);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                text = null;
                return new GenericResult(e, $"Text could not be written to file '{filePath}'.");
            }
        }

        public static GenericResult WriteAllText(string filePath, Encoding encoding, string text)
        {
            try
            {
                System.IO.File.WriteAllText(filePath, text, encoding);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                return new GenericResult(e, $"Text could not be written to file '{filePath}'.");
            }
        }

        public static GenericResult WriteAllLines(string filePath, string[] lines)
        {
            try
            {
                System.IO.File.WriteAllLines(filePath, lines);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                return new GenericResult(e, $"Lines could not be written to file '{filePath}'.");
            }
        }

        public static GenericResult WriteAllLines(string filePath, Encoding encoding, string[] lines)
        {
            try
            {
                System.IO.File.WriteAllLines(filePath, lines, encoding);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                return new GenericResult(e, $"Lines could not be written to file '{filePath}'.");
            }
        }

        public static GenericResult WriteAllBytes(string filePath, byte[] bytes)
        {
            try
            {
                System.IO.File.WriteAllBytes(filePath, bytes);
                return new GenericResult(true, null);
            }
            catch (Exception e)
            {
                return new GenericResult(e, $"Bytes could not be written to file '{filePath}'.");
            }
        }
    }
}
