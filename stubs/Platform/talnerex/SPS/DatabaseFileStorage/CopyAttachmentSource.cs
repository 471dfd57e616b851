// Stand-in for the application platform: a folder whose files are copied to another object.
namespace talnerex.SPS.DatabaseFileStorage
{
    public class CopyAttachmentSource
    {
        public CopyAttachmentSource(string folderName)
        {
            FolderName = folderName;
        }

        public string FolderName { get; }
    }
}
