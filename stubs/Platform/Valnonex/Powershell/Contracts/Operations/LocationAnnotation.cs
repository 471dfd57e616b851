// Stand-in for the application platform.
using System;
using System.Text.RegularExpressions;

namespace Valnonex.Powershell.Contracts.Operations
{
    /// <summary>
    /// The custom parameter annotation [Location("Query"|"Path"|"Body")] of web service scripts, which
    /// PowerShell itself does not know.
    /// </summary>
    public static class LocationAnnotation
    {
        private static readonly Regex Annotation = new Regex(@"\[\s*Location\s*\(\s*['""]?\s*\w*\s*['""]?\s*\)\s*\]", RegexOptions.IgnoreCase);
    
        /// <summary>Removes every location annotation, whatever the case of its name.</summary>
        public static string RemoveAnnotationsRegardlessOfCase(string script) => script == null ? null : Annotation.Replace(script, string.Empty);
    }
}
