/*
 * Routes a raw passport string by its URI scheme, compared case-insensitively. NZCP strings go to
 * the New Zealand decoder, which returns null on failure; any other scheme throws.
 */
using System;

namespace CovidPassportDecoder
{
    [CLSCompliant(true)]
    public static class Decoder
    {

        public static ICovidPassport Decode(string raw)
        {

            UriBuilder uri = new UriBuilder(raw); // Parse "NZCP:/..." into common format.
            if (uri.Uri.Scheme.ToLower() == CovidPassportNewZealand.scheme.ToLower())
            {
                return CovidPassportNewZealand.TryDecode(uri.Uri);
            }
            else
            {
                throw new Exception($"Failed to decode {raw} into a Covid Passport object.");
            }

        }

    }
}
