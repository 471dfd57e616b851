// Stand-in for the application platform: an object of the data layer, read and written by class and column.
using System;
using System.Data;
using talnerex.SPS.DataLayer;

namespace Valnonex.Api.DbClient
{
    public class DbObject
    {
        public DbObject(SPSObject spsObject)
        {
            SpsObject = spsObject ?? throw new ArgumentNullException(nameof(spsObject));
        }

        protected SPSObject SpsObject { get; }

        public Guid ID => SpsObject.ObjectID;

        /// <summary>The (first) fragment of a class.</summary>
        public DataRow this[string className] => SpsObject[className];

        public void Update() => SpsObject.Update();

        public void Delete() => SpsObject.Delete();
    }
}
