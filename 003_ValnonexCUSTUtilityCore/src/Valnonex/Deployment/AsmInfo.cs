/*
 * Describes a deployed file and maps its file name's extension to an Ext value.
 */
using Valnonex.Brain;
using Valnonex.Deployment;
using System;
using System.IO;

namespace Valnonex.Deployment
{
    public partial class AsmInfo
    {
        public FileOrigin Origin;
        public string Product;
        public string Module;
        public string File;
        public string RenamedFrom;

        // Get file extension
        public Ext Extension
        {
            get
            {
                Ext pExt;
                // A null File falls back to a .txt name, and the leading dot is trimmed, so
                // "a.dll" gives "dll".
                string fileExt = Path.GetExtension(File ?? "Test.txt").Trim('.');
                // Parsing ignores case, and an empty or unmatched extension yields Ext.Any.
                if (Enum.TryParse(fileExt, true, out pExt)) return pExt; else return Ext.Any;
            }
        }

        static AsmInfo[] _asmInfo;
    }
}
