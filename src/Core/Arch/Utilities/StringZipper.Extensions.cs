/*
 * Converts strings to GZip-compressed bytes and back, using UTF-8 unless another Encoding is
 * given. Both directions must use the same encoding for the text to round-trip.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using JetBrains.Annotations;

namespace Core.Arch.Utilities
{
    [PublicAPI]
    public static class StringZipExtensions
    {
        public static byte[] Compress([CanBeNull] this string stringToCompress, Encoding encoding)
        {
            // A null string is compressed as empty text, so it decompresses to empty text rather
            // than null.
            byte[] bytes = encoding.GetBytes(stringToCompress ?? "");
            using MemoryStream ms = new MemoryStream();
            using GZipStream gz = new GZipStream(ms, CompressionMode.Compress);
            gz.Write(bytes, 0, bytes.Length);
            // Closing the GZip stream flushes its remaining compressed data and trailer into ms;
            // reading ms before this would give incomplete output. MemoryStream.ToArray still
            // works after the stream is closed.
            gz.Close();
            return ms.ToArray();
        }
        public static byte[] Compress([CanBeNull] this string stringToCompress) => Compress(stringToCompress, new UTF8Encoding());
        
        public static string DecompressToString(this byte[] compressedString, Encoding encoding)
        {
            using MemoryStream ms = new MemoryStream(compressedString);
            using GZipStream gz = new GZipStream(ms, CompressionMode.Decompress);
            using MemoryStream memory = new MemoryStream();

            int bufferSize = 1024;

            byte[] buffer = new byte[bufferSize];
            int size = 0;
            int count;
            while ((count = gz.Read(buffer, 0, bufferSize)) > 0)
            {
                memory.Write(buffer, 0, count);
                // size counts only the bytes actually written, because GetBuffer returns the whole
                // internal array, which can be longer than the data; decoding stops at size.
                size += count;
            }
            
            return encoding.GetString(memory.GetBuffer(), 0, size);
        }
        
        public static string DecompressToString(this byte[] compressedString) => DecompressToString(compressedString, new UTF8Encoding());
    }
}
