using System.IO;
using System.Xaml;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    /// <summary>
    /// Writes workflow XAML to a text writer without taking ownership of it, so the caller's
    /// writer stays open after the XAML writer is closed.
    /// </summary>
    public class AdaptedXamlXmlWriter : XamlXmlWriter
    {
        public AdaptedXamlXmlWriter(TextWriter writer, XamlSchemaContext schemaContext)
            : base(writer, schemaContext, new XamlXmlWriterSettings { CloseOutput = false })
        {
        }
    }
}
