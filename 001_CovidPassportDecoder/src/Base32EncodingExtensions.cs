/*
 * Pads a Base32 string with '=' so its length becomes a multiple of eight; the New Zealand decoder
 * calls this before converting the text to bytes.
 */
namespace CovidPassportDecoder
{
    internal static class Base32EncodingExtensions
    {

        public static string Pad(string source)
        {

            string suffix = string.Empty;

            // The remainder sets the pad count: for example, length 13 gives remainder 5, so '==='
            // is added to reach 16. Remainders 0 and 1 add nothing.
            switch (source.Length % 8)
            {
                case 2:
                    suffix = "======";
                    break;
                case 3:
                    suffix = "=====";
                    break;
                case 4:
                    suffix = "====";
                    break;
                case 5:
                    suffix = "===";
                    break;
                case 6:
                    suffix = "==";
                    break;
                case 7:
                    suffix = "=";
                    break;
            }

            return source + suffix;

        }

    }
}
