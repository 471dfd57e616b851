using Valnonex.Queue.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
namespace Valnonex.CUSTUtility.Core {
    /// <summary>
    /// This class collection is intended for all classes and attribute which have assigned
    /// an enum like base class but in fact are using simple int o char values
    /// </summary>
    public class FakeEnums {

        /// <summary>
        /// This should be intialized onlny once as a static read only member variable.
        /// this has to be in sync with the literal value of <see cref="KnownDefinitions"/>
        /// </summary>
        private static Definition[] _knownDefinitions;
        /// <summary>
        /// Gets the known known enum definitions
        /// </summary>
        public static Definition[] KnownDefinitions {
            // This is built on first read, after the static fields it lists are initialised. Its
            // order follows the declaration order written here, not the order of the fields.
            get {
                return _knownDefinitions ??= new Definition[] { CommonClassCategory, NavItemImplementationType, QueryImplementationType, StructureImplementationType, HelpConfigurationType, SupportedWidgetTypes, ActionImplementationTypes, QueueTaskStatus };
            }
        
        }

        /// <summary>
        /// Valid values per top-level types
        /// </summary>
        public static FakeEnums.Definition CommonClassCategory = new FakeEnums.Definition("SPSCommonClassBase", "Category", true, typeof(CommonCategory), EnumUsage.Integer);
        
        /// <summary>
        /// Valid values per navigation item types
        /// </summary>
        public static FakeEnums.Definition NavItemImplementationType = new FakeEnums.Definition("PDRNavigationItemClassBase", "ImplementationType", true, typeof(NavItemImplementation), EnumUsage.Char);
        
        /// <summary>
        /// Valid values per data query types
        /// </summary>
        public static FakeEnums.Definition QueryImplementationType = new FakeEnums.Definition("PDRDataQueryClassBase", "ImplementationType", true, typeof(QueryImplementation), EnumUsage.Char);
        
        /// <summary>
        /// Valid values per content structure types
        /// </summary>
        public static FakeEnums.Definition StructureImplementationType = new FakeEnums.Definition("PDRContentStructureClassBase", "ImplementationType", true, typeof(StructureImplementation), EnumUsage.Char);
        
        /// <summary>
        /// Valid values per widget help source type
        /// </summary>
        public static FakeEnums.Definition HelpConfigurationType = new FakeEnums.Definition("PDRContentWidgetClassBase", "HelpSourceType", true, typeof(HelpConfiguration));
        
        /// <summary>
        /// Valid values per widget types
        /// </summary>
        public static FakeEnums.Definition SupportedWidgetTypes = new FakeEnums.Definition("PDRControlDescriptorClassBase", "SupportedWidgetTypes", true, typeof(GridAttributeType));
        
        /// <summary>
        /// Valid values per action types
        /// </summary>
        public static FakeEnums.Definition ActionImplementationTypes = new FakeEnums.Definition("PDRActionClassBase", "ImplementationType", false, typeof(ActionImplementationType)
            , "w", "Wizard", "c", "Angular Controller", "d", "Edit Dialog",  "ds", "Create Dialog"  , "s", "Service Operation", "u", "URL", "w", "Workflow");

        /// <summary>
        /// Valid values per Queue Task Status
        /// </summary>
        public static Definition QueueTaskStatus = new Definition(nameof(QueueTask), nameof(QueueTask.Status), false, typeof(TaskStatus), EnumUsage.Integer);
        

        /// <summary>
        /// Basic class defintion for an arbitrary map of a class-property to an enum.
        /// </summary>
        public class Definition {
            /// <summary>
            /// Together with Attribute, this forms Key, for example "SPSCommonClassBase.Category".
            /// </summary>
            public string Class;
            public string Attribute;
            public bool AllowNull;
            /// <summary>
            /// The key as defined in the enumeration.
            /// Values are not defined by the enum itself but should
            /// be defined as part of this constructor.
            /// </summary>
            public Type Enumeration;
            public string Key { get => Class + "." + Attribute; }
            /// <summary>
            /// This is null until Values first reads the enum. The literal-values constructor fills
            /// it at once, and the enum is then never read.
            /// </summary>
            public SortedList<string, string> _values;
            public SortedList<string, string> Values { 
                get {
                    if (_values == null) {
                        _values = new SortedList<string, string>();
                        // The (int) cast assumes the enum has an int underlying type. Every enum
                        // declared below qualifies, including those whose members are set from
                        // char literals.
                        foreach (var item in Enum.GetValues(Enumeration)) {
                            var value = (int)item;
                            var key = value.ToString();
                            // A Char enum stores its code as the character. For example,
                            // NavItemImplementation.DataView (68) becomes the key "D".
                            if (Usage == EnumUsage.Char) key = ((char)value).ToString();
                            var label = item.ToString();
                            // The readable label comes from a single Description attribute.
                            // Without one, the member name is used, so CommonCategory.Test maps to
                            // "Test".
                            var descriptions = Enumeration.GetField(label).GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().ToArray();
                            if (descriptions.Length == 1) {
                                label = descriptions[0].Description;
                            }
                            // If two members share a value, the later one overwrites the earlier
                            // one. Because SortedList orders by string, integer keys come out as
                            // text: "1", "2", "3", "999".
                            _values[key] = label;
                        }
                    }
                    return _values;

                }
            }
            public EnumUsage Usage = EnumUsage.Integer;
            public Definition(string className, string attribute, bool allowNull, Type enumType, EnumUsage usage = EnumUsage.Integer) {
                Class = className;
                Attribute = attribute;
                AllowNull = allowNull;
                Enumeration = enumType;
                Usage = usage;
            }
            /// <summary>
            /// literalValues alternate code, label, code, label. Keys are compared as strings, so
            /// they match stored values exactly, including case.
            /// </summary>
            public Definition(string className, string attribute, bool allowNull, Type enumType, params string [] literalValues) {
                _values = new SortedList<string, string>();
                Class = className;
                Attribute = attribute;
                AllowNull = allowNull;
                Enumeration = enumType;
                Usage = EnumUsage.String;
                // This rounds down to an even count, so a trailing code with no label is dropped.
                // With 5 items, last is 4 and only the pairs (0,1) and (2,3) are stored.
                var last = 2 * (literalValues.Length / 2);
                for (int i = 0; i < last; i+=2) {
                    // If a code repeats, the later pair replaces the earlier one.
                    _values[literalValues[i]] = literalValues[i + 1];
                }
            }
            /// <summary>
            /// Outputs the values and usage for SqlScript building
            /// </summary>
            /// <returns>aSqlCaseStatement</returns>
            public string ToCaseSql() {
                var result = new StringBuilder();
                result.AppendLine("CASE");
                foreach (var row in Values) {
                    var key = row.Key;
                    // Char and String codes are quoted as SQL literals. Integer codes are written
                    // bare.
                    if (Usage.In(EnumUsage.Char, EnumUsage.String)) {
                        key = "'" + key + "'";
                    }
                    // For CommonClassCategory, this writes: WHEN [Category]=1 THEN N'Custom'. The
                    // N prefix makes each label a Unicode literal.
                    result.AppendLine($"WHEN [{Attribute}]={key} THEN N'{row.Value}'");
                }
                result.AppendLine("END");
                return result.ToString();
            }

        }

        /// <summary>
        /// This chooses how Values keys are formed and whether ToCaseSql quotes them.
        /// </summary>
        public enum EnumUsage {
            Integer,
            Char,
            String
        }

        /// <summary>
        /// Defines literal values known for the attribute (Category)
        /// of business classes (BusinessService,BusinessEvent)
        /// </summary>
        public enum CommonCategory {
            Custom = 1,
            Customizable = 2,
            System = 3,
            Test = 999,
        }

        /// <summary>
        /// Defines literal values known for the attribute (StructureImplementationType)
        /// of business classes Navigation Structure
        /// </summary>
        public enum StructureImplementation {
            [Description("Data-Definiton")]
            DataDafinition = 'D',
            [Description("Service Operation")]
            Service = 'S',
        }

        /// <summary>
        /// Defines literal values known for the attribute (ItemImplementationType)
        /// of business classes Navigation Item
        /// </summary>
        public enum NavItemImplementation {
            [Description("Data View")]
            DataView = 'D',
            [Description("Angular Controller")]
            AngularController = 'C',
            [Description("External URL")]
            ExternalUrl = 'E',
            [Description("Landing Page")]
            LandingPage = 'L',
            [Description("Do Nothing")]
            Nothing = 'N',
        }

        /// <summary>
        /// Defines literal values known for the attribute (ItemImplementationType)
        /// of business classes Navigation Item
        /// </summary>
        public enum QueryImplementation {
            [Description("Data-Definiton")]
            DataDafinition = 'd',
            [Description("SQL Query")]
            Query = 'q',
            [Description("Service Operation")]
            Service = 's',
        }
        
        /// <summary>
        /// Defines literal values known for the attribute (SupportedWidgetTypes)
        /// of business classes Navigation Item
        /// </summary>
        public enum GridAttributeType {
            /// <summary>
            /// String, Float and Decimal have no Description, so the member name serves as their
            /// label.
            /// </summary>
            String = 0,
            [Description("GUID")]
            Guid = 1,
            [Description("Integer")]
            Int = 2,
            [Description("Date-Time")]
            Date = 3,
            [Description("Long-Integer")]
            Long = 4,
            Float = 5,
            [Description("Boolean")]
            Bool = 9,
            Decimal = 10
        }
        
        /// <summary>
        /// HelpAvailable
        /// </summary>
        public enum HelpConfiguration {
            None = 0,
            [Description("Knowledge Base Article")]
            KnowledgeBaseArticle = 1,
            [Description("External URL")]
            ExternalUrl = 2
        }

        /// <summary>
        /// Defines literal values known for the attribute (ItemImplementationType)
        /// of business classes Navigation Item
        /// </summary>
        public enum ActionImplementationType {
            /// <summary>
            /// Only Wizard has an explicit value. The other members count up from it, so
            /// AngularController is 1 and Workflow is 6. Inserting a member renumbers every member
            /// after it.
            /// </summary>
            Wizard = 0,
            [Description("Angular Controller")]
            AngularController,
            [Description("URL")]
            Url,
            [Description("Edit Dialog")]
            EditDialog,
            [Description("Create Dialog")]
            CreateDialog,
            [Description("Service Operation")]
            ServiceOperation,
            Workflow
        }
    }
}
