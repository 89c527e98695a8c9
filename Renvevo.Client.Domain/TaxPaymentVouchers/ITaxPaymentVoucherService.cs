/*
 * Declares the voucher service: counting, summing and paging stored vouchers by a
 * TaxPaymentVoucherQueryDto, and saving lists of vouchers. It also sends files for OCR with Send
 * and fetches OCR results by trace id with Result. ParseData turns JSON text into vouchers wrapped
 * with trace data, Verify checks a certificate, and Import takes raw-text rows.
 */
using Renvevo.Client.Common;
using Renvevo.Client.Domain.FileRecords;

using System.Collections.Generic;

namespace Renvevo.Client.Domain.TaxPaymentVouchers
{
    public interface ITaxPaymentVoucherService
    {
        int GetCount(TaxPaymentVoucherQueryDto input);
        decimal GetAmount(TaxPaymentVoucherQueryDto input);
        bool Save(List<TaxPaymentVoucher> taxs);
        /// <summary>
        /// With the defaults, page 1 of size 1000000, a call without paging arguments returns up to
        /// a million matches in one page.
        /// </summary>
        WrapResult<List<TaxPaymentVoucher>> GetList(TaxPaymentVoucherQueryDto input, int pagenumber = 1, int pageSize = 1000000);

        /// <summary>
        /// 发起OCR请求
        /// </summary>
        /// <param name="jrOcrUploadInput"></param>
        /// <returns></returns>
        ResponseResult<string> Send(JrOcrUploadInput jrOcrUploadInput);

        /// <summary>
        /// 查验完税证明
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        ResponseResult<TaxProofVerifyOutput> Verify(JrVerifyInput input);

        /// <summary>
        /// 根据traceId获取ocr解析结果
        /// </summary>
        /// <param name="traceId"></param>
        /// <returns></returns>
        ResponseResult<string> Result(string traceId);

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="jsonString"></param>
        /// <returns></returns>
        WrapResult<TraceWrapResult<List<TaxPaymentVoucher>>> ParseData(string jsonString);

        /// <summary>
        /// Takes rows whose fields are still unparsed strings and returns an int.
        /// </summary>
        int Import(List<ImportTaxPaymentVoucher> list);
    }
}
