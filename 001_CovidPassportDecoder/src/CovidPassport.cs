/*
 * Holds the fields read from a decoded Covid passport: the raw input, version, encoded data,
 * validity dates, and the holder's names and birth date. The interface is what the top-level
 * decoder returns. The abstract class gives plain get/set storage that format-specific subclasses
 * fill in while decoding.
 */
using System;

namespace CovidPassportDecoder
{
    /// <summary>
    /// Every member is read-write, so a decoder can construct an empty instance and fill it in step
    /// by step.
    /// </summary>
    [CLSCompliant(true)]
    public interface ICovidPassport
    {
        string Raw { get; set; }
        Uri Uri { get; set; }
        string Data { get; set; }
        string Version { get; set; }
        DateTime ValidFrom { get; set; }
        DateTime ValidTo { get; set; }
        // Claims
        string GivenName { get; set; }
        string FamilyName { get; set; }
        DateTime BirthDate { get; set; }
    }

    [CLSCompliant(true)]
    public abstract class CovidPassport : ICovidPassport
    {
        private string _Raw;
        private string _Version;
        private string _Data;
        private string _GivenName;
        private string _FamilyName;
        private DateTime _BirthDate;
        private DateTime _ValidFrom;
        private DateTime _ValidTo;
        private Uri _Uri;

        /// <summary>
        /// Protected, so only the format-specific subclasses can create instances.
        /// </summary>
        protected CovidPassport()
        {

        }

        public string Raw
        {
            get { return _Raw; }
            set { _Raw = value; }
        }

        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Not on the interface. string.Join treats a null part as empty, so missing names give a
        /// lone, leading or trailing space rather than null.
        /// </summary>
        public string FullName
        {
            get { return string.Join(" ", GivenName, FamilyName); }
        }

        public string GivenName
        {
            get { return _GivenName; }
            set { _GivenName = value; }
        }

        public string FamilyName
        {
            get { return _FamilyName; }
            set { _FamilyName = value; }
        }

        public DateTime BirthDate
        {
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }

        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set { _ValidFrom = value; }
        }

        public DateTime ValidTo
        {
            get { return _ValidTo; }
            set { _ValidTo = value; }
        }

        public Uri Uri
        {
            get { return _Uri; }
            set { _Uri = value; }
        }
    }
}
