/*
 * Request passed to ITaxPaymentVoucherService.Verify: certificate number, taxpayer id and total
 * amount.
 */
namespace Renvevo.Client.Domain
{
    public class JrVerifyInput
    {
        public string? No
        {
            get;
            set;
        }

        public string? TaxNo
        {
            get;
            set;
        }

        /// <summary>
        /// 金额大小写一起传
        /// </summary>
        public string? TotalAmt
        {
            get;
            set;
        }
    }

}
