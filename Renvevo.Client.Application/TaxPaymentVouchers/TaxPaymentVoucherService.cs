/*
 * Exposes tax payment voucher queries, server calls and bulk import. Queries and Save pass
 * straight through to a repository held in a field, while Send, Verify and Result post to the
 * server with the user token through DoRequest. Import checks each item for a number, for an
 * existing voucher with that number and for readable OcrData. It then saves the item's vouchers
 * and records the source file through the injected IFileRecordService.
 */
using Renvevo.Client.Common;
using Renvevo.Client.Common.Extensions;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.SysOper.Repositories;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renvevo.Client.Application.TaxPaymentVouchers
{
    public class TaxPaymentVoucherService : BaseService, Domain.TaxPaymentVouchers.ITaxPaymentVoucherService
    {
        private IFileRecordService _fileRecordService;
        /// <summary>
        /// A single repository instance serves every call on this service object.
        /// </summary>
        private TaxPaymentVoucherRepository repository = new TaxPaymentVoucherRepository();

        public TaxPaymentVoucherService(IFileRecordService fileRecordService)
        {
            _fileRecordService = fileRecordService;
        }

        /// <summary>
        /// With the default page size of 1000000, page 1 holds every match in practice.
        /// </summary>
        public WrapResult<List<TaxPaymentVoucher>> GetList(TaxPaymentVoucherQueryDto input, int pagenumber = 1, int pageSize = 1000000)
        {
            List<TaxPaymentVoucher> list = repository.GetList(input, pagenumber, pageSize);
            return WrapResult<List<TaxPaymentVoucher>>.IsSuccess(list, "成功");
        }
        public int GetCount(TaxPaymentVoucherQueryDto input)
        {
            return repository.GetCount(input);
        }

        public decimal GetAmount(TaxPaymentVoucherQueryDto input)
        {
            return repository.GetAmount(input);
        }

        public bool Save(List<TaxPaymentVoucher> taxs)
        {
            return repository.Save(taxs);
        }


        public ResponseResult<string> Send(JrOcrUploadInput jrOcrUploadInput)
        {
            string uri = "/api/taxProof/send";
            string body = JsonConvert.SerializeObject(jrOcrUploadInput);
            var result = DoRequest<string>(uri, body, null, true);
            LogHelper.WriteLogAsync("文件提交结果: " + JsonConvert.SerializeObject(result), LogType.交易日志);
            return result;
        }

        public ResponseResult<TaxProofVerifyOutput> Verify(JrVerifyInput input)
        {
            string uri = "/api/taxProof/verify";
            string body = JsonConvert.SerializeObject(input);
            var result = DoRequest<TaxProofVerifyOutput>(uri, body, null, true);
            LogHelper.WriteLogAsync("文件提交结果: " + JsonConvert.SerializeObject(result), LogType.交易日志);
            return result;
        }

        /// <summary>
        /// The trace id goes in the query string, and the body is an empty JSON object because
        /// DoRequest always posts a body.
        /// </summary>
        public ResponseResult<string> Result(string traceId)
        {
            string uri = $"/api/taxProof/result?traceId={traceId}";
            string body = "{}";
            var result = DoRequest<string>(uri, body, null, true);
            return result;
        }

        /// <summary>
        /// Logs and returns null when the JSON cannot be parsed, so callers must check for null.
        /// </summary>
        public WrapResult<TraceWrapResult<List<TaxPaymentVoucher>>> ParseData(string jsonString)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<WrapResult<TraceWrapResult<List<TaxPaymentVoucher>>>>(jsonString);
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLogAsync("解析数据异常: " + ex.Message, LogType.交易日志);
                return null;
            }
        }

        /// <summary>
        /// Returns how many items were saved. Items with no number, a number already stored, or
        /// unusable OcrData are logged and skipped.
        /// </summary>
        public int Import(List<ImportTaxPaymentVoucher> list)
        {
            int count = 0;
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.No))
                {
                    LogHelper.WriteLogAsync($"导入失败: 单据号为空, 文件名: {item.FileName}", LogType.交易日志);
                    continue;
                }
                // Any stored voucher with the same number, found on the first page of up to
                // 1000000, marks the item as a duplicate.
                var result = GetList(new TaxPaymentVoucherQueryDto { No = item.No }, 1, 1000000);

                if (result.Data.Count > 0)
                {
                    LogHelper.WriteLogAsync($"导入失败: 单据号已存在, 文件名: {item.FileName}", LogType.交易日志);
                    continue;
                }

                // OcrData is parsed twice. This typed pass only checks that at least one voucher
                // is present, and the JArray pass below produces the objects that are saved.
                var parsedData = ParseData(item.OcrData)?.Data?.Data?.FirstOrDefault();
                if (parsedData == null)
                {
                    LogHelper.WriteLogAsync($"导入失败: 解析数据为空, 文件名: {item.OcrData}", LogType.交易日志);
                    continue;
                }

                var resp = JsonConvert.DeserializeObject<WrapResult<TraceWrapResult<JArray>>>(item.OcrData);

                if (resp == null || resp.Data == null || resp.Data.Data == null)
                {
                    LogHelper.WriteLogAsync($"导入失败: 解析数据为空, 文件名: {item.OcrData}", LogType.交易日志);
                    continue;
                }

                List<TaxPaymentVoucher> taxs = TaxPaymentVoucher.ToObj(resp.Data.Data);
                foreach (var tax in taxs)
                {
                    // Every voucher from one item gets the item's trace id and the hash of the
                    // item's file.
                    tax.TraceId = item.TraceId;
                    tax.FileChecksum = item.FullFileName.CalculateFileHash();
                    _fileRecordService.SaveTaxPaymentFileData(item);
                }

                // count goes up once per saved item, not once per voucher, and a false from Save
                // is logged as data that already exists.
                if (repository.Save(taxs))
                    count++;
                else
                {
                    LogHelper.WriteLogAsync($"导入失败: 数据已存在, 文件名: {item.OcrData}", LogType.交易日志);
                }

            }

            return count;
        }
    }
}
