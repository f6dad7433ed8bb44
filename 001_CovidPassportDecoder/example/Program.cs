/*
 * Command-line front end for Decoder.Decode that prints one pass's version, names and birth date.
 * It exits with 2 on wrong usage, 1 when decoding fails and 0 on success.
 */
using CovidPassportDecoder;
using System;

namespace CovidPassportDecoderExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: dotnet run --project 001_CovidPassportDecoder/example -- \"NZCP:/1/...\"");
                return 2;
            }

            ICovidPassport passport;
            // Decode fails in two ways, as the tests show: it throws for text that is not an NZCP
            // pass, and it returns null for a malformed one. Both end with exit code 1.
            try
            {
                passport = Decoder.Decode(args[0]);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return 1;
            }

            if (passport == null)
            {
                Console.WriteLine("The NZCP pass could not be decoded.");
                return 1;
            }

            Console.WriteLine($"Version:       {passport.Version}");
            Console.WriteLine($"Given name:    {passport.GivenName}");
            Console.WriteLine($"Family name:   {passport.FamilyName}");
            Console.WriteLine($"Date of birth: {passport.BirthDate:yyyy-MM-dd}");
            return 0;
        }
    }
}
