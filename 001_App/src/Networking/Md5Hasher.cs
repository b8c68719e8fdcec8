/*
 * Computes MD5 in managed code. ComputeHash(byte[]) seeds four state words, runs ProcessBlock on
 * each full 64-byte block and hands the tail to FinalizeBlock. FinalizeBlock pads the tail,
 * appends the bit length and returns the 16 state bytes. The string overloads encode first, using
 * UTF-8 unless an encoding is passed, and the Hex overloads turn the digest into 32 uppercase hex
 * characters.
 */
using System;
using System.Security.Cryptography;

namespace Networking {
    /// <summary>
    /// Contains methods to compute the MD5 hash of strings and byte arrays.
    /// </summary>
    public sealed class Md5Hasher {
        /// <summary>
        /// Constructor. Explicitly declared so that a default public constructor 
        /// is not automatically created.
        /// </summary>
        private Md5Hasher() { }
        /// <summary>
        /// Computes the MD5 hash of a string.
        /// </summary>
        /// <param name="s">The string to hash</param>
        /// <param name="enc">The string encoding to use</param>
        /// <returns>The MD5 computed hash of the string.</returns>
        public static byte[] ComputeHash(string s, System.Text.Encoding enc) {
            // The null checks run before encoding, so a null string or encoding throws
            // ArgumentNullException instead of failing later inside GetBytes.
            if (s == null)
                throw new ArgumentNullException("bytes", "Bytes to hash cannot be null.");
            if (enc == null)
                throw new ArgumentNullException("enc", "Encoding cannot be null. Pass a valid encoding.");
            byte[] b = enc.GetBytes(s);
            return ComputeHash(b);
        }
        /// <param name="s">The string to hash using the UTF8 encoding</param>
        /// <returns>The MD5 computed hash of the string.</returns>
        public static byte[] ComputeHash(string s) {
            return ComputeHash(s, new System.Text.UTF8Encoding());
        }
        /// <summary>
        /// Computes the MD5 hash of a byte array as a hex string.
        /// </summary>
        /// <param name="bytes">The byte array to hash.</param>
        /// <returns>A string representation of the MD5 computed hash of the bytes.</returns>
        public static string ComputeHashHex(byte[] bytes) {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "Bytes to hash cannot be null.");
            // BitConverter.ToString yields dashed pairs such as "AB-01", and removing the dashes
            // leaves 32 uppercase hex characters for the 16-byte digest.
            string md5String = BitConverter.ToString(ComputeHash(bytes));
            md5String = md5String.Replace("-", "");
            return md5String;
        }
        /// <summary>
        /// Convenience function that computes the MD5 hash of a string.
        /// </summary>
        /// <param name="s">The string to hash</param>
        /// <param name="enc">The string encoding to use</param>
        /// <returns>A hex encoded string based on the result of the MD5 algorithm.</returns>
        public static string ComputeHashHex(string s, System.Text.Encoding enc) {
            if (s == null)
                throw new ArgumentNullException("bytes", "Bytes to hash cannot be null.");
            if (enc == null)
                throw new ArgumentNullException("enc", "Encoding cannot be null. Pass a valid encoding.");
            byte[] b = enc.GetBytes(s);
            return ComputeHashHex(b);
        }
        /// <param name="s">The string to hash using the UTF8 encoding</param>
        /// <returns>The MD5 computed hash of the string.</returns>
        public static string ComputeHashHex(string s) {
            return ComputeHashHex(s, new System.Text.UTF8Encoding());
        }
        /// <summary>
        /// Computes the MD5 hash of a binary array.
        /// </summary>
        /// <param name="bytes">The byte array to hash</param>
        /// <returns>An array of bytes containing the MD5 hash</returns>
        public static byte[] ComputeHash(byte[] bytes) {
            if (bytes == null)
                throw new ArgumentNullException("bytes", "Bytes to hash cannot be null.");
            // ctx holds the running MD5 state in X, Y, Z and W, starting from the standard MD5
            // initial values.
            Vector3Cell ctx = default(Vector3Cell);
            ctx.X = 0x67452301;
            ctx.Y = 0xefcdab89;
            ctx.Z = 0x98badcfe;
            ctx.W = 0x10325476;
            int offset = 0;
            // Handles every complete 64-byte block. For 100 bytes only offset 0 is processed,
            // leaving offset 64 with 36 tail bytes. An input of exactly 64 bytes leaves an empty
            // tail.
            for (; offset <= bytes.Length - 64; offset += 64)
                ProcessBlock(bytes, ref ctx, offset);
            // The length is passed in bits as a long, so 100 bytes gives 800.
            return FinalizeBlock(bytes, offset, bytes.Length - offset, ctx, bytes.Length * 8L);
        }
        /// <summary>
        /// Pads the last len bytes starting at buf[i]. It copies them into a zeroed 64-byte block,
        /// sets the next byte to 0x80 and writes the 8-byte bit length at offset 56 when there is
        /// room. With len 56 to 63 there is no room, so a second zero block carries the length. For
        /// example, 120 bytes gives len 56 and two final blocks, while 100 bytes gives len 36 and
        /// one.
        /// </summary>
        internal static byte[] FinalizeBlock(byte[] buf, int i, int len, Vector3Cell ctx, long length) {
            byte[] a = new byte[64];
            byte[] b = BitConverter.GetBytes(length);
            Array.Copy(buf, i, a, 0, len);
            // 0x80 is the single 1 bit that MD5 padding places right after the data; the rest of
            // the new array is already zero.
            a[len] = 0x80;
            if (len < 56) {
                Array.Copy(b, 0, a, 56, 8);
                ProcessBlock(a, ref ctx, 0);
            }
            else {
                ProcessBlock(a, ref ctx, 0);
                a = new byte[64];
                Array.Copy(b, 0, a, 56, 8);
                ProcessBlock(a, ref ctx, 0);
            }
            // The digest is the four state words in X, Y, Z, W order, each written as its
            // BitConverter bytes.
            byte[] B = new byte[16];
            Array.Copy(BitConverter.GetBytes(ctx.X), 0, B, 0, 4);
            Array.Copy(BitConverter.GetBytes(ctx.Y), 0, B, 4, 4);
            Array.Copy(BitConverter.GetBytes(ctx.Z), 0, B, 8, 4);
            Array.Copy(BitConverter.GetBytes(ctx.W), 0, B, 12, 4);
            return B;
        }
        /// <summary>
        /// Mixes one 64-byte block at offset into ctx. It decodes sixteen words and runs 64 steps,
        /// 16 each with RoundF, RoundG, RoundH and RoundI. Each group uses its own word order,
        /// shift set and constants, and the results are then added to the incoming state.
        /// </summary>
        internal static void ProcessBlock(byte[] buf, ref Vector3Cell ctx, int offset) {
            // MD5 four-round transformation
            uint[] X = DecodeBlock(buf, offset);
            // These working copies let the block's starting state be added back at the end.
            uint AA = ctx.X;
            uint BB = ctx.Y;
            uint CC = ctx.Z;
            uint DD = ctx.W;
            AA = RoundF(AA, BB, CC, DD, X[0], 7, 0xd76aa478);
            DD = RoundF(DD, AA, BB, CC, X[1], 12, 0xe8c7b756);
            CC = RoundF(CC, DD, AA, BB, X[2], 17, 0x242070db);
            BB = RoundF(BB, CC, DD, AA, X[3], 22, 0xc1bdceee);
            AA = RoundF(AA, BB, CC, DD, X[4], 7, 0xf57c0faf);
            DD = RoundF(DD, AA, BB, CC, X[5], 12, 0x4787c62a);
            CC = RoundF(CC, DD, AA, BB, X[6], 17, 0xa8304613);
            BB = RoundF(BB, CC, DD, AA, X[7], 22, 0xfd469501);
            AA = RoundF(AA, BB, CC, DD, X[8], 7, 0x698098d8);
            DD = RoundF(DD, AA, BB, CC, X[9], 12, 0x8b44f7af);
            CC = RoundF(CC, DD, AA, BB, X[10], 17, 0xffff5bb1);
            BB = RoundF(BB, CC, DD, AA, X[11], 22, 0x895cd7be);
            AA = RoundF(AA, BB, CC, DD, X[12], 7, 0x6b901122);
            DD = RoundF(DD, AA, BB, CC, X[13], 12, 0xfd987193);
            CC = RoundF(CC, DD, AA, BB, X[14], 17, 0xa679438e);
            BB = RoundF(BB, CC, DD, AA, X[15], 22, 0x49b40821);
            AA = RoundG(AA, BB, CC, DD, X[1], 5, 0xf61e2562);
            DD = RoundG(DD, AA, BB, CC, X[6], 9, 0xc040b340);
            CC = RoundG(CC, DD, AA, BB, X[11], 14, 0x265e5a51);
            BB = RoundG(BB, CC, DD, AA, X[0], 20, 0xe9b6c7aa);
            AA = RoundG(AA, BB, CC, DD, X[5], 5, 0xd62f105d);
            DD = RoundG(DD, AA, BB, CC, X[10], 9, 0x02441453);
            CC = RoundG(CC, DD, AA, BB, X[15], 14, 0xd8a1e681);
            BB = RoundG(BB, CC, DD, AA, X[4], 20, 0xe7d3fbc8);
            AA = RoundG(AA, BB, CC, DD, X[9], 5, 0x21e1cde6);
            DD = RoundG(DD, AA, BB, CC, X[14], 9, 0xc33707d6);
            CC = RoundG(CC, DD, AA, BB, X[3], 14, 0xf4d50d87);
            BB = RoundG(BB, CC, DD, AA, X[8], 20, 0x455a14ed);
            AA = RoundG(AA, BB, CC, DD, X[13], 5, 0xa9e3e905);
            DD = RoundG(DD, AA, BB, CC, X[2], 9, 0xfcefa3f8);
            CC = RoundG(CC, DD, AA, BB, X[7], 14, 0x676f02d9);
            BB = RoundG(BB, CC, DD, AA, X[12], 20, 0x8d2a4c8a);
            AA = RoundH(AA, BB, CC, DD, X[5], 4, 0xfffa3942);
            DD = RoundH(DD, AA, BB, CC, X[8], 11, 0x8771f681);
            CC = RoundH(CC, DD, AA, BB, X[11], 16, 0x6d9d6122);
            BB = RoundH(BB, CC, DD, AA, X[14], 23, 0xfde5380c);
            AA = RoundH(AA, BB, CC, DD, X[1], 4, 0xa4beea44);
            DD = RoundH(DD, AA, BB, CC, X[4], 11, 0x4bdecfa9);
            CC = RoundH(CC, DD, AA, BB, X[7], 16, 0xf6bb4b60);
            BB = RoundH(BB, CC, DD, AA, X[10], 23, 0xbebfbc70);
            AA = RoundH(AA, BB, CC, DD, X[13], 4, 0x289b7ec6);
            DD = RoundH(DD, AA, BB, CC, X[0], 11, 0xeaa127fa);
            CC = RoundH(CC, DD, AA, BB, X[3], 16, 0xd4ef3085);
            BB = RoundH(BB, CC, DD, AA, X[6], 23, 0x04881d05);
            AA = RoundH(AA, BB, CC, DD, X[9], 4, 0xd9d4d039);
            DD = RoundH(DD, AA, BB, CC, X[12], 11, 0xe6db99e5);
            CC = RoundH(CC, DD, AA, BB, X[15], 16, 0x1fa27cf8);
            BB = RoundH(BB, CC, DD, AA, X[2], 23, 0xc4ac5665);
            AA = RoundI(AA, BB, CC, DD, X[0], 6, 0xf4292244);
            DD = RoundI(DD, AA, BB, CC, X[7], 10, 0x432aff97);
            CC = RoundI(CC, DD, AA, BB, X[14], 15, 0xab9423a7);
            BB = RoundI(BB, CC, DD, AA, X[5], 21, 0xfc93a039);
            AA = RoundI(AA, BB, CC, DD, X[12], 6, 0x655b59c3);
            DD = RoundI(DD, AA, BB, CC, X[3], 10, 0x8f0ccc92);
            CC = RoundI(CC, DD, AA, BB, X[10], 15, 0xffeff47d);
            BB = RoundI(BB, CC, DD, AA, X[1], 21, 0x85845dd1);
            AA = RoundI(AA, BB, CC, DD, X[8], 6, 0x6fa87e4f);
            DD = RoundI(DD, AA, BB, CC, X[15], 10, 0xfe2ce6e0);
            CC = RoundI(CC, DD, AA, BB, X[6], 15, 0xa3014314);
            BB = RoundI(BB, CC, DD, AA, X[13], 21, 0x4e0811a1);
            AA = RoundI(AA, BB, CC, DD, X[4], 6, 0xf7537e82);
            DD = RoundI(DD, AA, BB, CC, X[11], 10, 0xbd3af235);
            CC = RoundI(CC, DD, AA, BB, X[2], 15, 0x2ad7d2bb);
            BB = RoundI(BB, CC, DD, AA, X[9], 21, 0xeb86d391);
            // uint addition wraps modulo 2^32 in the default unchecked context, which is the
            // arithmetic MD5 needs.
            ctx.X = AA + ctx.X;
            ctx.Y = BB + ctx.Y;
            ctx.Z = CC + ctx.Z;
            ctx.W = DD + ctx.W;
        }
        /// <summary>
        /// F takes, bit by bit, c where b is 1 and d where b is 0. Every step helper adds a +
        /// function + x + t, rotates that left by s and adds b.
        /// </summary>
        private static uint RoundF(uint a, uint b, uint c, uint d, uint x, int s, uint t) {
            return b + RotateLeft(a + ((b & c) | ((~b) & d)) + x + t, s);
        }
        /// <summary>
        /// G takes b where d is 1 and c where d is 0.
        /// </summary>
        private static uint RoundG(uint a, uint b, uint c, uint d, uint x, int s, uint t) {
            return b + RotateLeft(a + ((b & d) | (c & (~d))) + x + t, s);
        }
        /// <summary>
        /// H is the XOR of b, c and d.
        /// </summary>
        private static uint RoundH(uint a, uint b, uint c, uint d, uint x, int s, uint t) {
            return b + RotateLeft(a + (b ^ c ^ d) + x + t, s);
        }
        private static uint RoundI(uint a, uint b, uint c, uint d, uint x, int s, uint t) {
            return b + RotateLeft(a + (c ^ (b | (~d))) + x + t, s);
        }
        /// <summary>
        /// Rotates i left by s bits. Callers pass s from 4 to 23, so both shift counts stay between
        /// 9 and 28.
        /// </summary>
        private static uint RotateLeft(uint i, int s) {
            return ((i << s) | (i >> (32 - s)));
        }
        /// <summary>
        /// Reads sixteen 32-bit words from buf starting at i, least significant byte first, so
        /// bytes 01 02 03 04 give 0x04030201. The caller must supply at least 64 bytes from i.
        /// </summary>
        private static uint[] DecodeBlock(byte[] buf, int i) {
            if (buf == null)
                throw new ArgumentNullException("bytes", "Input byte array must be instantiated and have length greater than 0");
            uint[] X = new uint[16];
            for (int n = 0; n < 16; n++) {
                X[n] = (uint)buf[(i + (n * 4))];
                X[n] += (((uint)buf[(i + (n * 4)) + 1]) << 8);
                X[n] += (((uint)buf[(i + (n * 4)) + 2]) << 16);
                X[n] += (((uint)buf[(i + (n * 4)) + 3]) << 24);
            }
            return X;
        }
    }
}
