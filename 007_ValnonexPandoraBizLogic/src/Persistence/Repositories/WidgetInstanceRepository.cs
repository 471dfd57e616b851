/*
 * Reads and changes widget instance rows with direct SQL on the instance class. Get() maps every
 * row, Get(id) builds a small record with just the linking columns, and Add, Update, Copy, Move
 * and Delete each change rows with one statement. Copy also returns the localization string rows
 * its title refers to. The editors are read and written as a single column through ParseIds and
 * JoinIds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Widget instances in class PDRWidgetInstanceClass (ID = instance ID); the title is a
    /// localization string (PDRLocalizationStringClass row named by TitleString); editors as a
    /// comma separated ID list.
    /// </summary>
    public class WidgetInstanceRepository : RepositoryBase, IWidgetInstanceRepository
    {
        private const string Columns = "ID, Title, TitleString, Priority, Hidden, Width, Height, Configuration, Customization, Widget, Owner, NavigationItem";

        public WidgetInstanceRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// Title and TitleEn both come from the Title column. NULL numbers become 0, a NULL Hidden
        /// becomes false, and a NULL Widget becomes Guid.Empty, while a NULL Owner or
        /// NavigationItem stays null. ToArray runs the mapping once.
        /// </summary>
        public IEnumerable<WidgetInstanceInfo> Get() =>
            Sql($"SELECT {Columns} FROM PDRWidgetInstanceClass").Rows.Cast<DataRow>().Select(r => new WidgetInstanceInfo
            {
                Id = r.Field<Guid>("ID"),
                Title = r["Title"] as string,
                TitleEn = r["Title"] as string,
                Priority = r.IsNull("Priority") ? 0 : Convert.ToInt32(r["Priority"]),
                Hidden = !r.IsNull("Hidden") && Convert.ToBoolean(r["Hidden"]),
                Width = r.IsNull("Width") ? 0 : Convert.ToInt32(r["Width"]),
                Height = r.IsNull("Height") ? 0 : Convert.ToInt32(r["Height"]),
                Configuration = r["Configuration"] as string,
                Customization = r["Customization"] as string,
                Widget = r.IsNull("Widget") ? Guid.Empty : r.Field<Guid>("Widget"),
                Owner = r.IsNull("Owner") ? (Guid?)null : r.Field<Guid>("Owner"),
                NavigationItem = r.IsNull("NavigationItem") ? (Guid?)null : r.Field<Guid>("NavigationItem"),
            }).ToArray();

        public WidgetInstanceRecord Get(Guid id)
        {
            // Throws RecordNotFoundException for the instance type when no row has this ID.
            var row = Sql("SELECT ID, Owner, NavigationItem, Widget FROM PDRWidgetInstanceClass WHERE ID = @id", ("@id", id)).Rows.Cast<DataRow>().FirstOrDefault()
                      ?? throw new RecordNotFoundException("PDRWidgetInstanceType", id);
            return new WidgetInstanceRecord
            {
                Id = id,
                WidgetInstance = new WidgetInstanceFragment
                {
                    Id = id,
                    Owner = row.IsNull("Owner") ? (Guid?)null : row.Field<Guid>("Owner"),
                    NavigationItem = row.IsNull("NavigationItem") ? Guid.Empty : row.Field<Guid>("NavigationItem"),
                    Widget = row.IsNull("Widget") ? Guid.Empty : row.Field<Guid>("Widget"),
                },
            };
        }

        public Guid Add(WidgetInstanceAddInfo info)
        {
            // The ID is always generated here, and TitleString is not set by Add.
            var id = Guid.NewGuid();
            Sql("INSERT INTO PDRWidgetInstanceClass (ID, Title, Priority, Hidden, Width, Height, Configuration, Customization, Widget, Owner, NavigationItem) " +
                "VALUES (@id, @title, @priority, @hidden, @width, @height, @configuration, @customization, @widget, @owner, @nav)",
                ("@id", id), ("@title", info.Title), ("@priority", info.Priority), ("@hidden", info.Hidden), ("@width", info.Width), ("@height", info.Height),
                ("@configuration", info.Configuration), ("@customization", info.Customization), ("@widget", info.Widget), ("@owner", info.Owner), ("@nav", info.NavigationItem));
            return id;
        }

        public void Update(Guid id, WidgetInstanceUpdateInfo info)
        {
            var sets = new List<string>();
            var values = new List<(string, object)> { ("@id", id) };
            void Set(string column, object value)
            {
                if (value == null) return;
                sets.Add($"{column} = @{column}");
                values.Add(("@" + column, value));
            }
            Set("Title", info.Title);
            Set("Configuration", info.Configuration);
            Set("Priority", info.Priority);
            Set("Hidden", info.Hidden);
            Set("Widget", info.Widget);
            Set("Width", info.Width);
            Set("Height", info.Height);
            if (sets.Count > 0) Sql($"UPDATE PDRWidgetInstanceClass SET {string.Join(", ", sets)} WHERE ID = @id", values.ToArray());
        }

        public void Delete(Guid id) => Sql("DELETE FROM PDRWidgetInstanceClass WHERE ID = @id", ("@id", id));

        public WidgetInstanceCopyResult Copy(Guid id, Guid navigationId, Guid? owner)
        {
            // A single INSERT ... SELECT copies the source row under the new ID, owner and
            // navigation item. If the source ID does not exist, no row is inserted, yet the new ID
            // is still returned.
            var copyId = Guid.NewGuid();
            Sql("INSERT INTO PDRWidgetInstanceClass (ID, Title, TitleString, Priority, Hidden, Width, Height, Configuration, Customization, Widget, Owner, NavigationItem) " +
                "SELECT @copy, Title, TitleString, Priority, Hidden, Width, Height, Configuration, Customization, Widget, @owner, @nav FROM PDRWidgetInstanceClass WHERE ID = @id",
                ("@copy", copyId), ("@owner", owner), ("@nav", navigationId), ("@id", id));
            // Runs after the insert and uses the copy's ID. Because TitleString was copied
            // unchanged, this returns the same localization rows the source refers to, and they
            // are not duplicated.
            var localizations = Sql("SELECT ID, Value FROM PDRLocalizationStringClass WHERE ID IN (SELECT TitleString FROM PDRWidgetInstanceClass WHERE ID = @id)", ("@id", copyId))
                .Rows.Cast<DataRow>().Select(r => new LocalizationStringRow { Id = r.Field<Guid>("ID"), Value = r["Value"] as string }).ToArray();
            return new WidgetInstanceCopyResult { Id = copyId, Localizations = localizations };
        }

        /// <summary>
        /// Updates no row when the ID does not exist, without raising an error.
        /// </summary>
        public void Move(Guid id, Guid navigationId) => Sql("UPDATE PDRWidgetInstanceClass SET NavigationItem = @nav WHERE ID = @id", ("@nav", navigationId), ("@id", id));

        /// <summary>
        /// When no row exists, null is passed to ParseIds.
        /// </summary>
        public Guid[] GetEditors(Guid id) => ParseIds(Sql("SELECT Editors FROM PDRWidgetInstanceClass WHERE ID = @id", ("@id", id)).Rows.Cast<DataRow>().FirstOrDefault()?["Editors"]);

        public void SetEditors(Guid id, Guid[] editors) => Sql("UPDATE PDRWidgetInstanceClass SET Editors = @editors WHERE ID = @id", ("@editors", JoinIds(editors)), ("@id", id));

        public void UpdateCustomization(Guid id, string customization) =>
            Sql("UPDATE PDRWidgetInstanceClass SET Customization = @customization WHERE ID = @id", ("@customization", customization), ("@id", id));
    }
}
