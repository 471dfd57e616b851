/*
 * Turns the built URL into HttpWebRequest code. It uses the token variable that Generate declares,
 * and the body variable for non-GET methods.
 */
using System;
using System.Text;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.Help.CodeExamples
{
    public class CSharpExample : BaseExample
    {
        protected override string ExampleName => "// ========================C# example===============================";

        protected override void GenerateRequest(StringBuilder example, OperationDescription operation, string url)
        {
            example.AppendLine("string result;");
            example.AppendLine("var request = (HttpWebRequest)WebRequest.Create(@\"" + url + "\");");
            example.AppendLine("request.Headers[\"Authorization\"] = \"Bearer \" + token;");
            example.AppendLine("request.ContentType = \"application/json\";");
            example.AppendLine("request.Method = \"" + operation.HttpMethod + "\";");

            // Writes the body only for non-GET methods, which matches Generate declaring body only
            // in that case.
            if (string.Compare("GET", operation.HttpMethod, StringComparison.OrdinalIgnoreCase) != 0)
            {
                example.AppendLine("using (var streamWriter = new StreamWriter(request.GetRequestStream()))");
                example.AppendLine("{");
                example.AppendLine("\tstreamWriter.Write(body);");
                example.AppendLine("}");
            }
            example.AppendLine("using (var response = (HttpWebResponse)request.GetResponse())");
            example.AppendLine("using (var stream = response.GetResponseStream())");
            example.AppendLine("using (var reader = new StreamReader(stream))");
            example.AppendLine("{");
            example.AppendLine("\tresult = reader.ReadToEnd();");
            example.AppendLine("}");
        }
    }
}
