/*
 * Decodes a New Zealand passport URI. The path's second segment is padded, Base32-decoded and read
 * as CBOR. The third top-level value of that CBOR is a byte string, which is read as CBOR again.
 * That inner CBOR is searched for the credential context and for the name and birth-date claims.
 * Decode throws on malformed input, while TryDecode turns any exception into null.
 */
using PeterO.Cbor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CovidPassportDecoder
{
    [CLSCompliant(true)]
    public class CovidPassportNewZealand : CovidPassport
    {

        public const string scheme = "NZCP";

        public CovidPassportNewZealand()
        {

        }

        public static CovidPassportNewZealand Decode(Uri uri)
        {

            CovidPassportNewZealand passport = new CovidPassportNewZealand
            {
                Raw = uri.ToString(),
                Version = uri.Segments[1].Replace("/", ""),
                Data = uri.Segments[2]
            };

            passport.Data = Base32EncodingExtensions.Pad(passport.Data);

            byte[] bytes = Wiry.Base32.Base32Encoding.Standard.ToBytes(passport.Data);
            if (bytes == null)
            {
                return null;
            }

            CBORObject document = CBORObject.Read(new MemoryStream(bytes));
            // At least three top-level values are needed because the claims payload is taken from
            // index 2.
            if (document == null || document.Values?.Count < 3)
            {
                return null;
            }

            byte[] payload = document.Values.ElementAtOrDefault(2).GetByteString();

            CBORObject content = CBORObject.Read(new MemoryStream(payload));

            // Map specification claim keys to typed class properties.
            MapVerifiableCredential(content, passport);

            return passport;

        }

        public static CovidPassportNewZealand TryDecode(Uri uri)
        {

            try
            {
                return Decode(uri);
            }
            catch (Exception)
            {
                return null;
            }

        }

        private static void MapVerifiableCredential(CBORObject source, ICovidPassport covidPassport)
        {

            // Parse context for validation.
            CBORObject context = CBORObjectExtensions.Find(source, key: "@context");
            if (context == null)
            {
                throw new Exception(message: "Context not found within verifiable credential.");
            }
            ICollection<CBORObject> contexts = context.Values;

            // At least two text entries must either equal the W3C credentials context or contain
            // the NZCP context prefix; otherwise this throws.
            if (contexts.Where(x => x.Type == CBORType.TextString && (x.AsString() == "https://www.w3.org/2018/credentials/v1" | x.AsString().Contains("https://nzcp.covid19.health.nz/contexts/"))).Count() < 2) throw new Exception(message: "Context entries did not match expected values.");

            // Assign claims from source object.
            covidPassport.GivenName = CBORObjectExtensions.Find(source, key: "givenName")?.AsString();
            covidPassport.FamilyName = CBORObjectExtensions.Find(source, key: "familyName")?.AsString();
            // A missing dob passes null to DateTime.Parse, which throws. Missing names just stay
            // null.
            covidPassport.BirthDate = DateTime.Parse(CBORObjectExtensions.Find(source, key: "dob")?.AsString());

        }

    }
}
