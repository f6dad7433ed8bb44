// Stands in for the Wiry.Base32 package: RFC 4648 base32 decoding (alphabet A-Z2-7, '=' padding optional).
using System;
using System.IO;

namespace Wiry.Base32
{
    public class Base32Encoding
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static Base32Encoding Standard { get; } = new Base32Encoding();

        public byte[] ToBytes(string encoded)
        {
            if (encoded == null)
            {
                throw new ArgumentNullException(nameof(encoded));
            }

            string data = encoded.TrimEnd('=');
            MemoryStream output = new MemoryStream(data.Length * 5 / 8);
            int buffer = 0;
            int bits = 0;

            foreach (char c in data)
            {
                int value = Alphabet.IndexOf(c);
                if (value < 0)
                {
                    throw new FormatException($"'{c}' is not a base32 character.");
                }

                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    output.WriteByte((byte)(buffer >> bits));
                    buffer &= (1 << bits) - 1;
                }
            }

            return output.ToArray();
        }
    }
}
