/*
 * Turns a string into Base64 text of its GZip-compressed UTF-8 bytes, and back again. Compress
 * writes the original byte length as four bytes, in the machine's byte order, ahead of the GZip
 * data. Decompress reads that length first, sizes its output buffer from it, then inflates. The
 * string methods wrap the byte methods, so Decompress(Compress(s)) returns s.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class StringCompressUtil : MonoBehaviour {
    public static string Decompress (string input) {
        byte[] compressedBuffer = System.Convert.FromBase64String (input);
        byte[] origin = Decompress (compressedBuffer);
        return Encoding.UTF8.GetString (origin);

    }
    public static string Compress (string input) {
        byte[] origin = Encoding.UTF8.GetBytes (input);
        byte[] buffer = Compress (origin);
        return System.Convert.ToBase64String (buffer);
    }

    public static byte[] Decompress (byte[] input) {
        using (MemoryStream inputStream = new MemoryStream (input)) {
            byte[] lengthBuffer = new byte[4];
            // Reads the length header that Compress wrote, so GZipStream starts reading at offset
            // 4.
            inputStream.Read (lengthBuffer, 0, 4);
            int length = BitConverter.ToInt32 (lengthBuffer, 0);

            using (GZipStream zipStream = new GZipStream (inputStream, System.IO.Compression.CompressionMode.Decompress)) {
                byte[] originBuffer = new byte[length];
                int offset = 0;
                while (offset < length) {
                    int read = zipStream.Read (originBuffer, offset, length - offset);
                    // If the data ends early, the unfilled tail of the buffer stays zero.
                    if (read <= 0) {
                        break;
                    }
                    offset += read;
                }
                return originBuffer;
            }
        }
    }

    public static byte[] Compress (byte[] input) {
        using (MemoryStream outputStream = new MemoryStream ()) {
            byte[] lengthBuffer = BitConverter.GetBytes (input.Length);
            outputStream.Write (lengthBuffer, 0, 4);

            using (GZipStream zipStream = new GZipStream (outputStream, CompressionMode.Compress)) {
                zipStream.Write (input, 0, input.Length);
                zipStream.Flush ();
            }

            return outputStream.ToArray ();
        }
    }
}
