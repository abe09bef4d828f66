/*
 * Compresses byte arrays at the highest deflate level and restores them, using SharpZipLib streams
 * over in-memory buffers; Decompress reverses Compress.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Сжатие данных, передаваемых между клиентом и сервером (deflate)
    /// </summary>
    public static class KSZipHandler
    {
        public static byte[] Compress(byte[] data)
        {
            MemoryStream result = new MemoryStream();
            using (DeflaterOutputStream zip = new DeflaterOutputStream(result, new Deflater(Deflater.BEST_COMPRESSION)))
            {
                zip.Write(data, 0, data.Length);
            }
            // ToArray is read only after the using block, because disposing the deflater stream
            // writes the end of the compressed data; MemoryStream.ToArray still works on a closed
            // stream.
            return result.ToArray();
        }

        public static byte[] Decompress(byte[] data)
        {
            MemoryStream result = new MemoryStream();
            using (InflaterInputStream zip = new InflaterInputStream(new MemoryStream(data)))
            {
                zip.CopyTo(result);
            }
            return result.ToArray();
        }
    }
}
