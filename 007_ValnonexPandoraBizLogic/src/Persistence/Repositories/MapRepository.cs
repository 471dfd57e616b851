/*
 * Looks up and stores coordinate strings per address in the PDRMapCoordinates table, with one SQL
 * statement per address. Lookups leave out addresses that have no row or a null value. Writes
 * replace an address's row by deleting it before inserting.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Coordinates in table PDRMapCoordinates (Address, Coordinates).</summary>
    public class MapRepository : RepositoryBase, IMapRepository
    {
        public MapRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public Dictionary<string, string> GetCoordinates(string[] addresses)
        {
            var result = new Dictionary<string, string>();
            // A null array queries nothing and gives an empty dictionary. Duplicates are queried
            // once: ["A","A","B"] with only A stored gives {A: coordinates}.
            foreach (var address in (addresses ?? new string[0]).Distinct())
            {
                var row = Sql("SELECT Coordinates FROM PDRMapCoordinates WHERE Address = @address", ("@address", address)).Rows.Cast<DataRow>().FirstOrDefault();
                // Addresses without a row or with null Coordinates get no key, so callers must
                // test for presence rather than read by index.
                if (row != null && !row.IsNull("Coordinates")) result[address] = (string)row["Coordinates"];
            }
            return result;
        }

        public void SetCoordinates(Dictionary<string, string> coordinates)
        {
            foreach (var pair in coordinates ?? new Dictionary<string, string>())
            {
                // Deleting first makes the insert act as an overwrite, so this method never leaves
                // two rows for one address. A null dictionary writes nothing.
                Sql("DELETE FROM PDRMapCoordinates WHERE Address = @address", ("@address", pair.Key));
                Sql("INSERT INTO PDRMapCoordinates (Address, Coordinates) VALUES (@address, @coordinates)", ("@address", pair.Key), ("@coordinates", pair.Value));
            }
        }
    }
}
