/*
 * Carries one imported voucher as raw text: source file names, the OCR trace id, OCR data and
 * state, type, number, taxpayer, issue date, total amount and validity sign. Every field is a
 * nullable string, and lists of these are what ITaxPaymentVoucherService.Import takes.
 */
namespace Renvevo.Client.Domain
{
    public class ImportTaxPaymentVoucher
    {
        public string? FileName
        {
            get;
            set;
        }

        public string? FullFileName
        {
            get;
            set;
        }

        public string? TraceId
        {
            get;
            set;
        }

        public string? OcrData
        {
            get;
            set;
        }

        public string? OcrState
        {
            get;
            set;
        }

        public string? Type
        {
            get;
            set;
        }

        public string? No
        {
            get;
            set;
        }

        public string? TaxPayer
        {
            get;
            set;
        }

        public string? IssueDate
        {
            get;
            set;
        }

        public string? TotalAmount
        {
            get;
            set;
        }

        public string? ValidSign
        {
            get;
            set;
        }
    }

}
