// Stand-in for the application platform: an attribute as the schema reader knows it.
using System;

namespace talnerex.SPS.DataLayer
{
    public class SPSReaderAttribute
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string BelongsToClass { get; set; }
        public Guid BelongsToClassID { get; set; }
    }
}
