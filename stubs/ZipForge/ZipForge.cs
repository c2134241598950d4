//*** Stand-in for ComponentAce ZipForge.NET, which NuGet does not serve: only the members that
//*** ExportMacData.aspx.cs calls, writing a plain zip with System.IO.Compression (no password is set, so nothing is encrypted).
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Archiver
{
    public enum EncryptionAlgorithm
    {
        None,
        Aes128
    }
}

namespace ComponentAce.Compression.ZipForge
{
    public class ZipForgeOptions
    {
        public bool Recurse;
    }

    public class ZipForge
    {
        public string FileName;
        public string BaseDir;
        public Archiver.EncryptionAlgorithm EncryptionAlgorithm;
        public ZipForgeOptions Options = new ZipForgeOptions();
        private ZipArchive archive;

        public void OpenArchive(FileMode mode)
        {
            archive = new ZipArchive(new FileStream(FileName, mode), ZipArchiveMode.Create);
        }

        /// <summary>
        /// Here this adds one exact path; ZipForge also takes wildcard masks.
        /// </summary>
        public void AddFiles(string fileName)
        {
            archive.CreateEntryFromFile(fileName, fileName.Substring(BaseDir.Length));
        }

        public void CloseArchive()
        {
            archive.Dispose();
        }
    }
}
