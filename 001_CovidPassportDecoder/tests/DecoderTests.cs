/*
 * Checks Decoder.Decode against pass strings built by hand. Pass wraps a credential map from
 * Credential in a tagged COSE_Sign1 array and Base32-encodes it after the prefix. Each fault case
 * changes the contexts, the text or the CBOR shape. A wrong scheme must throw, and every malformed
 * pass must give null.
 */
using PeterO.Cbor;
using System;
using System.Text;
using Xunit;

namespace CovidPassportDecoder.Tests
{
    public class DecoderTests
    {
        private const string W3Context = "https://www.w3.org/2018/credentials/v1";
        private const string NzContext = "https://nzcp.covid19.health.nz/contexts/v1";

        // A COSE_Sign1 array (tag 18) whose payload is a CWT claims map holding "vc".
        private static string Pass(CBORObject vc)
        {
            // Key 1 is the CWT issuer claim.
            CBORObject claims = CBORObject.NewMap()
                .Add(1, "did:web:nzcp.covid19.health.nz")
                .Add("vc", vc);
            // The protected header is encoded to bytes on its own: algorithm -7 (ES256 in COSE)
            // and key id 4.
            CBORObject header = CBORObject.NewMap().Add(1, -7).Add(4, Encoding.ASCII.GetBytes("key-1"));
            // Four elements in COSE_Sign1 order: protected header bytes, an empty unprotected map,
            // the payload bytes and a 64-byte signature of zeros.
            CBORObject sign1 = CBORObject.NewArray()
                .Add(header.EncodeToBytes())
                .Add(CBORObject.NewMap())
                .Add(claims.EncodeToBytes())
                .Add(new byte[64]);
            return "NZCP:/1/" + Base32(CBORObject.FromObjectAndTag(sign1, 18).EncodeToBytes());
        }

        private static CBORObject Credential(params string[] contexts)
        {
            CBORObject vc = CBORObject.NewMap();
            // With no contexts the "@context" key is left out entirely, which is the
            // missing-context fault case.
            if (contexts.Length > 0)
            {
                CBORObject list = CBORObject.NewArray();
                foreach (string context in contexts)
                {
                    list.Add(context);
                }
                vc.Add("@context", list);
            }
            vc.Add("credentialSubject", CBORObject.NewMap()
                .Add("givenName", "Jack")
                .Add("familyName", "Sparrow")
                .Add("dob", "1960-04-16"));
            return vc;
        }

        // RFC 4648 base32 without padding.
        private static string Base32(byte[] bytes)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            StringBuilder text = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in bytes)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                // Emits one character for each complete 5-bit group, and the leftover bits stay at
                // the low end of buffer. For the single byte 0xFF, bits becomes 3 and (255 >> 3) &
                // 31 = 31 gives '7'.
                while (bits >= 5)
                {
                    bits -= 5;
                    text.Append(alphabet[(buffer >> bits) & 31]);
                }
            }
            // The last partial group is padded with zero bits on the right. For 0xFF, (255 << 2) &
            // 31 = 28 gives '4', so the whole result is "74".
            if (bits > 0)
            {
                text.Append(alphabet[(buffer << (5 - bits)) & 31]);
            }
            return text.ToString();
        }

        [Fact]
        public void DecodesPass()
        {
            ICovidPassport passport = Decoder.Decode(Pass(Credential(W3Context, NzContext)));

            Assert.Equal("1", passport.Version);
            Assert.Equal("Jack", passport.GivenName);
            Assert.Equal("Sparrow", passport.FamilyName);
            Assert.Equal(new DateTime(1960, 4, 16), passport.BirthDate);
        }

        [Fact]
        public void OtherSchemeThrows()
        {
            Exception exception = Assert.Throws<Exception>(() => Decoder.Decode("HTTP://example.com/x"));
            Assert.Contains("HTTP://example.com/x", exception.Message);
        }

        [Theory]
        [InlineData("missing context")]
        [InlineData("wrong context")]
        [InlineData("not base32")]
        [InlineData("truncated")]
        [InlineData("short array")]
        public void BadPassGivesNull(string fault)
        {
            string good = Pass(Credential(W3Context, NzContext));
            // "ABC189" holds 1, 8 and 9, which are outside the Base32 alphabet. Halving the good
            // string cuts the CBOR short. The default case is a one-element array rather than the
            // four-element COSE_Sign1.
            string text = fault switch
            {
                "missing context" => Pass(Credential()),
                "wrong context" => Pass(Credential(W3Context, "https://example.com/contexts/v1")),
                "not base32" => "NZCP:/1/ABC189",
                "truncated" => good.Substring(0, good.Length / 2),
                _ => "NZCP:/1/" + Base32(CBORObject.NewArray().Add(1).EncodeToBytes()),
            };

            Assert.Null(Decoder.Decode(text));
        }
    }
}
