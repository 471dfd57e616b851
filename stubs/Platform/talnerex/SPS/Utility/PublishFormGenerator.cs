// Stand-in for the application platform: generates the runtime file of a dialog form from its publishing XML.
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace talnerex.SPS.Utility
{
    public static class PublishFormGenerator
    {
        /// <summary>
        /// Writes targetPath: the settings XML transformed by the stylesheet (parameters typeName and objectsType),
        /// or, without a stylesheet file, the settings XML itself. Client scripts of sourcePath (a folder) are copied next to it.
        /// </summary>
        public static void GenerateForm(string settingsXml, DataTable customStrings, string stylesheetPath, string sourcePath, string targetPath, string typeName, ObjectsType objectsType)
        {
            if (string.IsNullOrWhiteSpace(settingsXml)) throw new ArgumentException("The form has no publishing XML.", nameof(settingsXml));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
            var settings = new XmlDocument();
            settings.LoadXml(settingsXml);
            if (File.Exists(stylesheetPath))
            {
                var transform = new XslCompiledTransform();
                transform.Load(stylesheetPath);
                var arguments = new XsltArgumentList();
                arguments.AddParam("typeName", "", typeName ?? "");
                arguments.AddParam("objectsType", "", objectsType.ToString());
                using (var writer = XmlWriter.Create(targetPath, transform.OutputSettings))
                    transform.Transform(settings, arguments, writer);
            }
            else
                settings.Save(targetPath);
            if (Directory.Exists(sourcePath))
                foreach (string script in Directory.GetFiles(sourcePath, "*.js"))
                    File.Copy(script, Path.Combine(Path.GetDirectoryName(Path.GetFullPath(targetPath)), Path.GetFileName(script)), true);
        }
    }
}
