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
        /// Writes targetPath: the source control (the file sourcePath) followed by the generated form, that is the settings
        /// XML transformed by the stylesheet (parameters typeName and objectsType), or, without a stylesheet file, the settings XML itself.
        /// </summary>
        public static void GenerateForm(string settingsXml, DataTable customStrings, string stylesheetPath, string sourcePath, string targetPath, string typeName, ObjectsType objectsType)
        {
            if (string.IsNullOrWhiteSpace(settingsXml)) throw new ArgumentException("The form has no publishing XML.", nameof(settingsXml));
            if (!File.Exists(sourcePath)) throw new FileNotFoundException("The source control of the form was not found.", sourcePath);
            var settings = new XmlDocument();
            settings.LoadXml(settingsXml);
            string generated = settings.OuterXml;
            if (File.Exists(stylesheetPath))
            {
                var transform = new XslCompiledTransform();
                transform.Load(stylesheetPath);
                var arguments = new XsltArgumentList();
                arguments.AddParam("typeName", "", typeName ?? "");
                arguments.AddParam("objectsType", "", objectsType.ToString());
                var output = new StringWriter();
                using (var writer = XmlWriter.Create(output, transform.OutputSettings))
                    transform.Transform(settings, arguments, writer);
                generated = output.ToString();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
            File.WriteAllText(targetPath, File.ReadAllText(sourcePath) + Environment.NewLine + generated);
        }
    }
}
