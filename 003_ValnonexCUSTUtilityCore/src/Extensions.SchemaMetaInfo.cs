using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Globalization;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.BizLogic.Common.Journal;
using talnerex.SPS.DataLayer;
using Query = talnerex.SPS.DataLayer.Query;
using talnerex.SPS.Utility;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class Extensions
    {
        /// <summary>
        /// Returns the attributes for the class in a sortable container.
        /// </summary>
        /// <param name="objectClass">The object class.</param>
        /// <returns>SortedList with the attributes of the class.</returns>
        /// <remarks>
        /// Use this when you want to iterate the attributes of a class in alphabetical
        /// sort order.
        /// </remarks>
        public static SortedList<string, ObjectAttribute> SortedAttributes(this ObjectClass objectClass)
        {
            // ToDictionary throws on duplicate names, and it compares exactly. If two names differ
            // only by case, the SortedList constructor then throws, because it uses a
            // case-insensitive comparer.
            return new SortedList<string, ObjectAttribute>(
                objectClass.AttributeTable.ToDictionary(
                    a => a.Name,
                    a => a),
                StringComparer.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Gets the contents as a <see cref="List{T}" />.
        /// </summary>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <typeparam name="TItem">The type of the item.</typeparam>
        /// <param name="data">The data.</param>
        /// <returns>List&lt;TItem&gt;.</returns>
        public static List<TItem> Values<TKey, TItem>(this DictionaryBaseGeneric<TKey, TItem> data)
        {
            return data.ToList();
        }


        /// <summary>
        /// Gets the state group of the type. <see cref="SPSType" />
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Int32 or null.</returns>
        public static int? GetStateGroup(this SPSType type)
        {
            string valueStr = type.SPSMetaInfo["StateGroup"];

            // A missing, empty or non-numeric StateGroup value gives null rather than 0.
            if (int.TryParse(valueStr, out var value))
                return value;
            else
                return default(int?);
        }

        /// <summary>
        /// Gets the state group of the type <see cref="ObjectType" />
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Int32 or null.</returns>
        public static int? GetStateGroup(this ObjectType type)
        {
            // ContainsKey is checked before indexing, so a missing key gives null instead of an
            // exception from the indexer.
            SchemaMetaInfo metaInfo = type.MetaInfo.ContainsKey("StateGroup") ? type.MetaInfo["StateGroup"] : null;

            if (metaInfo != null && int.TryParse(metaInfo.Value, out var value))
                return value;
            else
                return default(int?);
        }




        /// <summary>
        /// Gets the metainfo for a meta info key from the dynamic schema.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="name">The name.</param>
        /// <returns>System.String.</returns>
        public static string GetMetaInfo(this SPSBase item, string name)
        {
            // Returns null when the key is absent. A present but empty value is returned as it
            // stands.
            return item.SPSMetaInfo.ContainsKey(name) ? item.SPSMetaInfo[name] : null;
        }

        /// <summary>
        /// Gets the metainfo for a meta info key from the static schema.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="name">The name.</param>
        /// <returns>System.String.</returns>
        public static string GetMetaInfo(this BasicSchemaPublicClass item, string name)
        {
            string value = null;

            // Unlike the SPSBase overload, a value that is empty or only whitespace is also
            // returned as null.
            SchemaMetaInfo info = item.MetaInfo.ContainsKey(name) ? item.MetaInfo[name] : null;

            if (!string.IsNullOrWhiteSpace(info?.Value))
                value = info.Value;

            return value;
        }

        /// <summary>
        /// Displays the or name.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>System.String.</returns>
        public static string DisplayOrName(this BasicSchemaPublicClass item)
        {
            // Falls back to Name when DisplayName is missing or blank.
            return Strings.CoalesceW(item.DisplayName, item.Name);
        }

        /// <summary>
        /// Gets if this attribute contains a multiline string-value.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Returns true if the attribute contains a multiline string, 
        /// false otherwise.</returns>
        public static bool GetTextMultiline(this SPSAttribute attribute)
        {
            string valueStr = attribute.SPSMetaInfo["MultiLine"];

            // The accepted words are compared ignoring case, but without trimming, so " true" with
            // a space counts as false.
            return !string.IsNullOrWhiteSpace(valueStr) && valueStr.InOic("true", "yes", "on", "1");
        }

        /// <summary>
        /// Gets if this attribute contains a multiline string-value.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Returns true if the attribute contains a multiline string, 
        /// false otherwise.</returns>
        public static bool GetTextMultiline(this ObjectAttribute attribute)
        {
            SchemaMetaInfo metaInfo = attribute.MetaInfo.ContainsKey("MultiLine") ? attribute.MetaInfo["MultiLine"] : null;

            return !string.IsNullOrWhiteSpace(metaInfo?.Value) && metaInfo.Value.InOic("true", "yes", "on", "1");
        }

        /// <summary>
        /// Sets the multiline text option for this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="multiLine">Set to true if attribute should have multiple lines.</param>
        /// <remarks>
        /// This will only have an effect for String-valued attributes.
        /// </remarks>
        public static void SetTextMultiline(this SPSAttribute attribute, bool multiLine)
        {
            // Always writes "True" or "False", and both are accepted by the readers above.
            attribute.SPSMetaInfo["MultiLine"] = multiLine ? bool.TrueString : bool.FalseString;
        }


        /// <summary>
        /// Gets the attribute is used as a human readable identifier column by PowerLink-Tools
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Returns the value of the metainfo item PLTOIdentiferColumn or false.</returns>
        public static bool PltoIdentifierColumn(this SPSAttribute attribute)
        {
            string valueStr = attribute.SPSMetaInfo["PLTOIdentifierColumn"];

            // Only "True", in any capitalization, counts. Values like "yes" or "1" give false
            // here, unlike in MultiLine.
            return string.Equals(valueStr, "True", StringComparison.InvariantCultureIgnoreCase) ? true : false;
        }

        /// <summary>
        /// Gets the attribute is used as a human readable identifier column by PowerLink-Tools
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>Returns the value of the metainfo item PLTOIdentiferColumn or false.</returns>
        public static bool PltoIdentifierColumn(this ObjectAttribute attribute)
        {
            SchemaMetaInfo metaInfo = attribute.MetaInfo.ContainsKey("PLTOIdentifierColumn") ? attribute.MetaInfo["PLTOIdentifierColumn"] : null;

            return metaInfo != null && string.Equals(metaInfo.Value, "True", StringComparison.InvariantCultureIgnoreCase) ? true : false;
        }


        /// <summary>
        /// Gets the kind of text stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The kind of text as from the metainfo item TextKind or the default kind
        /// if metainfo item TextKind is not defined for this attribute.</returns>
        public static MetaInfo.TextKind GetTextKind(this SPSAttribute attribute)
        {
            return attribute.GetTextKind(false);
        }

        /// <summary>
        /// Gets the kind of text stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="useSuggestion">if set to <c>true</c>, a suggesstion will be made.</param>
        /// <returns>The kind of text as from the metainfo item TextKind or the default kind
        /// if metainfo item TextKind is not defined for this attribute.</returns>
        public static MetaInfo.TextKind GetTextKind(this SPSAttribute attribute, bool useSuggestion)
        {
            MetaInfo.TextKind result = MetaInfo.TextKind.Text;

            string valueStr = attribute.SPSMetaInfo["TextKind"];

            // Enum.IsDefined is case-sensitive, so a value like "html" is treated as undefined,
            // and the default or a suggestion is used instead.
            if (!string.IsNullOrEmpty(valueStr) && Enum.IsDefined(typeof(MetaInfo.TextKind), valueStr))
                result = (MetaInfo.TextKind)Enum.Parse(typeof(MetaInfo.TextKind), valueStr);
            else if (useSuggestion)
            {
                var suggestion = MetaInfoValueDefaults.GetSuggestion("TextKind", attribute.BelongsToClassName(), attribute.Name);

                // The suggested value is parsed without an IsDefined check, so an unknown name in
                // the suggestion table makes Enum.Parse throw.
                if (suggestion != null)
                    result = (MetaInfo.TextKind)Enum.Parse(typeof(MetaInfo.TextKind), suggestion.Value);
            }

            return result;
        }

        /// <summary>
        /// Gets the kind of text stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The kind of text as from the metainfo item TextKind or the default kind
        /// if metainfo item TextKind is not defined for this attribute.</returns>
        public static MetaInfo.TextKind GetTextKind(this ObjectAttribute attribute)
        {
            return attribute.GetTextKind(false);
        }

        /// <summary>
        /// Gets the kind of text stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="useSuggestion">if set to <c>true</c>, a suggesstion will be made.</param>
        /// <returns>The kind of text as from the metainfo item TextKind or the default kind
        /// if metainfo item TextKind is not defined for this attribute.</returns>
        public static MetaInfo.TextKind GetTextKind(this ObjectAttribute attribute, bool useSuggestion)
        {
            MetaInfo.TextKind result = MetaInfo.TextKind.Text;

            SchemaMetaInfo metaInfo = attribute.MetaInfo.ContainsKey("TextKind") ? attribute.MetaInfo["TextKind"] : null;

            // A missing or unknown TextKind falls back to Text, or to the suggestion when
            // useSuggestion is true.
            if (!string.IsNullOrWhiteSpace(metaInfo?.Value) && Enum.IsDefined(typeof(MetaInfo.TextKind), metaInfo.Value))
                result = (MetaInfo.TextKind)Enum.Parse(typeof(MetaInfo.TextKind), metaInfo.Value);
            else if (useSuggestion)
            {
                var suggestion = MetaInfoValueDefaults.GetSuggestion("TextKind", attribute.BelongsToSchemaObjectClass.Name, attribute.Name);

                // As in the SPSAttribute overload, an unknown suggestion value makes Enum.Parse
                // throw.
                if (suggestion != null)
                    result = (MetaInfo.TextKind)Enum.Parse(typeof(MetaInfo.TextKind), suggestion.Value);
            }

            return result;
        }

        /// <summary>
        /// Sets the kind of text stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="kind">The kind.</param>
        public static void SetTextKind(this SPSAttribute attribute, MetaInfo.TextKind kind)
        {
            attribute.SPSMetaInfo["TextKind"] = kind.ToString();

            // ContainsHtml is set only for string-typed attributes. It is never cleared when the
            // kind is later changed back to a non-HTML kind.
            if (kind.In(MetaInfo.TextKind.Html, MetaInfo.TextKind.HtmlSnippet)
                && attribute.AttributeValueType
                    .In(AttributeType.ShorterString, AttributeType.ShortString, AttributeType.Text))
                attribute.SPSMetaInfo["ContainsHtml"] = "True";
        }

        /// <summary>
        /// Gets the kind of blob stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The kind of blob as from the metainfo item BlobKind or the default kind 
        /// if metainfo item BlobKind is not defined for this attribute.</returns>
        public static MetaInfo.BlobKind GetBlobKind(this SPSAttribute attribute)
        {
            MetaInfo.BlobKind result = MetaInfo.BlobKind.Binary;

            string valueStr = attribute.SPSMetaInfo["BlobKind"];

            if (!string.IsNullOrWhiteSpace(valueStr) && Enum.IsDefined(typeof(MetaInfo.BlobKind), valueStr))
                result = (MetaInfo.BlobKind)Enum.Parse(typeof(MetaInfo.BlobKind), valueStr);

            return result;
        }

        /// <summary>
        /// Gets the kind of blob stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The kind of blob as from the metainfo item BlobKind or the default kind 
        /// if metainfo item BlobKind is not defined for this attribute.</returns>
        public static MetaInfo.BlobKind GetBlobKind(this ObjectAttribute attribute)
        {
            // A timestamp attribute always reports TimeStamp, whatever its BlobKind meta info
            // says.
            if (attribute.IsTimeStamp == AttributeTimeStamp.TimeStamp)
                return MetaInfo.BlobKind.TimeStamp;

            MetaInfo.BlobKind result = MetaInfo.BlobKind.Binary;

            SchemaMetaInfo metaInfo = attribute.MetaInfo.ContainsKey("BlobKind") ? attribute.MetaInfo["BlobKind"] : null;

            if (!string.IsNullOrWhiteSpace(metaInfo?.Value) && Enum.IsDefined(typeof(MetaInfo.BlobKind), metaInfo.Value))
                result = (MetaInfo.BlobKind)Enum.Parse(typeof(MetaInfo.BlobKind), metaInfo.Value);

            return result;
        }

        /// <summary>
        /// Sets the kind of blob stored in this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="kind">The kind values.</param>
        public static void SetBlobKind(this SPSAttribute attribute, MetaInfo.BlobKind kind)
        {
            attribute.SPSMetaInfo["BlobKind"] = kind.ToString();
        }


        /// <summary>
        /// Gets the "sort order" for attributes as defined in metainfo item AttributeSortOrder.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>A double value</returns>
        /// <remarks>
        /// The sort order may influence the placement of the attribute in the Manager-UI.
        /// As a standard, the default is 10.
        /// </remarks>
        public static double GetAttributeSortOrder(this SPSAttribute attribute)
        {
            string valueStr = attribute.SPSMetaInfo["AttributeSortOrder"];

            double value;

            // Parsing uses the invariant culture, matching the setter, so "2.5" reads back the
            // same whatever the thread culture is. A missing or unparsable value gives 10.
            if (!double.TryParse(valueStr, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                value = 10.0;

            return value;
        }

        /// <summary>
        /// Gets the "sort order" for attributes as defined in metainfo item AttributeSortOrder.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>A double value</returns>
        /// <remarks>
        /// The sort order may influence the placement of the attribute in the Manager-UI.
        /// As a standard, the default is 10.
        /// </remarks>
        public static double GetAttributeSortOrder(this ObjectAttribute attribute)
        {
            double value = 10.0;

            SchemaMetaInfo metaInfo = attribute.MetaInfo.ContainsKey("AttributeSortOrder") ? attribute.MetaInfo["AttributeSortOrder"] : null;

            // TryParse writes 0 on failure before this line resets it to 10. A missing key leaves
            // the initial 10.
            if (metaInfo != null && !double.TryParse(metaInfo.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                value = 10.0;

            return value;
        }

        /// <summary>
        /// Sets the sort order for this attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="sortOrder">The sort order.</param>
        public static void SetAttributeSortOrder(this SPSAttribute attribute, double sortOrder)
        {
            // Written in the invariant culture so the getters can parse it back, for example 2.5
            // is stored as "2.5", not "2,5".
            attribute.SPSMetaInfo["AttributeSortOrder"] = sortOrder.ToString(CultureInfo.InvariantCulture);
        }


        /// <summary>
        /// Gets the where clause defined for this attribute. <see cref="SPSAttribute.SPSMetaInfo" />
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>System.String.</returns>
        public static string GetAttributeWhereClause(this SPSAttribute attribute)
        {
            return attribute.SPSMetaInfo["WhereClause"];
        }

        /// <summary>
        /// Gets the where clause defined for this attribute. <see cref="SPSAttribute.SPSMetaInfo" />
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>System.String.</returns>
        public static string GetAttributeWhereClause(this ObjectAttribute attribute)
        {
            // Returns null when the key is absent. This differs from the SPSAttribute overload,
            // which uses the indexer directly.
            return attribute.MetaInfo.ContainsKey("WhereClause") ? attribute.MetaInfo["WhereClause"].Value : null;
        }

        /// <summary>
        /// Sets the where clause defined for this attribute. <see cref="SPSAttribute.SPSMetaInfo" />
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="whereClause">The where clause.</param>
        public static void SetAttributeWhereClause(this SPSAttribute attribute, string whereClause)
        {
            attribute.SPSMetaInfo["WhereClause"] = whereClause;
        }


        /// <summary>
        /// If true, the class is accessible using PowerLink-Tools with numeric IDs. In a node class, the 
        /// class instance IDs are single numbers like 2752515, whereas in a relation class,
        /// they are consist of two numbers like 1048576-5483. This metainfo key defines if also a 
        /// simple number in an extended relation class should be accepted as a valid ID.
        /// </summary>
        /// <param name="cls">The class.</param>
        /// <returns>bool.</returns>
        /// <remarks>
        /// Metainfo key: PLTOExistsEOID.
        /// </remarks>
        public static bool PltoExistsEoid(this SPSClass cls)
        {
            string valueStr = cls.SPSMetaInfo["PLTOExistsEOID"];

            // The value is trimmed before comparing, so " Yes " counts as true.
            return !string.IsNullOrWhiteSpace(valueStr) && valueStr.Trim().InOic("true", "yes", "on", "1");
        }

        /// <summary>
        /// If true, the class is accessible using PowerLink-Tools with numeric IDs. In a node class, the 
        /// class instance IDs are single numbers like 2752515, whereas in a relation class,
        /// they are consist of two numbers like 1048576-5483. This metainfo key defines if also a 
        /// simple number in an extended relation class should be accepted as a valid ID.
        /// </summary>
        /// <param name="cls">The class.</param>
        /// <returns>bool.</returns>
        /// <remarks>
        /// Metainfo key: PLTOExistsEOID.
        /// </remarks>
        public static bool PltoExistsEoid(this ObjectClass cls)
        {
            string valueStr = cls.MetaInfo.ContainsKey("PLTOExistsEOID") ? cls.MetaInfo["PLTOExistsEOID"].Value : null;

            return !string.IsNullOrWhiteSpace(valueStr) && valueStr.Trim().InOic("true", "yes", "on", "1");
        }


        /// <summary>
        /// Returns if this class may have NULL values.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>bool.</returns>
        public static bool IsNullable(this SPSAttribute attribute)
        {
            return attribute.AllowNull == AttributeAllowNull.AllowNull;
        }

        /// <summary>
        /// Returns if this class may have NULL values.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>bool.</returns>
        public static bool IsNullable(this ObjectAttribute attribute)
        {
            return attribute.AllowNull == AttributeAllowNull.AllowNull;
        }



        /// <summary>
        /// Returns the value of the metainfo key IsFlag. If IsFlag=True
        /// then this soft enum table can also be used as a boolean bit array.
        /// </summary>
        /// <param name="cls">The SPSClass.</param>
        /// <returns>System.Boolean.</returns>
        /// <remarks>
        /// Note that this will also return true, if the IsFlag-Flag has some other capitalization
        /// such as "trUE".
        /// </remarks>
        public static bool PickupIsFlag(this SPSClass cls)
        {
            // IsFlag is only considered on pickup tables. Any other class type gives false
            // whatever the meta info says.
            if (cls.ClassType == ObjectClassType.PickupTable)
            {
                string valueStr = cls.SPSMetaInfo["IsFlag"];

                if (string.Equals(valueStr, "True", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the metainfo key IsFlag. If IsFlag=True
        /// then this soft enum table can also be used as a boolean bit array.
        /// </summary>
        /// <param name="cls">The ObjectClass.</param>
        /// <returns>System.Boolean.</returns>
        /// <remarks>
        /// Note that this will also return true, if the IsFlag-Flag has some other capitalization
        /// such as "trUE".
        /// </remarks>
        public static bool PickupIsFlag(this ObjectClass cls)
        {
            if (cls.ClassType == ObjectClassType.PickupTable)
            {
                SchemaMetaInfo metaInfo = cls.MetaInfo.ContainsKey("IsFlag") ? cls.MetaInfo["IsFlag"] : null;

                if (metaInfo != null && string.Equals(metaInfo.Value, "True", StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Gets the date when the item was introduced in the schema (IntroductionDate).
        /// <see cref="SPSBase.SPSMetaInfo"/>
        /// </summary>
        /// <param name="schemaItem">The schema item.</param>
        /// <returns>DateTime? if the metainfo item is set or null otherwise.</returns>
        public static DateTime? GetIntroductionDate(this SPSBase schemaItem)
        {
            if (!schemaItem.SPSMetaInfo.ContainsKey("IntroductionDate"))
                return null;

            DateTime result;
            // The date is parsed with the invariant culture, and a value without a zone is taken
            // as local time. An unparsable value gives null, the same as a missing key.
            return DateTime.TryParse(schemaItem.SPSMetaInfo["IntroductionDate"],
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result)
                ? result
                : (DateTime?)null;
        }

        /// <summary>
        /// Gets the date when the item was introduced in the schema (IntroductionDate).
        /// <see cref="SPSBase.SPSMetaInfo"/>
        /// </summary>
        /// <param name="schemaItem">The schema item.</param>
        /// <returns>DateTime? if the metainfo item is set or null otherwise.</returns>
        public static DateTime? GetIntroductionDate(this BasicSchemaPublicClass schemaItem)
        {
            if (!schemaItem.MetaInfo.ContainsKey("IntroductionDate"))
                return null;

            DateTime result;
            return DateTime.TryParse(schemaItem.MetaInfo["IntroductionDate"].Value,
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result)
                ? result
                : (DateTime?)null;
        }

        /// <summary>
        /// Gets the product version when the item was introduced in the schema (IntroductionVersion).
        /// <see cref="SPSBase.SPSMetaInfo"/>
        /// </summary>
        /// <param name="schemaItem">The schema item.</param>
        /// <returns>Version or null if the metainfo item is not set.</returns>
        public static Version GetIntroductionVersion(this SPSBase schemaItem)
        {
            if (!schemaItem.SPSMetaInfo.ContainsKey("IntroductionVersion"))
                return null;

            Version version;

            // A value that is present but is not a valid version, for example "5" with no minor
            // part, also gives null.
            if (Version.TryParse(schemaItem.SPSMetaInfo["IntroductionVersion"], out version))
                return version;

            return null;
        }

        /// <summary>
        /// Gets the product version when the item was introduced in the schema (IntroductionVersion).
        /// <see cref="SPSBase.SPSMetaInfo"/>
        /// </summary>
        /// <param name="schemaItem">The schema item.</param>
        /// <returns>Version or null if the metainfo item is not set.</returns>
        public static Version GetIntroductionVersion(this BasicSchemaPublicClass schemaItem)
        {
            if (!schemaItem.MetaInfo.ContainsKey("IntroductionVersion"))
                return null;

            Version version;

            if (Version.TryParse(schemaItem.MetaInfo["IntroductionVersion"].Value, out version))
                return version;

            return null;
        }



        /// <summary>
        /// Gets the class belonging to a relation class' "other side".
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>ObjectClass.</returns>
        /// <example>
        /// For example, if there is a relation class A_2_B and the attribute being
        /// worked with belongs to B, then this will return A.
        /// </example>
        public static ObjectClass PickupClass(this ObjectAttribute attribute)
        {
            // Returns the other side only when it is a pickup table. Otherwise it returns null.
            return attribute.RelationOtherSide == null ||
                attribute.RelationOtherSide.ClassType != ObjectClassType.PickupTable
                ? null
                : attribute.RelationOtherSide;
        }



        /// <summary>
        /// Retrieves a list of objects related to this object, using a simpler interface compared to PowerLink.
        /// </summary>
        /// <param name="spsObject">The sps object.</param>
        /// <param name="classname">Name of the class.</param>
        /// <param name="attributename">Name of the attribute.</param>
        /// <param name="whereclause">The where clause.</param>
        /// <returns>SPSObject[].</returns>
        public static SPSObject[] RelatedObjects(this SPSObject spsObject, string classname, string attributename, string whereclause = null)
        {
            // The class and attribute are looked up by name in the schema reader. The attribute
            // must be a relation end, because ImplementedRelation and RelationOtherSide are read
            // without checks.
            var attribute = SPSDataEngineSchemaReader.ObjectClasses[classname].AttributeTable[attributename];
            var subClass = attribute.RelationOtherSide;
            // The filter runs on the opposite end of the relation. If this attribute is the left
            // role, the right attribute is used, and otherwise the left one.
            var subAttribute = attribute.RoleInRelation == AttributeRelationRole.Left ? attribute.ImplementedRelation.RightAttribute : attribute.ImplementedRelation.LeftAttribute;

            // Gets the column expression that gives each loaded row's type ID, so that every
            // related object can be fetched with its own type.
            var cr = DataLayerUtils.TypeIdColumn(subClass);
            List<SPSObject> objects = new List<SPSObject>();

            // Tracks object IDs already handled, so an object returned by several rows (for
            // example through more than one relation row) is loaded and added only once.
            HashSet<Guid> oids = new HashSet<Guid>();

            // The parent ID is embedded as a quoted literal with single quotes doubled, so a quote
            // in the value cannot end the literal early. The caller's whereclause is appended
            // unchanged after " AND ", so it must already be valid, escaped filter text. If
            // whereclause is null or empty, RemoveEmptyEntries drops it and the filter is only the
            // ID match.
            DataTable table = FragmentRequestBase.SimpleLoad(subClass.ID, "[Expression-ObjectID] AS [ObjectID]," + cr.Data + " AS [TypeID]",
                Strings.Join(" AND ", StringSplitOptions.RemoveEmptyEntries,
                    subAttribute.Name + ".[ID]='" + spsObject[classname]["ID"]?.ToString().Replace("'", "''") + "'", whereclause));

            foreach (DataRow row in table.Rows)
            {
                // Rows with a null ObjectID or TypeID are skipped, because both values are needed
                // to load the object and casting a DBNull to Guid would throw.
                if (!row.IsNull("ObjectID") && !row.IsNull("TypeID"))
                {
                    Guid objectid = (Guid)row["ObjectID"];

                    if (!oids.Contains(objectid))
                    {
                        var obj = ObjectRequest.GetSPSObject((Guid)row["TypeID"], objectid);
                        // This checks IsEmpty on the source object, not on the loaded one, so when
                        // the source is empty no related objects are returned at all. A null
                        // result from GetSPSObject is skipped, but its ID is still recorded below.
                        if (obj != null && !spsObject.IsEmpty)
                            objects.Add(obj);

                        oids.Add(objectid);
                    }
                }
            }

            return objects.ToArray();
        }

        /// <summary>
        /// Method creates a journal entry for this object. Just as the Manager-UI works, you need to create these
        /// journal entries manually.
        /// </summary>
        /// <param name="spsObject">The sps object.</param>
        /// <param name="userFragmentId">The user fragment identifier.</param>
        /// <param name="htmlText">The html text.</param>
        /// <param name="journalKind">Kind of the journal.</param>
        /// <param name="visibleInPortal">if set to <c>true</c>, the journal entry will be visible in the employee portal.</param>
        /// <param name="publish">if set to <c>true</c>, the journal entry will be automatically published.</param>
        /// <param name="parameters">Additional parameters such as IDs.</param>
        /// <returns>The new journal entry ID.</returns>
        /// <remarks>
        /// Journal entries are ways of informing an operator that something of iterest happened to the object.
        /// <see cref="ActivityAction"/>
        /// </remarks>
        public static Guid CreateJournalEntry(
            this SPSObject spsObject,
            Guid userFragmentId,
            string htmlText,
            global::talnerex.SPS.Contracts.ServiceManager.DataContracts.ActivityAction journalKind,
            bool visibleInPortal = false,
            bool publish = true,
            params JournalEntryParameterBase[] parameters)
        {
            // The journal kind is passed as its integer value. The entry is bound to this object's
            // ObjectID and TypeID.
            var journalEntry = new JournalEntry(spsObject.ObjectID, spsObject.TypeID, (int)journalKind)
            {
                Creator = userFragmentId,
                Comments = htmlText,
                VisibleInPortal = visibleInPortal,
                Publish = publish
            };

            // Parameters are added in the order given. A params call with no extra arguments gets
            // an empty array, so the loop then simply does nothing.
            foreach (var p in parameters)
                journalEntry.Parameters.Add(p);

            // The entry is only persisted here. Building the JournalEntry above does not store
            // anything by itself.
            return JournalManager.AddJournalEntry(journalEntry);
        }



        /// <summary>
        /// Translation of a short name of a data type used in many places for an attribute or query item.
        /// </summary>
        /// <param name="attributeType">Type of the attribute.</param>
        /// <param name="isTimeStamp">if set to <c>true</c>, the type is a time stamp.</param>
        /// <returns>Human readable name as a string.</returns>
        public static string ToShortString(this AttributeType attributeType, bool isTimeStamp = false)
        {
            // Timestamps are shown as a byte array whatever attributeType says, so this check must
            // come before the switch.
            if (isTimeStamp)
                return "Byte-array";

            switch (attributeType)
            {
                case AttributeType.VirtualRelationEnd:
                    return "Virtual Relation-end";

                case AttributeType.ExpressionGuid:
                    return "Expression-Guid";

                case AttributeType.ShorterString:
                    return "Short String";

                case AttributeType.CurrencyCode:
                    return "Currency Code";
            }

            // Any other member is shown by its enum name with every "Type" substring removed.
            return attributeType.ToString().Replace("Type", "");
        }

        /// <summary>
        /// Translation of a short name of a data type used in many places for an attribute or query item.
        /// </summary>
        /// <param name="attributeType">Type of the attribute.</param>
        /// <returns>Human readable name as a string.</returns>
        public static string ToShortString(this Query.AttributeType attributeType)
        {
            switch (attributeType)
            {
                case Query.AttributeType.VirtualRelationEnd:
                    return "Virtual Relation-end";

                case Query.AttributeType.ExpressionGuid:
                    return "Expression-Guid";

                case Query.AttributeType.Asterisk:
                    return "Asterisk";

                case Query.AttributeType.BooleanExpression:
                    return "Boolean Expression";

                case Query.AttributeType.ByteArray:
                    return "Byte-array";
            }

            // The same fallback as the other overload: the enum name with "Type" removed.
            return attributeType.ToString().Replace("Type", "");
        }

        /// <summary>
        /// Returns true if this attribute is of a kind that contains a string value.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>System.Boolean.</returns>
        public static bool IsString(this SPSAttribute attribute)
        {
            return attribute.AttributeValueType.In(AttributeType.Text, AttributeType.ShortString, AttributeType.ShorterString);
        }

        /// <summary>
        /// Returns true if this attribute is of a kind that contains a string value.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>System.Boolean.</returns>
        public static bool IsString(this ObjectAttribute attribute)
        {
            return attribute.AttributeValueType.In(AttributeType.Text, AttributeType.ShortString, AttributeType.ShorterString);
        }

        /// <summary>
        /// Determines whether this instance is multi or typeless.
        /// </summary>
        /// <param name="cls">The cls.</param>
        /// <returns><c>true</c> if this instance is multi or typeless; otherwise, <c>false</c>.</returns>
        public static bool IsMultiOrTypeless(this ObjectClass cls)
        {
            // True when the class is used multiple times in some type, or when no type uses it at
            // all.
            return cls.IsUsedMultipleInAnyType || cls.UsedInTypeTable.Count == 0;
        }





        /// <summary>
        /// Converts an attribute type into a native C# type for convenience.
        /// </summary>
        /// <param name="type">The data type.</param>
        /// <returns>The name of the type.</returns>
        public static string ToCsharpType(this AttributeType type)
        {
            switch (type)
            {
                case AttributeType.ShortString:
                case AttributeType.Text:
                case AttributeType.ShorterString:
                case AttributeType.CurrencyCode:
                    return "string";

                case AttributeType.Guid:
                case AttributeType.VirtualRelationEnd:
                case AttributeType.ExpressionGuid:
                    return "Guid";

                case AttributeType.Integer:
                    return "int";

                case AttributeType.Time:
                    return "DateTime";

                case AttributeType.LongInteger:
                    return "long";

                case AttributeType.Float:
                    return "double";

                case AttributeType.Currency:
                case AttributeType.Decimal:
                    return "decimal";

                case AttributeType.Bit:
                case AttributeType.Boolean:
                    return "bool";

                case AttributeType.Blob:
                case AttributeType.VariableBinary:
                    return "byte[]";

                // Any attribute type not listed above maps to "object".
                default:
                    return "object";
            }
        }

        /// <summary>
        /// Converts an attribute type into a native C# type for convenience.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>The name of the type.</returns>
        public static string ToCsharpType(this SPSAttribute attribute)
        {
            return attribute.AttributeValueType.ToCsharpType();
        }

        /// <summary>
        /// Returns a human readable String from the AttributeType.
        /// </summary>
        /// <param name="attributeType">Type of the attribute.</param>
        /// <returns>System.String.</returns>
        [Obsolete("Please use ToAttributeTypeName() instead. This method will be removed in a future version.", true)]
        public static string ToAttributeName(this AttributeType attributeType)
        {
            // Because the Obsolete attribute has error set to true, any call to this method fails
            // to compile. It is kept only for binary callers.
            return attributeType.ToAttributeTypeName();
        }

        /// <summary>
        /// Returns a human readable String from the AttributeType.
        /// </summary>
        /// <param name="attributeType">Type of the attribute.</param>
        /// <returns>System.String.</returns>
        public static string ToAttributeTypeName(this AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.ShortString:
                    return "String";

                case AttributeType.Guid:
                    return "GUID";

                case AttributeType.Integer:
                    return "Integer";

                case AttributeType.Time:
                    return "Time";

                case AttributeType.LongInteger:
                    return "Long-Integer";

                case AttributeType.Float:
                    return "Float";

                case AttributeType.Blob:
                    return "Blob";

                case AttributeType.VirtualRelationEnd:
                    return "Virtual relation-end";

                case AttributeType.Text:
                    return "Text";

                case AttributeType.Boolean:
                    return "Boolean";

                case AttributeType.Decimal:
                    return "Decimal";

                case AttributeType.ExpressionGuid:
                    return "Expression-GUID";

                case AttributeType.Bit:
                    return "Bit";

                case AttributeType.VariableBinary:
                    return "Variable Binary";

                case AttributeType.ShorterString:
                    return "Short String";

                case AttributeType.Currency:
                    return "Currency";

                case AttributeType.CurrencyCode:
                    return "Currency-Code";

                default:
                    return attributeType.ToString().Replace("Type", "");
            }
        }





        /// <summary>
        /// Returns the name of the specified SPSBase schema item, adding brackets if neccesary.
        /// </summary>
        /// <param name="schemaItem">The SPSBase schema item acting as a container of
        /// anything like ObjectClass, ObjectAttribute, ObjectRelation, SPSType, 
        /// SPSClass and SPSAttribute.</param>
        /// <returns>The name of the SPSBase schema item</returns>
        /// <remarks>
        /// If the name of the schema item contains hyphens, the returned name will
        /// be enclosed in square brackets and should then be usable in various SQL
        /// statements. If no hypen was found, the name is returned unchanged.
        /// </remarks>
        public static string BName(this SPSBase schemaItem)
        {
            // Only hyphens trigger the brackets. Other characters that are special in SQL, and
            // names that already contain ']', are returned unchanged.
            return schemaItem.Name.Contains("-") ? "[" + schemaItem.Name + "]" : schemaItem.Name;
        }

        public static string GetDisplayName(this SPSType schemaItem)
        {
            // Only BasicSchemaObjectType gets a fallback name. Any other type with a blank
            // DisplayName returns that blank value, not its Name.
            return string.IsNullOrWhiteSpace(schemaItem.DisplayName) && string.Equals(schemaItem.Name, "BasicSchemaObjectType")
                ? "SchemaType"
                : schemaItem.DisplayName;
        }

        public static string GetDisplayName(this SPSClass schemaItem)
        {
            if (!string.IsNullOrWhiteSpace(schemaItem.DisplayName))
                return schemaItem.DisplayName;
            else if (string.Equals(schemaItem.Name, "BasicSchemaObjectClass"))
                return "SchemaClass";
            else if (string.Equals(schemaItem.Name, "BasicSchemaObjectType"))
                return "SchemaType";
            else
                return schemaItem.Name;
        }


        /// <summary>
        /// Returns true, if the string is suitable as a designation in PortalIntegrationEngine statements.
        /// Basically this ensures that it doesn't contain funny characters like hyphens etc. (other than
        /// explicitly allowed characters, of course).
        /// </summary>
        /// <param name="value">The String to test.</param>
        /// <param name="allowedCharacters">An optional array of characters which are allowed 
        /// in addition to the letters and digits.</param>
        /// <returns>bool.</returns>
        /// <remarks>
        /// The string may contain any letter or any of the allowed characters in any place and
        /// digits in any place but the first in the string.
        /// </remarks>
        public static bool IsFieldDesignation(this string value, params char[] allowedCharacters)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                // A digit in the first position is rejected, so "1abc" fails while "a1" passes.
                // Letters follow char.IsLetter, so non-ASCII letters are accepted too.
                if (char.IsLetter(c) || (char.IsDigit(c) && i > 0) || c.In(allowedCharacters))
                    continue;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the attributes of this class as an array.
        /// </summary>
        /// <param name="cls">The this SPSClass.</param>
        /// <returns>SPSAttribute[].</returns>
        public static SPSAttribute[] AllAttributes(this SPSClass cls)
        {
            var s = new List<SPSAttribute>();
            // The collection is enumerated as SPSAttribute, so each element is cast, and an
            // element of another type would throw.
            foreach (SPSAttribute attr in cls.AttributeCollection)
                s.Add(attr);

            return s.ToArray();
        }
    }
}
