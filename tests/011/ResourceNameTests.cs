using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Valnonex.Tests.Part011
{
    // The editors load their XAML as ";component/ArgumentEditor/ArgumentEditorResources.xaml" (and the generated
    // InitializeComponent by the same form): the built assembly must hold them without the source folder.
    public class ResourceNameTests
    {
        [Fact]
        public void Xaml_resources_are_named_as_the_code_addresses_them()
        {
            Assembly design = Assembly.Load("Valnonex.Workflows.Activities.Design");
            using (var reader = new ResourceReader(design.GetManifestResourceStream("Valnonex.Workflows.Activities.Design.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();

                Assert.Contains("argumenteditor/argumenteditorresources.baml", names);
                Assert.Contains("argumenteditor/data/getdataeditor.baml", names);
                Assert.DoesNotContain(names, n => n.StartsWith("src/"));
            }
        }
    }
}
