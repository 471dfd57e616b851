/*
 * Checks the rules of the contract types through their public members alone: parsing dialog
 * parameters from a query string, deep copying and typed property lookup of layout items, binding
 * factories, equality of change descriptors, ordering of customizations, reading operation
 * parameters from JSON, hashing operations, cutting a PowerShell param block, the widget type JSON
 * converter, and building role permissions from security settings. Each test builds its own inputs
 * and asserts on the results, and no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnerex.SPS.BizLayer.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Pandora.Contracts.Security;
using Xunit;

namespace Valnonex.Tests.Part008
{
    public class ContractRulesTests
    {
        [Fact]
        public void Dialog_parameters_are_parsed_from_the_query_string()
        {
            var g1 = Guid.NewGuid();
            var g2 = Guid.NewGuid();
            // The string holds three pairs: ids carries a comma list whose middle entry is not a
            // Guid, mode has a value, and flag has no equals sign.
            var context = new DialogActionContext(Guid.NewGuid()) { Parameters = "ids=" + g1 + ",x," + g2 + "&mode=edit&flag" };

            // The pair without a value is dropped, so only two keys remain, and ids keeps its raw
            // comma list unchanged.
            Assert.Equal(new Dictionary<string, string> { { "ids", g1 + ",x," + g2 }, { "mode", "edit" } }, context.ParseParameters());
            // Read as an array, ids keeps its two Guids in order and skips x, the entry that does
            // not parse.
            Assert.Equal(new[] { g1, g2 }, context.GetParameterArrayValue("ids"));
            // A key that is absent gives an empty array, and a context whose parameters were never
            // set parses to an empty dictionary.
            Assert.Empty(context.GetParameterArrayValue("other"));
            Assert.Empty(new DialogActionContext(Guid.Empty).ParseParameters());
        }

        [Fact]
        public void Layout_item_copy_is_deep_and_getters_convert_property_values()
        {
            // The property is stored as sizeX but read below as SIZEX, so lookup by name ignores
            // case.
            var child = new LayoutItem { Name = "child", Properties = new[] { new LayoutItemProperty("sizeX", "10") } };
            var origin = new LayoutItem { Id = Guid.NewGuid(), Name = "root", ControlName = "grid", Type = 1, Items = new[] { child } };
            origin.AddProperty(new LayoutItemProperty("Visible", "true"));
            origin.AddProperty(new LayoutItemProperty("Width", "wide"));

            // The copy constructor copies the child items and their properties, so the edits below
            // change only the copy.
            var copy = new LayoutItem(origin);
            copy.Items[0].Properties[0].Value = "20";
            copy.Properties[0].Value = "false";

            // child still reads 10 although the copy's child was set to 20, which shows that the
            // children were copied and not shared.
            Assert.Equal(10, child.GetIntProperty("SIZEX"));
            Assert.True(origin.GetBoolProperty("visible"));
            Assert.Equal(20, copy.Items[0].GetIntProperty("sizeX", 0));
            // wide does not parse as an integer, so the getter without a default returns null,
            // while the missing Height falls back to the default it is given.
            Assert.Null(origin.GetIntProperty("Width"));
            Assert.Equal(5, origin.GetIntProperty("Height", 5));
            Assert.Equal("d", origin.GetString("Height", "d"));
            // Passing false leaves Items null, so this copy leaves out the children.
            Assert.Null(new LayoutItem(origin, false).Items);

            // A JSON round trip keeps the properties added through AddProperty, and the lookup by
            // width again ignores case.
            var back = JsonConvert.DeserializeObject<LayoutItem>(JsonConvert.SerializeObject(origin));
            Assert.Equal("wide", back.GetString("width"));
        }

        [Fact]
        public void Property_bindings_name_their_mapping()
        {
            // Each factory sets MappingType to match its own name, and FromChild keeps its three
            // arguments as property name, mapping name and value type.
            var child = PropertyBindingInfo.FromChild("items", "Name", MappingValueType.Object);
            Assert.Equal((MappingType.Child, "items", "Name", MappingValueType.Object),
                (child.MappingType, child.PropertyName, child.MappingName, child.MappingValueType));

            // FromAttribute and FromParent leave PropertyName null.
            var attribute = PropertyBindingInfo.FromAttribute("Title");
            Assert.Equal((MappingType.Attribute, null, "Title"), (attribute.MappingType, attribute.PropertyName, attribute.MappingName));

            var parent = PropertyBindingInfo.FromParent(MappingValueType.ObjectName);
            Assert.Equal((MappingType.Parent, null, MappingValueType.ObjectName), (parent.MappingType, parent.PropertyName, parent.MappingValueType));
            Assert.Equal(MappingType.Self, PropertyBindingInfo.FromSelf().MappingType);
        }

        [Fact]
        public void Change_object_descriptors_compare_by_name_id_and_pickup_value()
        {
            var id = Guid.NewGuid();
            // CreateForSchemaCi gives the name SchemaObjectType, the id and no pickup value, so it
            // equals the descriptor built by hand and hashes the same.
            var ci = ChangeObjectDescriptor.CreateForSchemaCi(id);

            Assert.Equal(ci, new ChangeObjectDescriptor("SchemaObjectType", id, null));
            Assert.Equal(ci.GetHashCode(), new ChangeObjectDescriptor("SchemaObjectType", id, null).GetHashCode());
            // The DD factory with the same id gives a descriptor that is not equal to the CI one.
            Assert.NotEqual(ci, ChangeObjectDescriptor.CreateForSchemaDd(id));
            // ToString prints the name followed by the id, or by the pickup value when one is
            // given, as in Colors: 3.
            Assert.Equal("SchemaObjectType: " + id, ci.ToString());
            Assert.Equal("Colors: 3", ChangeObjectDescriptor.CreateForPickupValue("Colors", 3).ToString());
        }

        [Fact]
        public void Customizations_sort_partner_first_then_legacy_then_by_order()
        {
            // partner has the highest Order yet sorts first because PartnerCustomization is set,
            // and legacy, a TemplateViewCustomization, comes before the plain ones despite its
            // Order of 5.
            var partner = new TemplateCustomization { Order = 9, PartnerCustomization = true };
            var legacy = new TemplateViewCustomization { Order = 5 };
            var first = new TemplateCustomization { Order = 1 };
            var second = new TemplateCustomization { Order = 2 };

            var sorted = new ICustomizable[] { second, legacy, first, partner }.OrderBy(c => c, new CustomizationComparer()).ToArray();

            // The expected order is partner, then legacy, then first and second by ascending
            // Order.
            Assert.Equal(new ICustomizable[] { partner, legacy, first, second }, sorted);
            // A null second argument compares as equal and does not throw.
            Assert.Equal(0, new CustomizationComparer().Compare(first, null));
        }

        [Fact]
        public void Operation_parameter_description_is_read_from_its_json()
        {
            var array = new OperationParameterDescription("ids", JToken.Parse(
                "{\"Type\":\"[System_Int32]\",\"ReferenceTo\":\"Item\",\"Required\":true,\"Documentation\":\"d\",\"Location\":\"Query\"}"));
            // The bracketed System_Int32 becomes Int32 [ ], and the referenced type Item is added
            // in parentheses.
            Assert.Equal("Int32 [ ] (Item)", array.Type);
            // The link searches for the type name, with the underscore turned into a dot.
            Assert.StartsWith("https://docs.microsoft.com/en-us/search/index?search=System.Int32", array.Link);
            Assert.True(array.IsRequired);
            Assert.True(array.IsVisible);
            Assert.Equal("d", array.Description);
            Assert.Equal("Query", array.Location);

            // For this obsolete void parameter the type reads as Nothing, the description is null
            // although documentation is given, and the parameter is hidden.
            var nothing = new OperationParameterDescription("r", JToken.Parse("{\"Type\":\"System_Void\",\"Obsolete\":true,\"Documentation\":\"d\"}"));
            Assert.Equal("Nothing", nothing.Type);
            Assert.Null(nothing.Description);
            Assert.False(nothing.IsVisible);

            // A custom type name keeps only its last underscore segment, Order, and gets no link.
            var custom = new OperationParameterDescription("c", JToken.Parse("{\"Type\":\"My_Module_Order\"}"));
            Assert.Equal("Order", custom.Type);
            Assert.Null(custom.Link);

            // With null JSON only the name is set: the type is null, the parameter is not required
            // and it stays visible.
            var bare = new OperationParameterDescription("b", null);
            Assert.Equal(("b", null, false, true), (bare.Name, bare.Type, bare.IsRequired, bare.IsVisible));
        }

        [Fact]
        public void Operation_hash_keeps_every_field_when_one_is_null()
        {
            // The two descriptors differ only in ImplementationType, while their other fields stay
            // null, and their hashes must still differ.
            var a = new OperationDescriptorEx { ImplementationType = "A", HttpMethod = "GET", RouteTemplate = "api/x" };
            var b = new OperationDescriptorEx { ImplementationType = "B", HttpMethod = "GET", RouteTemplate = "api/x" };

            Assert.NotEqual(a.GetHashCode(), b.GetHashCode());
            // The key is the route template, then the lower-cased implementation type, then the
            // lower-cased method, joined as api/x, a and get.
            Assert.Equal("api/x::a:get", a.UniqKey);
        }

        [Fact]
        public void Param_block_spans_its_lines_and_nested_parentheses()
        {
            var script = new Valnonex.Pandora.Contracts.DynamicOperations.PowershellScriptSource(
                "param(\n    [Parameter(Mandatory = $true)]\n    [string]$Name,\n    [int]$Count = 5\n)\nWrite-Output $Name");
            // The block ends at the parenthesis that closes param(, not at the first closing
            // parenthesis inside the attribute, and it leaves out the Write-Output line.
            Assert.Equal("param(\n    [Parameter(Mandatory = $true)]\n    [string]$Name,\n    [int]$Count = 5\n)", script.ParamBlock);
        }

        [Fact]
        public void Widget_type_converter_handles_the_widget_type_enum()
        {
            var converter = new SupportedWidgetTypeConverter();
            // The converter accepts the enum and its nullable form and rejects any other type.
            Assert.True(converter.CanConvert(typeof(SupportedWidgetType)));
            Assert.True(converter.CanConvert(typeof(SupportedWidgetType?)));
            Assert.False(converter.CanConvert(typeof(SupportedWidgetTypeConverter)));

            // The combined flags are written as the plain number 3, and on reading, a number comes
            // back as the cast enum value and JSON null as null.
            Assert.Equal("3", JsonConvert.SerializeObject(SupportedWidgetType.List | SupportedWidgetType.Dialog, converter));
            Assert.Equal((SupportedWidgetType)64, JsonConvert.DeserializeObject<SupportedWidgetType>("64", converter));
            Assert.Null(JsonConvert.DeserializeObject<SupportedWidgetType?>("null", converter));
        }

        [Fact]
        public void Widget_saved_without_a_template_reads_back_with_none()
        {
            // A null Template reads back as null, while the other fields, such as Priority, still
            // load.
            var widget = JsonConvert.DeserializeObject<ContentWidgetInfo>("{\"Name\":\"w\",\"Template\":null,\"Priority\":2}");

            Assert.Null(widget.Template);
            Assert.Equal(2, widget.Priority);
        }

        [Fact]
        public void Role_permissions_are_built_from_the_role_security_settings()
        {
            var typeId = Guid.NewGuid();
            var ruleId = Guid.NewGuid();
            var location = Guid.NewGuid();
            var settings = new RoleSecuritySettings { RoleID = Guid.NewGuid(), ObjectID = Guid.NewGuid() };
            // ReadAccess 1 and WriteAccess -1 are expected to map to Allowed and Denied, while the
            // unset create access stays Undefined.
            settings.Types[typeId] = new TypeSecurityRule { TypeID = typeId, InternalID = ruleId, ReadAccess = 1, WriteAccess = -1 };
            // The location rule shares its InternalID with the type rule and is marked as
            // inherited.
            settings.Locations[location] = new DimensionSecurityRule(location, ruleId) { IsInherit = true };

            var permissions = new UserRolePermissions(settings);

            Assert.Equal((settings.RoleID, settings.ObjectID), (permissions.RoleId, permissions.RoleObjectId));
            // The single type rule becomes the single entity, keyed by its TypeID.
            var entity = Assert.Single(permissions.Entities);
            Assert.Equal(typeId, entity.Entity.Id);
            Assert.Equal((ruleId, AccessLevel.Allowed, AccessLevel.Denied, AccessLevel.Undefined),
                (entity.Permission.InternalId, entity.Permission.ReadAccess, entity.Permission.WriteAccess, entity.Permission.CreateAccess));
            var dimension = Assert.Single(permissions.LocationDimensions);
            Assert.Equal((location, ruleId, true), (dimension.Id, dimension.InternalId, dimension.Inherit));
            // No cost center rules were added, and the list comes back empty rather than null.
            Assert.Empty(permissions.CostCenterDimensions);

            // Null settings give an empty role id and an empty entity list instead of failing.
            var none = new UserRolePermissions(null);
            Assert.Equal(Guid.Empty, none.RoleId);
            Assert.Empty(none.Entities);
        }
    }
}
