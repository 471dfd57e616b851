/*
 * Stores small text files for an object through DataLayerUtils and checks that listing, reading,
 * copying and deleting them agree with the DWPFileInfo rows. The Store helper writes the text into
 * the test's own base folder, hands that path to StoreFile and returns the Guid from its result,
 * failing the test with the service's message if storing did not succeed. Assertions such as
 * Assert.Single rely on each test starting from the fixture's fresh seed, with no files left by
 * other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part003
{
    /// <summary>Files attached to objects, kept by the storage service with a DWPFileInfo row.</summary>
    public class FileAttachmentTests : Part003Fixture
    {
        private static readonly Guid TypeId = new Guid("dc19c606-419c-4cc7-8986-fff9b592e3fe");
        private static readonly Guid ObjectId = new Guid("a3f0c2d1-0003-4000-8000-000000000210");

        private Guid Store(string name, string text, Guid? objectId = null)
        {
            string file = Path.Combine(BasePath, name);
            File.WriteAllText(file, text);
            var stored = DataLayerUtils.StoreFile(Connection, TypeId, objectId ?? ObjectId, name, "a note", "tester", 30, file);
            Assert.True(stored.Ok, stored.Message);
            return stored.Data.Value;
        }

        [Fact]
        public void A_stored_file_is_listed_for_its_object_and_read_back()
        {
            Store("hello.txt", "hello world");

            var listed = DataLayerUtils.ListStorageFiles(Connection, ObjectId);
            var info = Assert.Single(listed.Data);
            Assert.Equal("hello.txt", info.Name);
            // Size is the byte count of the content: hello world is 11 ASCII characters, hence 11.
            Assert.Equal(11, info.Size);

            // Content is fetched by FileGuid, not by UniqueFileID, and comes back as raw bytes
            // that are decoded here as UTF-8.
            var data = DataLayerUtils.GetStorageFileData(Connection, info.FileGuid);
            Assert.True(data.Ok, data.Message);
            Assert.Equal("hello world", Encoding.UTF8.GetString(data.Data.Data));
        }

        [Fact]
        public void ListStorageFiles_with_a_where_clause_lists_only_the_matching_files()
        {
            Store("a.txt", "a");
            Store("b.txt", "b");

            var listed = DataLayerUtils.ListStorageFiles(Connection, ObjectId, "[Name] = 'b.txt'");
            Assert.Equal("b.txt", Assert.Single(listed.Data).Name);
        }

        [Fact]
        public void A_stored_file_is_found_by_its_name_alone()
        {
            Store("hello.txt", "hello world");

            // A bare file name given as the where-clause argument is enough to find the row.
            var info = Assert.Single(DataLayerUtils.LoadDwpFileInfos(DataLayerUtils.LoadingBy.WhereClause, "hello.txt"));
            Assert.Equal(ObjectId, info.ObjectID);
        }

        [Fact]
        public void CopyFile_gives_the_other_object_its_own_row_on_the_same_content()
        {
            Store("a.txt", "content");
            var source = DataLayerUtils.ListStorageFiles(Connection, ObjectId).Data.Single();
            Guid other = Guid.NewGuid();

            var copy = DataLayerUtils.CopyFile(source.UniqueFileID, TypeId, other);
            Assert.True(copy.Ok, copy.Message);

            var copied = DataLayerUtils.ListStorageFiles(Connection, other).Data.Single();
            Assert.NotEqual(source.UniqueFileID, copied.UniqueFileID);
            // The copy gets a new UniqueFileID while FileGuid stays the same, so both rows point
            // at one stored content.
            Assert.Equal(source.FileGuid, copied.FileGuid);
        }

        [Fact]
        public void DeleteFiles_removes_content_and_rows_and_counts_each_file_once()
        {
            Store("gone.txt", "x");
            var info = DataLayerUtils.ListStorageFiles(Connection, ObjectId).Data.Single();

            // The same FileGuid is passed twice, yet the count is 1, so duplicates are collapsed
            // before deleting.
            var deleted = DataLayerUtils.DeleteFiles(Connection, 30, info.FileGuid, info.FileGuid);
            Assert.True(deleted.Ok, deleted.Message);
            Assert.Equal(1, deleted.Data);
            Assert.Empty(DataLayerUtils.ListStorageFiles(Connection, ObjectId).Data);

            // Deleting a file that is already gone fails and counts 0 rather than throwing.
            var again = DataLayerUtils.DeleteFiles(Connection, 30, info.FileGuid);
            Assert.False(again.Ok);
            Assert.Equal(0, again.Data);
        }

        [Fact]
        public void StoreAttachmentsToFolder_refuses_files_kept_through_DWPFileInfo()
        {
            Store("one.txt", "1");
            // The file stored above is kept through DWPFileInfo, which this method rejects with a
            // fixed message.
            var result = DataLayerUtils.StoreAttachmentsToFolder(Connection, ObjectId, Path.Combine(BasePath, "out"));
            Assert.False(result.Ok);
            Assert.Equal("Handling Files via DWPFileInfo is not supported. Please update to 11.0.2 or higher", result.Message);
        }
    }
}
