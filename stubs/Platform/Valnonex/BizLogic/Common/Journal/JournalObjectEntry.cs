// Stand-in for the application platform: one journal entry of an object as read back (header line and text).
namespace Valnonex.BizLogic.Common.Journal
{
    public class JournalObjectEntry
    {
        public string FullHeader { get; set; }

        public string Body { get; set; }
    }
}
