using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// Reads the zip archives that the master service sends (the pictures of a loss with their PICTUREINFO.XML).
    /// </summary>
    public class ZipUtils
    {
        /// <summary>
        /// The files of a zip archive, by their names in it.
        /// </summary>
        public Dictionary<string, byte[]> UnZipFileStream(byte[] zipStream)
        {
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zipStream), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (string.IsNullOrEmpty(entry.Name))
                        continue;
                    using (Stream stream = entry.Open())
                    using (MemoryStream content = new MemoryStream())
                    {
                        stream.CopyTo(content);
                        files[entry.FullName] = content.ToArray();
                    }
                }
            }
            return files;
        }
    }
}
