// Stand-in for the application platform: one change a record makes to its transfer form.
using Newtonsoft.Json.Linq;

namespace Valnonex.Persistence.Contracts
{
    public interface IDataTransformation
    {
        /// <summary>Turns the transfer form back into the stored form, in place.</summary>
        void TransformBack(JObject data);
    }
}
