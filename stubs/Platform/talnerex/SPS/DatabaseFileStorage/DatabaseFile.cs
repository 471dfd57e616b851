// Stand-in for the application platform: one file of the legacy database file storage.
using System;

namespace talnerex.SPS.DatabaseFileStorage
{
    public class DatabaseFile
    {
        public Guid FileGuid { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public string BindAttribute { get; set; }
    }
}
