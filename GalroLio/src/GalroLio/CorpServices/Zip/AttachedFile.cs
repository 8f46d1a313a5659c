namespace GalroLio.CorpServices.Zip
{
    /// <summary>
    /// A file to put into a feedback zip. NameInArchive null keeps the file's own name.
    /// </summary>
    public class AttachedFile
    {
        public string FullPath { get; }
        public string NameInArchive { get; }
        public bool DeleteAfterSending { get; set; }

        public AttachedFile(string fullPath, string nameInArchive, bool deleteAfterSending)
        {
            FullPath = fullPath;
            NameInArchive = nameInArchive;
            DeleteAfterSending = deleteAfterSending;
        }
    }
}
