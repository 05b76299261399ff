using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace BRIREVAN
{
    /// <summary>
    /// Packs text for storage and transport: the UTF-8 text is gzip-compressed and written as
    /// base64, so the result is itself a plain string. A null or empty text gives an empty string.
    /// </summary>
    public static class Zip
    {
        public static string CompressString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(text);
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Reverses CompressString; text that is not base64 gzip data throws.
        /// </summary>
        public static string DecompressString(string compressedText)
        {
            if (string.IsNullOrEmpty(compressedText))
            {
                return string.Empty;
            }

            byte[] bytes = Convert.FromBase64String(compressedText);
            using (MemoryStream input = new MemoryStream(bytes))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}
