/*
 * Compresses and decompresses zlib-format data with SharpZipLib's Deflater and Inflater; both
 * loops drain output 1024 bytes at a time into a MemoryStream whose initial capacity is the input
 * length.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
namespace JALNEDOR.Unity
{
    public static class ZipHelper
    {
        public static byte[] Compress(byte[] content)
        {
            Deflater compressor = new Deflater();
            // Level 1 favors speed over compression ratio.
            compressor.SetLevel(1);
            compressor.SetInput(content);
            // Finish must come before the loop; without it IsFinished does not become true once
            // the input is consumed, and the loop would not end.
            compressor.Finish();
            using (var sm = new MemoryStream(content.Length))
            {
                byte[] outputBuffer = new byte[1024];
                while (!compressor.IsFinished)
                {
                    int curLen = compressor.Deflate(outputBuffer);
                    sm.Write(outputBuffer, 0, curLen);
                }
                return sm.ToArray();
            }
        }
        public static byte[] Decompress(byte[] content)
        {
            return Decompress(content, 0, content.Length);
        }
        public static byte[] Decompress(byte[] content, int offset, int count)
        {
            Inflater compressor = new Inflater();
            compressor.SetInput(content, offset, count);
            using (MemoryStream sm = new MemoryStream(content.Length))
            {
                byte[] outputBuffer = new byte[1024];
                while (!compressor.IsFinished)
                {
                    int curLen = compressor.Inflate(outputBuffer);
                    // A zero-byte inflate that still needs input or a dictionary means the data is
                    // truncated; without this check the loop would spin forever.
                    if (curLen == 0 && !compressor.IsFinished && (compressor.IsNeedingInput || compressor.IsNeedingDictionary))
                        throw new InvalidDataException("Incomplete compressed data");
                    sm.Write(outputBuffer, 0, curLen);
                }
                return sm.ToArray();
            }
        }


    }
}
