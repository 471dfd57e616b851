/*
 * Turns a data object definition into a help type description. The constructor copies the
 * definition's documentation, title, name and multi-currency flag. DescribeType emits those values
 * as JSON through DataObjectMemberInfo. GetProperties lists the object's members as its columns,
 * then its tables, then a fixed integer ID member, using the column mapping and title rules from
 * TableTypeDescriptor.
 */
using System;
using Valnonex.Persistence.Contracts;
using System.Linq;
using System.Collections.Generic;
using Valnonex.Services.Description.Contracts;
using Valnonex.Services.Description;
using MemberInfo = Valnonex.Services.Description.Contracts.MemberInfo;

namespace Valnonex.Pandora.BizLogic.Help.Descriptors
{
    /// <summary>
    /// Member shape used to serialize a data object's type description, adding the multi-currency
    /// flag to the inherited fields.
    /// </summary>
    public class DataObjectMemberInfo : MemberInfo
    {
        public bool MultiCurrencies { get; set; }
    }
    public class DataObjectTypeDescriptor : TypeDescriptor
    {
        readonly DataObjectInfo _dataObject;

        public DataObjectTypeDescriptor(DataObjectInfo dataObject)
        {
            _dataObject = dataObject;

            Documentation = dataObject.Documentation;
            Title = dataObject.Title;

            Type = _dataObject.Name;
            
            MultiCurrencies = _dataObject.MultiCurrencies;
        }

        public bool MultiCurrencies { get; set; }

        public override Newtonsoft.Json.Linq.JToken DescribeType(IDescribeOptions options)
        {
            // The base result is discarded; the returned token is built only from the four values
            // set below.
            base.DescribeType(options);

            return Newtonsoft.Json.Linq.JObject.FromObject(new DataObjectMemberInfo()
            {
                Documentation = Documentation,
                Title = Title,
                Type = Type,
                MultiCurrencies = MultiCurrencies
            });
        }


        public override IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options)
        {
            var localizationKeys = new Dictionary<Guid, string>();

            var dataObject = _dataObject;
            // dataObject is the same instance as _dataObject, so a null column list is replaced on
            // the shared definition itself and stays replaced for later calls.
            if (dataObject.Columns == null)
            {
                var emptyColumns = new ColumnInfo[] { };
                dataObject.Columns = emptyColumns;
            }

            // The projections run only when the caller enumerates the result. localizationKeys
            // stays empty, so GetTitle falls back to each column's own Title.
            var properties = _dataObject.Columns.Select((c) =>
            {
                var member = TableTypeDescriptor.GetPropertyMemberDescriptor(c);
                member.Title = TableTypeDescriptor.GetTitle(c, localizationKeys);

                member.TypeDescriptor = new TypeDescriptor { Type = c.Type.ToString() };
                return member;
            }).Union(
                _dataObject.Tables.Select((t) =>
                {
                    var tablemember = new MemberDescriptor();
                    // Array tables are wrapped so that their member reads as a list of the table
                    // type rather than a single row.
                    tablemember.TypeDescriptor = t.IsArray ? (ITypeDescriptor)new ArrayTypeDescriptor(new TableTypeDescriptor(t, null, null)) : new TableTypeDescriptor(t, null, null);
                    tablemember.Name = t.Name;
                    tablemember.Title = t.Title;
                    tablemember.Documentation = t.Documentation;
                    return tablemember;
                })
            ).Union(new IMemberDescriptor[]
            {
                new MemberDescriptor
                {
                    // This integer ID member is appended after the columns and tables.
                    Name = "ID",
                    Title = "ID",
                    TypeDescriptor = new TypeDescriptor{Type = ColumnType.Int.ToString()}
                }
            });

            return properties;
        }

        protected override void AddExtraInfoToDescription(Newtonsoft.Json.Linq.JObject type)
        {
            type.Add("Title", Title);
        }
    }
}
