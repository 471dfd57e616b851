/*
 * One value to write, held entirely as strings; UpdateInfo.Values carries an array of these.
 */
namespace Valnonex.Pandora.Contracts
{
    public class PropertyUpdateInfo
    {
        public string Expression { get; set; }

        public string Value { get; set; }

        public string ClassName { get; set; }
    }
}
