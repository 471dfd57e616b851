namespace Valnonex.Pandora.BizLogic
{
    using System;
    using Valnonex.Pandora.Contracts;
    using Valnonex.Persistence.Contracts;
    using Valnonex.StorageService.Contracts;
    using Valnonex.StorageService.Contracts.DataContracts;

    /// <inheritdoc/>
    public class SqlStorageService : ISqlStorageService
    {
        /// <summary>
        /// storage service
        /// </summary>
        private readonly IStorageService _storageService;

        /// <summary>
        /// database provider
        /// </summary>
        private readonly IDbProvider _dbProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlStorageService"/> class.
        /// </summary>
        /// <param name="storageService">
        /// The storage service.
        /// </param>
        /// <param name="dbProvider">
        /// The db provider.
        /// </param>
        public SqlStorageService(IStorageService storageService, IDbProvider dbProvider)
        {
            this._storageService = storageService;
            this._dbProvider = dbProvider;
        }

        /// <inheritdoc/>
        public Guid GenerateFileIdForUploadUrl(GetUploadUrlModel getUploadUrlModel)
        {
            // A null model is checked before IsValid is called, so both cases raise the same
            // ArgumentException.
            if (getUploadUrlModel == null || !getUploadUrlModel.IsValid())
            {
                throw new ArgumentException("Invalid method parameters", nameof(getUploadUrlModel));
            }

            // A storage ID that is missing or points at a storage of another kind fails here,
            // before any file info is written.
            if (!this.SqlStorageExists(getUploadUrlModel.StorageId))
            {
                throw new ArgumentException(
                    string.Format("No sql storage found for storage id value '{0}'", getUploadUrlModel.StorageId));
            }

            // The unique file ID is read from the same object after saving, so the caller gets the
            // ID that was stored.
            var storageFileInfo = new StorageFileInfo(getUploadUrlModel);
            this._storageService.SaveFileInfo(storageFileInfo);
            return storageFileInfo.UniqueFileId;
        }

        /// <summary>
        /// Checks if there is a storage with the given id
        /// </summary>
        /// <param name="storageId">
        /// The storage id.
        /// </param>
        /// <returns>
        /// True if there is a storage with specified id, otherwise false.
        /// </returns>
        private bool SqlStorageExists(Guid storageId)
        {
            // Counts rows of the SQL Server storage class joined to the account class on the
            // custom settings entity, filtered by account ID. Any count above zero counts as
            // existing.
            return
                this._dbProvider.GetRecordCount(
                    "DWPFileStorageAccountClassSqlServer",
                    string.Format("JOIN(DWPFileStorageAccountClass, L.[Expression-ObjectID] = R.CustomSettingsEntity).ID = '{0}'", storageId),
                    null,
                    false) > 0;
        }
    }
}
