// Stand-in for the application platform: base of the data layer's objects (an object and its fragments).
namespace talnerex.SPS.DataLayer
{
    public abstract class SPSDataRelationBase
    {
        /// <summary>Deletes the object with all its fragments.</summary>
        public abstract void Delete();

        /// <summary>The object's type ID.</summary>
        public abstract System.Guid TypeID { get; }
    }
}
