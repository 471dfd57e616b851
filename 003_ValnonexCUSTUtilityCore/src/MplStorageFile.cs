/*
 * Holds the metadata of one stored file and maps it to and from the storage service's
 * StorageFileInfo contract. For XML, most fields become attributes, Comment and Thumbnail become
 * child elements, and the XmlIgnore fields stay runtime-only. The inbound conversion builds an
 * MplStorageFileData with no bytes and writes Folder as "OBJ:objectId,typeId", the form
 * OldFileInfo.Parse reads back. ToData and Duplicate derive new objects from an existing one. The
 * two obsolete subclasses are marked as errors, so any reference to them fails to compile.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using Valnonex.StorageService.Contracts.DataContracts;

namespace Valnonex.CUSTUtility.Core
{
    [Serializable]
    public class MplStorageFileInfo
    {
        [XmlAttribute]
        public Guid FragmentID;
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// Without XmlAttribute, Comment and Thumbnail serialize as child elements, so they can
        /// hold longer text.
        /// </summary>
        public string Comment;
        public string Thumbnail;
        [XmlAttribute]
        public string Folder;
        
        [XmlAttribute]
        public string UploadedBy;
        [XmlAttribute]
        public DateTime? UploadedOn;
        [XmlAttribute]
        public bool Uploaded;

        [XmlAttribute]
        public int FileID;
        [XmlAttribute]
        public Guid FileGuid;
        [XmlAttribute]
        public Guid UniqueFileID;
        [XmlAttribute]
        public Guid? ObjectID;

        [XmlAttribute]
        public Guid? TypeID;
        [XmlAttribute]
        public Guid? ProviderID;
        [XmlAttribute]
        public Guid? StorageID;

        [XmlAttribute]
        public long Size;
        [XmlAttribute]
        public string BindAttribute;
        /// <summary>
        /// A new instance carries this generic binary type until a caller sets a more specific one.
        /// </summary>
        [XmlAttribute]
        public string MimeType = "application/octet-stream";

        /// <summary>
        /// These three fields are skipped by XML serialization and hold only in-process state, such
        /// as a load failure and its message.
        /// </summary>
        [XmlIgnore]
        public string BinaryName;
        [XmlIgnore]
        public string LoadingMessage;
        [XmlIgnore]
        public Exception LoadingException;

        public override string ToString()
        {
            return Name;
        }

        public Bitmap ThumbnailToBitmap()
        {
            Bitmap bitmap;
            string message;
            // The failure message is dropped, so a caller only sees null when the thumbnail cannot
            // be turned into a bitmap.
            if (Thumbnail.FromImgSrc(out bitmap, out message))
                return bitmap;
            else
                return null;
        }

        /// <summary>
        /// Returns an MplStorageFileData, so ToData on the result gives back the same instance.
        /// FileID, FragmentID and BindAttribute keep their defaults, and MimeType keeps its
        /// default. Folder is composed from both ids, for example "OBJ:" + objectId + "," + typeId.
        /// </summary>
        public static implicit operator MplStorageFileInfo(Valnonex.StorageService.Contracts.DataContracts.StorageFileInfo info)
        {
            return new MplStorageFileData()
            {
                UniqueFileID = info.UniqueFileId,
                Name = info.Name,
                Comment = info.Comment,
                Thumbnail = info.Thumbnail,
                Folder = "OBJ:" + info.ObjectId.ToString() + "," + info.TypeId.ToString(),
                ObjectID = info.ObjectId,
                TypeID = info.TypeId,
                UploadedBy = info.UpdatedBy,
                UploadedOn = info.UpdatedOn,
                Uploaded = info.Uploaded,
                FileGuid = info.FileId,
                Size = info.Size,
                StorageID = info.StorageId,
                ProviderID = info.ProviderId
            };
        }

        /// <summary>
        /// The contract's ids are not nullable, so a null ObjectID, TypeID, ProviderID or StorageID
        /// becomes Guid.Empty. The contract type has the same simple name as the obsolete class
        /// below, so it is written fully qualified here.
        /// </summary>
        public static implicit operator Valnonex.StorageService.Contracts.DataContracts.StorageFileInfo(MplStorageFileInfo info)
        {
            return new Valnonex.StorageService.Contracts.DataContracts.StorageFileInfo()
            {
                UniqueFileId = info.UniqueFileID,
                Name = info.Name,
                Comment = info.Comment,
                Thumbnail = info.Thumbnail,
                ObjectId = info.ObjectID.GetValueOrDefault(),
                TypeId = info.TypeID.GetValueOrDefault(),
                UpdatedBy = info.UploadedBy,
                UpdatedOn = info.UploadedOn,
                Uploaded = info.Uploaded,
                FileId = info.FileGuid,
                Size = info.Size,
                ProviderId = info.ProviderID.GetValueOrDefault(),
                StorageId = info.StorageID.GetValueOrDefault()
            };
        }

        public virtual MplStorageFileData ToData()
        {
            // When this is already a data object, the same instance is returned, with any bytes it
            // holds, and changes to it affect the caller's original. Otherwise the copy has Data
            // null.
            var dat = this as MplStorageFileData;
            if (dat == null)
                dat = new MplStorageFileData
                {
                    Name = Name,
                    Comment = Comment,
                    Thumbnail = Thumbnail,
                    Folder = Folder,
                    UploadedBy = UploadedBy,
                    UploadedOn = UploadedOn,
                    FileID = FileID,
                    FileGuid = FileGuid,
                    UniqueFileID = UniqueFileID,
                    ObjectID = ObjectID,
                    TypeID = TypeID,
                    ProviderID = ProviderID,
                    StorageID = StorageID,
                    Size = Size,
                    BindAttribute = BindAttribute,
                    MimeType = MimeType,
                    LoadingMessage = LoadingMessage
                };
            return dat;
        }

        /// <summary>
        /// Gets a new FragmentID and replaces the three ids with the given ones, while every other
        /// copied field keeps the source's value. This implementation returns a plain info object,
        /// so no bytes are copied.
        /// </summary>
        internal virtual MplStorageFileInfo Duplicate(Guid uniqueFileId, Guid typeId, Guid objectId)
        {
            return new MplStorageFileInfo
            {
                FragmentID = Guid.NewGuid(),
                Name = Name,
                Comment = Comment,
                Thumbnail = Thumbnail,
                Folder = Folder,
                UploadedBy = UploadedBy,
                UploadedOn = UploadedOn,
                Uploaded = Uploaded,
                FileID = FileID,
                FileGuid = FileGuid,
                UniqueFileID = uniqueFileId,
                ObjectID = objectId,
                TypeID = typeId,
                ProviderID = ProviderID,
                StorageID = StorageID,
                Size = Size,
                BindAttribute = BindAttribute,
                MimeType = MimeType,
                LoadingMessage = LoadingMessage
            };
        }
    }

    [Serializable]
    public class MplStorageFileData : MplStorageFileInfo
    {
        /// <summary>
        /// The image helpers below pass these raw bytes to byte-array extension methods.
        /// </summary>
        public Byte[] Data;

        public Image ToImage(bool useEmbeddedColorManagement = false)
        {
            return Data.ToImage(useEmbeddedColorManagement);
        }

        public Bitmap ToBitmap(bool useColorCorrection = false)
        {
            return Data.ToBitmap(useColorCorrection);
        }
    }

    /// <summary>
    /// error is true, so this type exists only to turn any use into a compile error that points at
    /// the replacement.
    /// </summary>
    [Serializable]
    [Obsolete("MplStorageFileInfo must be used", true)]
    public class StorageFileInfo : MplStorageFileInfo
    {
    }

    [Serializable]
    [Obsolete("MplStorageFileData must be used", true)]
    public class StorageFileData : MplStorageFileData
    {
    }
}
