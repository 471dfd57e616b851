using System;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic.Schema;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class SchemaTests : Part004Fixture
    {
        private SchemaAttributeService Service => new SchemaAttributeService(Get<ISchemaService>(), Get<ICacheProvider>());

        // the types and classes of the schema, as one item list
        [Fact]
        public void Types_classes_and_items()
        {
            var service = Service;
            var user = service.GetTypes().Single(t => t.Name == "SPSUserType");
            Assert.Equal("SPSUserClassBase", user.MainClassName);
            Assert.Contains(service.GetClasses(), c => c.Name == "SPSUserClassBase");
            var items = service.GetItems();
            Assert.Contains(items, i => i.Name == "SPSUserType" && i.Type == SchemaItemType.ConfigurationItem);
            Assert.Contains(items, i => i.Name == "SPSUserClassBase" && i.Type == SchemaItemType.DataDefinition);
        }

        // a class's attributes through the types that use it (value attributes and relations); an unknown class has none
        [Fact]
        public void Class_attributes_and_relations()
        {
            var service = Service;
            var classes = service.GetClassAttributes("SPSUserType", new SchemaAttributeRequest());
            var userClass = classes.Single(c => c.Name == "SPSUserClassBase");
            Assert.Equal(new[] { "LastName", "Manager" }, userClass.Attributes.Select(a => a.Name));
            var manager = Id("8a00", 0x21);
            Assert.NotNull(service.GetSchemaObjectOrDefault(manager));
            Assert.Null(service.GetSchemaObjectOrDefault(Guid.NewGuid()));
            Assert.Empty(service.GetClassAttributes("NoSuchClass", new SchemaAttributeRequest()));
            // a target type that is no data type needs a target class
            Assert.Throws<Valnonex.Common.PandoraException>(() => service.GetClassAttributes("SPSUserType", new SchemaAttributeRequest { TargetType = 999 }));
            Assert.NotEmpty(service.GetClassAttributes("SPSUserType", new SchemaAttributeRequest { TargetType = 999, TargetClass = "SPSUserClassBase" }));
        }

        // an integer attribute is listed with the integer data type
        [Fact]
        public void Integer_attribute_has_the_integer_type()
        {
            var steps = Service.GetClassAttributes("DWPWorkflowActionType", new SchemaAttributeRequest()).Single(c => c.Name == "DWPWorkflowActionClassBase");
            Assert.Equal((int)Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.ParameterDataType.Integer, steps.Attributes.Single(a => a.Name == "IntegrationContext").Type);
        }

        // the ASQL expression of a relation path from an entity, with its display text
        [Fact]
        public void GetExpression_follows_the_relation_path()
        {
            var service = new SchemaExpressionService(Get<ISchemaService>(), Service, new Valnonex.DWP.Workflows.BizLogic.Services.LocalizationService(null));
            var entity = "SPSUserType";
            var expression = service.GetExpression(ref entity, new[] { Id("8a00", 0x21) });
            // the type's entity becomes its main class; the relation is read from the related object
            Assert.Equal("SPSUserClassBase", entity);
            Assert.Equal("RelatedSPSUserClassBase.Manager.[Expression-ObjectID]", expression.Value);
            Assert.Equal("Manager", expression.DisplayValue);
        }
    }
}
