/*
 * Tests the repository resource service: uploading and downloading activity assemblies through
 * blob storage, uploading and listing images, downloading XAML, and exporting and importing
 * repository packages. Files are checked on disk under the fixture's AppFolder. Database rows are
 * changed directly through the stub SQL layer. Any call that has to load a workflow is expected to
 * fail at WF4, and AssertStoppedAtWf4 checks that failure.
 */
extern alias sr;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Xunit;
using IRepositoryResourceService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IRepositoryResourceService;
using IBinaryComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IBinaryComponentService;
using IXamlComponentService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IXamlComponentService;
using IRepositoryManagementService = sr::Valnonex.ServiceRepository.Contracts.ServiceContracts.IRepositoryManagementService;

namespace Valnonex.Tests.Part001
{
    public class ResourceTests : Part001Fixture
    {
        private IRepositoryResourceService Service => Get<IRepositoryResourceService>();

        /// <summary>
        /// The stream is created at position 0, so the service reads the whole UTF-8 text.
        /// </summary>
        private static MemoryStream Bytes(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        private static string Text(Stream stream)
        {
            // Disposing the reader also disposes the stream, so a stream passed in here cannot be
            // read again afterwards.
            using (var reader = new StreamReader(stream)) return reader.ReadToEnd();
        }

        // an uploaded activity assembly is stored, copied to blob storage and downloaded again
        [Fact]
        public void AssemblyUpload_stores_the_assembly_and_AssemblyDownload_returns_it()
        {
            // The Newtonsoft.Json file already loaded in the test process serves as a real, valid
            // .NET assembly to upload.
            string path = typeof(Newtonsoft.Json.JsonConvert).Assembly.Location;
            Guid id;
            // The file stream is closed once the call returns, so the upload has to read all of it
            // within the call.
            using (var file = File.OpenRead(path))
                id = Service.AssemblyUpload("Newtonsoft.Json.dll", file);

            Assert.NotEqual(Guid.Empty, id);
            var stored = Get<IBinaryComponentService>().GetAssemblies().Single(a => a.Id == id);
            Assert.Equal("Newtonsoft.Json.dll", stored.Name);
            // The blob copy lands under the BlobFolder setting, named after the uploaded file
            // name.
            Assert.True(File.Exists(Path.Combine(AppFolder, "blob", "Newtonsoft.Json.dll")));
            // the activities of an assembly are the types deriving from WF4's Activity, which needs WF4
            AssertStoppedAtWf4(Record.Exception(() => Get<IBinaryComponentService>().GetAssemblyNotRegisteredActivityTypes(id)));
            using (var download = Service.AssemblyDownload("Newtonsoft.Json.dll"))
            using (var copy = new MemoryStream())
            {
                download.CopyTo(copy);
                // Only the byte count is compared, not the content.
                Assert.Equal(new FileInfo(path).Length, copy.Length);
            }

            // the stored copy is gone but the record stays: a new upload updates that record
            File.Delete(Path.Combine(AppFolder, "ServiceRepository", "BinaryComponents", "Newtonsoft.Json.dll"));
            using (var file = File.OpenRead(path))
                Assert.Equal(id, Service.AssemblyUpload("Newtonsoft.Json.dll", file));
            Assert.Single(Get<IBinaryComponentService>().GetAssemblies(), a => a.Name == "Newtonsoft.Json.dll");
        }

        [Fact]
        public void AssemblyUpload_refuses_a_file_that_is_not_an_assembly()
        {
            // Text bytes fail the assembly check, and the fault carries the AssemblyInvalid error
            // code.
            var ex = Assert.Throws<RepositoryAssemblyOperationException>(() => Service.AssemblyUpload("notes.dll", Bytes("not an assembly")));
            Assert.Equal(sr::Valnonex.ServiceRepository.Contracts.Faults.RepositoryAssemblyOperationErrorCode.AssemblyInvalid, ex.ErrorCode);
        }

        [Fact]
        public void AssemblyUpload_needs_blob_storage()
        {
            // Clearing BlobFolder after the start makes the same valid upload throw.
            Stubs.StubSettings.Set("BlobFolder", null);
            using (var file = File.OpenRead(typeof(Newtonsoft.Json.JsonConvert).Assembly.Location))
                Assert.Throws<RepositoryAssemblyOperationException>(() => Service.AssemblyUpload("Newtonsoft.Json.dll", file));
        }

        // images are uploaded into the image folder, listed with their download URL and downloaded
        [Fact]
        public void Images_upload_list_and_download()
        {
            // The path is relative to the image folder, and its first segment becomes the
            // subfolder.
            Service.ImageUpload("Workflows/flow.png", Bytes("png-bytes"));
            // Listing the Workflows folder with "*.*" finds exactly the one uploaded image.
            var image = Assert.Single(Service.GetImages("Workflows", "*.*"));
            Assert.Equal("Workflows/flow.png", image.RelativeUrl);
            // The download URL ends with "/Image/" followed by the relative path.
            Assert.EndsWith("/Image/Workflows/flow.png", image.DownloadUrl);
            Assert.Equal("png-bytes", Text(Service.ImageDownload("Workflows/flow.png")));
            Assert.Equal("Workflows/flow.png", Assert.Single(Service.GetImageVersions(new[] { "Workflows/flow.png" })).FileName);
            // A missing image gives null; it does not throw.
            Assert.Null(Service.ImageDownload("Workflows/missing.png"));
        }

        // the workflow images are those of the image folder's Workflows/Workflow folder
        [Fact]
        public void GetWorkflowImages_lists_the_workflow_images_folder()
        {
            Service.ImageUpload("Workflows/Workflow/step.png", Bytes("png-bytes"));
            Service.ImageUpload("Workflows/flow.png", Bytes("png-bytes"));
            // Only the image inside Workflows/Workflow is listed. flow.png, one level up, is left
            // out.
            Assert.Equal("Workflows/Workflow/step.png", Assert.Single(Get<IXamlComponentService>().GetWorkflowImages()).RelativeUrl);
        }

        [Fact]
        public void ImageUpload_refuses_paths_outside_the_image_folder_and_other_files()
        {
            // Both refusals, a "../" path and a .exe file, are checked by the exception's type
            // name. The test then confirms no file was written to the WM folder under the
            // application folder.
            Assert.Equal("FaultException", Record.Exception(() => Service.ImageUpload("../outside.png", Bytes("x"))).GetType().Name);
            Assert.Equal("FaultException", Record.Exception(() => Service.ImageUpload("script.exe", Bytes("x"))).GetType().Name);
            Assert.False(File.Exists(Path.Combine(AppFolder, "WM", "outside.png")));
        }

        [Fact]
        public void XamlDownload_returns_a_versions_XAML()
        {
            // The version id is passed as a string, not as a Guid.
            Assert.Contains("Sample.Approval", Text(Service.XamlDownload(W1V10.ToString())));
            // The stored XAML is rewritten in the database with non-ASCII text. The next download
            // shows the change, so the content is read from the database on each call and the ü
            // survives the stream.
            Stubs.Data.SqlDb.Execute("UPDATE PLSLXamlComponentClassVersion SET Xaml = REPLACE(Xaml, 'Sample.Approval', 'Sample.Genehmigung für') WHERE ID = @id", new System.Collections.Generic.Dictionary<string, object> { { "@id", W1V10 } });
            Assert.Contains("Sample.Genehmigung für", Text(Service.XamlDownload(W1V10.ToString())));
            // A string that does not parse as a Guid throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Service.XamlDownload("no-guid"));
        }

        // the export package holds the released workflow and its category, zipped with the package data
        [Fact]
        public void ExportPreview_and_Export_package_the_released_workflow_with_its_category()
        {
            // The preview holds the released XAML: the current version's "v1.1" marker is absent.
            var preview = Service.ExportPreview(new[] { W1 });
            var workflow = Assert.Single(preview.XamlComponents);
            Assert.Equal(W1, workflow.Id);
            Assert.DoesNotContain("v1.1", workflow.Xaml);
            Assert.Equal(K1, Assert.Single(preview.Categories).Id);

            using (var package = new MemoryStream())
            {
                // The export stream is copied into a MemoryStream so it can be rewound. Position
                // is reset before each of the three reads (zip, import preview, import).
                Service.Export(new[] { W1 }).CopyTo(package);
                package.Position = 0;
                using (var zip = ZipFile.Read(package))
                    Assert.Contains(zip.Entries, e => e.FileName.EndsWith("RepositoryPackage.xml"));
                package.Position = 0;
                var imported = Service.ImportPreview(package);
                Assert.Equal(W1, Assert.Single(imported.XamlComponents).Id);
                package.Position = 0;
                // Import(false) gets as far as loading the workflow and then stops at WF4.
                AssertStoppedAtWf4(Record.Exception(() => Service.Import(false, package)));
            }
        }

        // importing a package whose workflow and category are gone creates the category again and
        // registers the workflow anew, which stops at WF4 (the XAML dependency parser)
        [Fact]
        public void Import_recreates_a_deleted_category_and_registers_the_deleted_workflow()
        {
            using (var package = new MemoryStream())
            {
                Service.Export(new[] { W1 }).CopyTo(package);
                // After both cascade deletes, the assertion below confirms that category K1 no
                // longer exists.
                CascadeDeleteOperation.Execute(Id("8e00", 1), W1);
                CascadeDeleteOperation.Execute(Id("8e00", 3), Id("8b00", 1));
                Assert.False(Get<IRepositoryManagementService>().HasCategory(K1));

                package.Position = 0;
                // Import(true) fails in the XAML dependency parser. The category it recreated is
                // still there afterwards, with its name "Standard", while W1 stays unregistered.
                var ex = Assert.Throws<ComponentException>(() => Service.Import(true, package));
                Assert.Contains("XamlDependenciesParser", ex.Message);
                Assert.Equal("Standard", Get<IRepositoryManagementService>().GetCategory(K1).Name);
                Assert.False(Get<IXamlComponentService>().HasComponent(W1));
            }
        }
    }
}
