/*
 * Tests how CascadingDeletion handles the storage files of deleted customers. When it has a
 * storage connection, deleting a customer also removes that customer's stored files. A file that
 * cannot be removed raises FileDeletionError while the object is still deleted. Files are stored
 * and listed through DataLayerUtils using the fixture's Connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.CUSTCascDel.Core;
using Valnonex.CUSTUtility.Core;
using Xunit;

namespace Valnonex.Tests.Part002
{
    /// <summary>With a storage connection, the files of the deleted objects go too; a file that cannot go raises FileDeletionError.</summary>
    public class FileDeletionTests : Part002Fixture
    {
        /// <summary>
        /// Writes a temporary file under BasePath and stores it for customer C1. The result's
        /// Message is used as the failure text if storing fails.
        /// </summary>
        private void StoreOffer()
        {
            string file = Path.Combine(BasePath, "offer.txt");
            File.WriteAllText(file, "offer");
            var stored = DataLayerUtils.StoreFile(Connection, CustomerType, C1, "offer.txt", null, "tester", 30, file);
            Assert.True(stored.Ok, stored.Message);
        }

        [Fact]
        public void The_files_of_deleted_objects_are_removed_from_the_storage()
        {
            StoreOffer();
            var errors = new List<string>();
            var deletion = new CascadingDeletion(Connection);
            // Every file failure adds its message to the list, so an empty list means no file
            // failed.
            deletion.FileDeletionError += (s, e) => errors.Add(e.Message);

            deletion.DeleteObjects(CustomerType, false, C1);

            Assert.Empty(errors);
            // After the deletion, the storage lists no files for C1.
            Assert.Empty(DataLayerUtils.ListStorageFiles(Connection, C1).Data);
        }

        [Fact]
        public void Without_a_storage_connection_the_files_stay()
        {
            StoreOffer();
            // With a blank connection string the deletion does not touch storage, so the one
            // stored file is still listed.
            new CascadingDeletion(" ").DeleteObjects(CustomerType, false, C1);
            Assert.Single(DataLayerUtils.ListStorageFiles(Connection, C1).Data);
        }

        [Fact]
        public void A_file_the_storage_cannot_remove_raises_FileDeletionError_and_the_object_stays_deleted()
        {
            // C2's seeded file row has no content in the storage
            CascadingDeletion.FileErrorEventArgs error = null;
            var deletion = new CascadingDeletion(Connection);
            deletion.FileDeletionError += (s, e) => error = e;

            deletion.DeleteObjects(CustomerType, false, C2);

            Assert.NotNull(error);
            // The message names the id of C2's seeded file row.
            Assert.Contains("02000000-0000-4000-8e04-000000000011", error.Message);
            // FileFolders holds C2's id as a string.
            Assert.Equal(new[] { C2.ToString() }, error.FileFolders);
            // The customer row is gone even though its file could not be removed.
            Assert.False(Exists("CUSTDemoCustomerType", C2));
        }
    }
}
