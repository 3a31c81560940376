// Stand-in for the portal's translation services decoder of the viewer's Huffman-coded request bodies:
// handed on to System.IO.Compression.ZLibStream (deflate is Huffman coding), the text read as UTF-8.

using System;

namespace com.tellenix_systemes.enovtranslationservices.comp
{
    public class HuffmanDecoder
    {
        public virtual String decodeString(sbyte[] iCoded)
        {
            try
            {
                System.IO.MemoryStream decoded = new System.IO.MemoryStream();
                using (System.IO.Compression.ZLibStream zlib = new System.IO.Compression.ZLibStream(new System.IO.MemoryStream((byte[]) (System.Array) iCoded), System.IO.Compression.CompressionMode.Decompress))
                {
                    zlib.CopyTo(decoded);
                }
                return System.Text.Encoding.UTF8.GetString(decoded.ToArray());
            }
            catch (System.IO.InvalidDataException e)
            {
                throw new java.io.IOException("HuffmanDecoder : " + e.Message, e);
            }
        }
    }
}
