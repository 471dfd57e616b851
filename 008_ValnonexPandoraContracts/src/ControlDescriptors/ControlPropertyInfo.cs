/*
 * Plain title, name and editor strings for one control property, without behaviour.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlPropertyInfo
    {
        public string Title { get; set; }

        public string Name { get; set; }
        public string Editor { get; set; }
    }
}
