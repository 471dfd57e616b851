// Stand-in for the application platform: a conversion of a record's JSON form between storage and dialog.
using Newtonsoft.Json.Linq;

namespace Valnonex.DataLayer.Persistence.Json.Transformation
{
    public interface IRecordTransformation
    {
        /// <summary>Converts the stored form of the fragment objects to the form the dialog edits.</summary>
        void ToDialog(JObject record);

        /// <summary>Converts the dialog's form back to the stored form.</summary>
        void FromDialog(JObject record);
    }
}
