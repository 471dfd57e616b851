/*
 * Declares schema lookups for layout objects: a class's properties and type schema by its ciName,
 * and the audience class's properties and relation names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public interface ILayoutSchemaHelper
    {
        LayoutObjectProperty[] GetProperties(string ciName);
        LayoutObjectProperty[] GetAudienceClassProperties(bool withRelations = false);
        string[] GeAudienceClassRelationNames();
        ObjectTypeSchema GetTypeSchema(string ciName);
    }
}
