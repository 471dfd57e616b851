/*
 * Reads, creates, updates and deletes repository categories. Reads query the category class
 * through the injected database provider and project the first row onto a RepositoryCategory.
 * Writes go through ObjectRequest: they create or load a typed object, copy the category onto its
 * category class and call Update. Update and delete first map the category's own Id to the stored
 * object's id through the class reader, and they throw a localized not-found message when that
 * mapping or the object load fails.
 */
using System;
using System.Data;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.DataReader;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.Common.DomainModel;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.Common;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
    public class RepositoryManagementService : IRepositoryManagementService
    {
        public static readonly string PLSLComponentCategoryType = "PLSLComponentCategoryType";
        /// <summary>
        /// The type id is resolved by name once, when this class is first initialized.
        /// </summary>
        public static readonly Guid PLSLComponentCategoryTypeId = SPSDataEngineSchemaReader.TypeGetIDFromName(PLSLComponentCategoryType);
        /// <summary>
        /// The class name is shared with the generic component repository, so both read the same
        /// category class.
        /// </summary>
        public static readonly string PLSLComponentCategoryClassBase = ComponentRepository<XamlComponentRecord>.PLSLComponentCategoryClassBase;

        public IDbProvider DbProvider { get; set; }
        private ITypeAdapter Adapter { get; }

        public RepositoryManagementService(
            IDbProvider dbProvider)
        {
            DbProvider = dbProvider;
            Adapter = TypeAdapterFactory.CreateAdapter();
        }

        public RepositoryCategory GetCategory(Guid categoryId)
        {
            // Selects the five projected columns filtered on the category's Id column; a null or
            // empty result raises the not-found exception.
            var data = DbProvider.GetData(PLSLComponentCategoryClassBase, "Id, Icon, Name, Description, Parent", $"Id='{categoryId}'");
            if (data != null && data.Rows.Count > 0)
            {
                return data.Rows[0].ProjectedAs<RepositoryCategory>();
            }
            else
            {
                // The message comes from the CategoryDoesNotExist resource, looked up along this
                // type's chain and formatted with the requested id.
                throw new Exception(typeof(RepositoryManagementService).GetResourceString("CategoryDoesNotExist", categoryId));
            }
        }

        public Guid CreateCategory(RepositoryCategory category)
        {
            // An empty Id gets a new Guid, which is written into the caller's object and returned.
            if (category.Id == Guid.Empty)
            {
                category.Id = Guid.NewGuid();
            }
            // The stored object gets its own new id, separate from category.Id; that is why update
            // and delete must map the Id column back through [Expression-ObjectId].
            var spsObject = ObjectRequest.CreateObject(PLSLComponentCategoryTypeId, Guid.NewGuid());
            var categoryClass = spsObject[PLSLComponentCategoryClassBase];
            category.ProjectedAs(categoryClass);
            // The Id column is written explicitly after projection, so it holds the final,
            // possibly generated, value.
            categoryClass["Id"] = category.Id;
            if (category.Parent == Guid.Empty)
            {
                // An empty Parent is stored as DBNull, meaning no parent, rather than as an empty
                // Guid.
                categoryClass["Parent"] = DBNull.Value;
            }
            spsObject.Update();
            return category.Id;
        }

        public bool HasCategory(Guid categoryId)
        {
            var data = DbProvider.GetData(PLSLComponentCategoryClassBase, "Id", $"Id='{categoryId}'");
            // True only when exactly one row matches; no rows or duplicate rows both give false.
            return data.Rows.Count == 1;
        }

        public void DeleteCategory(Guid categoryId)
        {
            // A missing or unparsable object id becomes Guid.Empty, which leads to the not-found
            // exception.
            var realCategoryId = ConvertHelper.ParseGuid(ClassReader.GetValue(PLSLComponentCategoryClassBase, categoryId, "[Expression-ObjectId]"), Guid.Empty);
            if (realCategoryId != Guid.Empty)
            {
                var categoryObject = ObjectRequest.GetSPSObject(
                    talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.TypeGetIDFromName(PLSLComponentCategoryType),
                    realCategoryId);
                // An empty object also falls through to the not-found exception rather than being
                // deleted.
                if (!categoryObject.IsEmpty)
                {
                    categoryObject.Delete();
                    return;
                }
            }
            throw new Exception(typeof(RepositoryManagementService).GetResourceString("CategoryDoesNotExist", categoryId));
        }

        public void UpdateCategory(RepositoryCategory category)
        {
            var realCategoryId = ConvertHelper.ParseGuid(ClassReader.GetValue(PLSLComponentCategoryClassBase, category.Id, "[Expression-ObjectId]"), Guid.Empty);
            if (realCategoryId != Guid.Empty)
            {
                var spsObject = ObjectRequest.GetSPSObject(
                    talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.TypeGetIDFromName(PLSLComponentCategoryType),
                    realCategoryId);
                if (!spsObject.IsEmpty)
                {
                    var categoryClass = spsObject[PLSLComponentCategoryClassBase];
                    category.ProjectedAs(categoryClass);
                    if (category.Parent == Guid.Empty)
                    {
                        categoryClass["Parent"] = DBNull.Value;
                    }
                    spsObject.Update();
                    return;
                }
            }
            // The message is formatted with the resolved object id, so when the lookup failed it
            // shows Guid.Empty rather than the category's Id.
            throw new Exception(typeof(RepositoryManagementService).GetResourceString("CategoryDoesNotExist", realCategoryId));
        }

        /// <summary>
        /// Sets each category's IconUri from its Icon through the repository settings.
        /// </summary>
        private static void NormalizeRepositoryCategory(System.Collections.Generic.IEnumerable<RepositoryCategory> categories)
        {
            foreach (var componentCategory in categories)
            {
                componentCategory.IconUri = RepositorySettings.GetRepositoryImageUri(componentCategory.Icon);
            }
        }
    }
}
