// Stand-in for the native "lzip" compression plugin (not its code): compresses and decompresses whole buffers,
// handed on to System.IO.Compression's zlib format. Each call answers false when it could not do its work.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    // level 0..9 as the plugin takes it: 0 stores fastest, 9 packs smallest.
    public static bool compressBuffer(byte[] inBuffer, ref byte[] outBuffer, int level)
    {
        if (inBuffer == null) return false;
        CompressionLevel compression = level <= 0 ? CompressionLevel.NoCompression
            : level < 5 ? CompressionLevel.Fastest
            : level < 9 ? CompressionLevel.Optimal
            : CompressionLevel.SmallestSize;
        try
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new ZLibStream(output, compression, true))
                {
                    zip.Write(inBuffer, 0, inBuffer.Length);
                }
                outBuffer = output.ToArray();
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static bool decompressBuffer(byte[] inBuffer, ref byte[] outBuffer)
    {
        if (inBuffer == null || inBuffer.Length == 0) return false;
        try
        {
            using (var input = new MemoryStream(inBuffer))
            using (var zip = new ZLibStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                outBuffer = output.ToArray();
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
