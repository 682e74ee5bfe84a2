using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZenveTo.CommonUtils
{
    public static class ZipExtensions
    {
        /// <summary>
        /// The UTF-8 text that <paramref name="value"/> holds GZip-compressed: as Base64 when <paramref name="isBase64"/>
        /// is true, else one character per byte.
        /// </summary>
        public static string UnZip(this string value, bool isBase64)
        {
            byte[] zipped = isBase64 ? Convert.FromBase64String(value) : Encoding.GetEncoding(28591).GetBytes(value);
            using (GZipStream input = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(input, Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
