/*
 * Groups two descriptor arrays, Base and Full, so they travel together.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlDescriptors
    {
        public ControlDescriptor[] Base { get; set; }

        public ControlDescriptor[] Full { get; set; }
    }
}
