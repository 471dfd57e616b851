/*
 * Reads flow action categories from the component category class: plain rows become
 * FlowActionCategoryInfo values, and LocalizationReader supplies the schema localization for the
 * same class.
 */
using System;
using System.Collections.Generic;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions.Categories;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Common.Extensions;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>The categories of flow actions (component categories).</summary>
    public class FlowActionCategoryRepository : IFlowActionCategoryRepository
    {
        private const string ClassName = "PLSLComponentCategoryClassBase";
        private readonly IDbProvider _dbProvider;

        public FlowActionCategoryRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Passes no condition text, and maps the ID, Name and Description of each returned row one
        /// to one into an info object.
        /// </summary>
        public FlowActionCategoryInfo[] GetCategories() =>
            _dbProvider.GetUnsecureData(ClassName, "ID, Name, Description", (string)null, r => new FlowActionCategoryInfo
            {
                Id = r.GetField<Guid>("ID"),
                Name = r.GetField<string>("Name"),
                Description = r.GetField<string>("Description")
            });

        /// <summary>
        /// Reads localization for the same class that GetCategories queries.
        /// </summary>
        public Dictionary<Guid, LocalizationDataAttribute[]> GetCategoriesSchemaLocalization() => LocalizationReader.Read(_dbProvider, ClassName);
    }
}
