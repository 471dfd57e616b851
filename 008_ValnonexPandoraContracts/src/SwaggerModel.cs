/*
 * Data types that describe web service operations for help display, plus small records for search
 * criteria, folders, resources, merges and navigation. OperationParameterDescription's constructor
 * reads one parameter's metadata from a JToken and reduces its underscore-joined type name to a
 * short display type. For names starting with System_ or Microsoft_, or containing
 * ODataQueryOptions, it also adds a documentation search link. OperationDescription groups an
 * operation's types, parameters and return value built from these.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class OperationParameterDescription
    {
        public OperationParameterDescription()
        {
        }

        public OperationParameterDescription(string name, JToken value)
        {
            this.Name = name;
            this.Value = value?[(object) "Value"]?.ToString();
            this.Title = value?[(object) "Title"]?.ToString();
            // Convert.ToBoolean of null gives false, so a missing Required, Obsolete or Source key
            // means not required, visible and not from body.
            this.IsRequired = System.Convert.ToBoolean(value != null? value[(object) "Required"] : null);
            this.IsVisible = !System.Convert.ToBoolean(value != null ? value[(object) "Obsolete"] : null);
            this.FromBody = System.Convert.ToBoolean(value != null ? value[(object) "Source"] : null);
            // Spaces, CR-LF pairs and double quotes are stripped so a JSON-formatted value reads
            // as a bare name.
            string referenceTo = value?[(object) "ReferenceTo"]?.ToString().Replace(" ", "").Replace("\r\n", "").Replace("\"", "");
            string typeName = value?[(object) "Type"]?.ToString().Replace(" ", "").Replace("\r\n", "").Replace("\"", "");
            // Without a type the constructor stops here, so Type, Link, Description, Default and
            // Location stay null.
            if (string.IsNullOrEmpty(typeName))
                return;
            // A void type, matched ignoring case, is shown as Nothing and also skips Description,
            // Default and Location.
            if (string.Compare("System_Void", typeName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.Type = "Nothing";
            }
            else
            {
                // A bracketed name loses its first and last characters and gains " [ ]", so
                // "[System_String]" becomes "System_String [ ]".
                if (typeName.StartsWith("["))
                    typeName = typeName.Substring(1, typeName.Length - 2) + " [ ]";
                // The search term swaps underscores for dots, so System_String searches for
                // System.String.
                if (typeName.StartsWith("System_") || typeName.StartsWith("Microsoft_"))
                    this.Link = "https://docs.microsoft.com/en-us/search/index?search=" + typeName.Replace('_', '.') + "&scope=.NET";
                else if (typeName.Contains("ODataQueryOptions"))
                    this.Link = "https://docs.microsoft.com/en-us/search/index?search=" + typeName.Replace('_', '.') + "&scope=.NET";
                // Only the last underscore segment is shown: "System_String [ ]" gives "String [
                // ]", and with ReferenceTo "Item" it becomes "String [ ] (Item)".
                this.Type = string.IsNullOrEmpty(referenceTo) ? ((IEnumerable<string>) typeName.Split(new char[1]
                {
            '_'
                })).Last() : ((IEnumerable<string>) typeName.Split(new char[1]
                {
          '_'
                })).Last() + " (" + referenceTo + ")";
                this.Description = value?[(object) "Documentation"]?.ToString();
                this.Default = value?[(object) "Default"]?.ToString();
                this.Location = value?[(object) "Location"]?.ToString();
            }
        }

        public string Name { get; set; }

        public bool FromBody { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public string Title { get; set; }

        public string Value { get; set; }

        public bool IsRequired { get; set; }

        public bool IsVisible { get; set; }

        public string Link { get; set; }

        public object Default { get; set; }

        public string Location { get; set; }
    }

    public class OperationTypeDescription : OperationParameterDescription
    {
        /// <summary>
        /// Lists the members of a composite type, each described like a parameter.
        /// </summary>
        public OperationParameterDescription[] Properties { get; set; }

        public bool IsEnum { get;set; }
    }

    public class OperationDescription
    {
        public string HttpMethod { get; set; }

        public string Name { get; set; }

        public string RelativePath { get; set; }

        public string Documentation { get; set; }

        public OperationTypeDescription[] Types { get; set; }

        public OperationParameterDescription[] Parameters { get; set; }

        public OperationParameterDescription Return { get; set; }
    }

    public class WebServiceSearchCriteria
    {
        /// <summary>
        /// Nullable so that a criteria object can leave the search target unset.
        /// </summary>
        public WebServicesSearchTarget? Target { get; set; }

        public string Keyword { get; set; }

        public string Server { get; set; }

        public string Service { get; set; }
    }

    public class FolderInfo
    {
        public string Name { get; set; }

        /// <summary>
        /// Folders nest through SubFolders to form a tree of any depth.
        /// </summary>
        public FolderInfo[] SubFolders { get; set; }
    }

    public class ResourceInfo
    {
        public string Name { get; set; }
        public long Size { get; set; }
    }

    public class MergeInfo
    {
        public string OldData { get; set; }

        public string NewData { get; set; }
    }

    public class DynamicNavigationStructureItem
    {
        public string Name { get; set; }

        public string Icon { get; set; }

        public Guid NodeId { get; set; }

        /// <summary>
        /// Items nest through Children, so the navigation structure is a tree keyed by NodeId.
        /// </summary>
        public IEnumerable<DynamicNavigationStructureItem> Children { get; set; }
    }

    public class Navigation
    {
        public NavigationItemBase[] NavigationItems { get; set; }

        public ApplicationItem[] Applications { get; set; }
    }
}
