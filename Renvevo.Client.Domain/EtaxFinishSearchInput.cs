/*
 * Holds optional search criteria: a certificate number, taxpayer id and name, and start (S) and
 * end (E) bounds for issue date and in/out-of-treasury date.
 */
using System;

namespace Renvevo.Client.Domain
{
    public class EtaxFinishSearchInput
    {
        /// <summary>
        /// Only No defaults to an empty string; every other criterion starts as null.
        /// </summary>
        public string No { get; set; } = "";

        public string? TaxNo
        {
            get;
            set;
        }

        public string? TaxPayer
        {
            get;
            set;
        }

        public DateTime? IssueDateS
        {
            get;
            set;
        }

        public DateTime? IssueDateE
        {
            get;
            set;
        }

        public DateTime? InOutDateS
        {
            get;
            set;
        }

        public DateTime? InOutDateE
        {
            get;
            set;
        }
    }

}
