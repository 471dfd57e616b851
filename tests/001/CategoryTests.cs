/*
 * Exercises the category operations of the repository management service. One test walks a new
 * category through create, read, update and delete by its id. The other checks that an id that was
 * never created is reported absent and is refused by read, update and delete. Each test reaches
 * the service through the fixture's Get.
 */
extern alias sr;
using System;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Xunit;
using IRepositoryManagementService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IRepositoryManagementService;

namespace Valnonex.Tests.Part001
{
    public class CategoryTests : Part001Fixture
    {
        /// <summary>
        /// An expression-bodied property, so Get is called again on every access instead of the
        /// result being kept in a field.
        /// </summary>
        private IRepositoryManagementService Service => Get<IRepositoryManagementService>();

        // categories are created, read, changed and deleted by their id
        [Fact]
        public void Category_create_update_delete()
        {
            // The Parent given at creation is asserted on read-back, so the update that follows
            // can show what it does to that field.
            Guid id = Service.CreateCategory(new RepositoryCategory { Name = "Extra", Description = "more", Icon = "x.png", Parent = K1 });
            Assert.True(Service.HasCategory(id));
            var created = Service.GetCategory(id);
            Assert.Equal("Extra", created.Name);
            Assert.Equal(K1, created.Parent);

            // The update sets no Parent, and the test expects the stored parent to become
            // Guid.Empty: an update replaces the category's fields rather than merging in only the
            // ones that are set.
            Service.UpdateCategory(new RepositoryCategory { Id = id, Name = "Renamed", Description = "d" });
            var updated = Service.GetCategory(id);
            Assert.Equal("Renamed", updated.Name);
            Assert.Equal(Guid.Empty, updated.Parent);

            Service.DeleteCategory(id);
            Assert.False(Service.HasCategory(id));
        }

        [Fact]
        public void Unknown_category_cannot_be_read_changed_or_deleted()
        {
            // A fresh GUID cannot have been created by an earlier test. ThrowsAny accepts any
            // exception type, so these checks only require that each call fails, not how it fails.
            Guid unknown = Guid.NewGuid();
            Assert.False(Service.HasCategory(unknown));
            Assert.ThrowsAny<Exception>(() => Service.GetCategory(unknown));
            Assert.ThrowsAny<Exception>(() => Service.DeleteCategory(unknown));
            Assert.ThrowsAny<Exception>(() => Service.UpdateCategory(new RepositoryCategory { Id = unknown, Name = "x" }));
        }
    }
}
