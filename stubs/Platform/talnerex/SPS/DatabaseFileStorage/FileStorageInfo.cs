// Stand-in for the application platform: a stored file named by ID and name.
using System;

namespace talnerex.SPS.DatabaseFileStorage
{
    public class FileStorageInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
