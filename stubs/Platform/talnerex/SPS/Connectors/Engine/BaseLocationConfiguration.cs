// Stand-in for the application platform: the settings of one location of a connector configuration.
using System.Data;
using talnerex.SPS.DataLayer;

namespace talnerex.SPS.Connectors.Engine
{
    public abstract class BaseLocationConfiguration
    {
        public string Name { get; set; }

        public virtual string Description => Name;

        /// <summary>Reads the location's Name from its fragment row (the row of the location class).</summary>
        public virtual void LoadConfiguration(DataRow configRow, SPSObject obj)
        {
            if (configRow.Table.Columns.Contains("Name") && !(configRow["Name"] is System.DBNull))
                Name = configRow["Name"].ToString();
        }
    }
}
