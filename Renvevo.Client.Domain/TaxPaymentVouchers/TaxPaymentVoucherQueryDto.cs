/*
 * Filter for the count, amount and list queries of ITaxPaymentVoucherService. It holds start (S)
 * and end (E) bounds on creation time, issue date and in/out-of-treasury date, along with a single
 * number and a list of numbers. It also holds a set of voucher types and the taxpayer's name and
 * id. Every criterion is nullable.
 */
using System;
using System.Collections.Generic;

namespace Renvevo.Client.Domain.TaxPaymentVouchers
{
    public class TaxPaymentVoucherQueryDto
    {
        public DateTime? CreateTimeS
        {
            get;
            set;
        }
        public DateTime? CreateTimeE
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
        public List<string>? Nos
        {
            get;
            set;
        }
        public string? No
        {
            get;
            set;
        }

        /// <summary>
        /// Values come from EnumVoucherType, the same set GetVoucherType assigns from a voucher
        /// number.
        /// </summary>
        public List<EnumVoucherType>? VoucherTypes
        {
            get;
            set;
        }

        public string? TaxPayer
        {
            get;
            set;
        }

        public string? TaxNo
        {
            get;
            set;
        }
    }
}
