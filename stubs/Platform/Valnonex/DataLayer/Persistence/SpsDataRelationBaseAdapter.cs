// Stand-in for the application platform: the record adapter over a data-engine object (the adapter the record repositories hand out).
using talnerex.SPS.DataLayer;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DataLayer.Persistence
{
    /// <summary>A record adapter whose source is a data-engine object of type T.</summary>
    public class SpsDataRelationBaseAdapter<T> : RecordAdapter where T : SPSObject
    {
        public SpsDataRelationBaseAdapter(T source) : base(source)
        {
        }
    }
}
