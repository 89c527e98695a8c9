/*
 * Records imported tax payment voucher files so that each file, identified by its content hash, is
 * imported only once. Both import paths hash the source file and refuse it if FileRecordRepository
 * already holds that checksum. They then copy the file into a per-user dated folder under its
 * checksum name and insert a FileRecord built from a TraceWrapResult. SaveTaxPaymentFileData uses
 * the recognition data already attached to the import item, while ExtractTaxPaymentData uploads
 * the file through DoFileRequest and also saves the vouchers it gets back. GetAllRecords and
 * GetFileByChecksum read the stored records.
 */
using Renvevo.Client.Application;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Extensions;
using Renvevo.Client.Common.Helper;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.SysOper.Repositories;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Renvevo.Client.Application.FileRecords
{
    public class FileRecordService : BaseService, IFileRecordService
    {
        /// <summary>
        /// Builds FileSaveFolder/user/year/year-month/year-month-day/fileName from the current
        /// local time and creates any missing folders, so callers can copy straight to the returned
        /// path.
        /// </summary>
        public string GetUserFileSavePath(string fileName)
        {
            DateTime now = DateTime.Now;
            // Hyphens are removed from the account, so account "ab-12" gets folder "ab12". When no
            // one is logged in or there is no account, the UUID value is used instead, giving a
            // per-machine folder.
            string user = GlobalConfig.IsLogin ? GlobalConfig.Setting?.CurrentUser?.Account?.ToString()?.Replace("-", "") : "";
            if (string.IsNullOrEmpty(user)) user = ComputerHelper.GetComputerUUID();
            string savePath = Path.Combine(StringConst.FileSaveFolder, user, now.ToString("yyyy"), now.ToString("yyyyMM"), now.ToString("yyyyMMdd"), fileName);
            FileInfo fileInfo = new FileInfo(savePath);
            if (!fileInfo.Directory.Exists) fileInfo.Directory.Create();
            return savePath;
        }

        /// <summary>
        /// Copies an import item's file and stores a FileRecord built from its OcrData. Returns
        /// false when the file is missing, the checksum is already recorded, or the inner
        /// recognition code is not "200".
        /// </summary>
        public bool SaveTaxPaymentFileData(ImportTaxPaymentVoucher importTaxPaymentVoucher)
        {
            string file = importTaxPaymentVoucher.FullFileName;
            if (!File.Exists(file))
            {
                LogHelper.WriteLogAsync("文件不存在: " + file, LogType.交易日志);
                return false;
            }
            string checksum = file.CalculateFileHash();
            FileRecordRepository fileRecordRepository = new FileRecordRepository();
            // Duplicates are detected by file content rather than by name, so a renamed copy of an
            // imported file is still rejected.
            FileRecord fileHistory = fileRecordRepository.IsFileExists(checksum);
            if (fileHistory != null)
            {
                LogHelper.WriteLogAsync("文件已存在: " + file, LogType.交易日志);
                return false;
            }
            FileInfo fileInfo = new FileInfo(file);
            DateTime now = DateTime.Now;
            string savePath = GetUserFileSavePath(checksum + fileInfo.Extension);
            // The copy is named by its checksum, so overwriting can only replace a copy with
            // identical content.
            File.Copy(file, savePath, true);

            //识别信息解析
            var resp = JsonConvert.DeserializeObject<WrapResult<TraceWrapResult<JArray>>>(importTaxPaymentVoucher.OcrData);

            // The check uses the inner TraceWrapResult code as a string. A null resp or Data makes
            // this line throw instead of returning false.
            if ("200" != resp.Data.Code)
            {
                LogHelper.WriteLogAsync("识别信息解析失败: " + importTaxPaymentVoucher.OcrData, LogType.交易日志);
                return false;
            }
            TraceWrapResult<JArray> wrapResult = resp.Data;
            // This record gets no Content and keeps UseCount 0, and its FileFullName points at the
            // copy in the user folder.
            var record = new FileRecord
            {
                CreateTime = now,
                Id = Guid.NewGuid(),
                TraceId = wrapResult.TraceId,
                Checksum = checksum,
                FileFullName = savePath,
                FileType = EnumFileType.TaxPaymentVoucher,
                ResultMsg = wrapResult.Message,
                ResultCode = wrapResult.Code,
                UseCount = 0
            };
            return fileRecordRepository.Insert(record);
        }
        /// <summary>
        /// Uploads the file for recognition and records the result, and on success also saves the
        /// returned vouchers.
        /// </summary>
        public WrapResult<FileRecord> ExtractTaxPaymentData(string file)
        {
            string uri = @"/api/app/TaxPayment/decode";
            // The bearer token goes in an Authorization header because DoFileRequest adds no token
            // itself. With no current user the header value is just "Bearer ".
            var requestHeads = new Dictionary<string, string> {
                { "Authorization", $"Bearer {GlobalConfig.Setting?.CurrentUser?.Token}" }
            };
            if (!File.Exists(file)) return WrapResult<FileRecord>.IsFail("文件不存在", null);
            string checksum = file.CalculateFileHash();
            FileRecordRepository fileRecordRepository = new FileRecordRepository();
            FileRecord fileHistory = fileRecordRepository.IsFileExists(checksum);
            if (fileHistory != null)
                return WrapResult<FileRecord>.IsFail($"文件已经被导入过，其对应的完税凭证号为：{fileHistory.Vouchers?.FirstOrDefault()?.No}", null);
            FileInfo fileInfo = new FileInfo(file);
            DateTime now = DateTime.Now;
            string savePath = GetUserFileSavePath(checksum + fileInfo.Extension);
            File.Copy(file, savePath, true);
            var resp = DoFileRequest<TraceWrapResult<JArray>>(uri, file, requestHeads);
            // A non-200 transport code returns the server message without inserting a record, so
            // the same file can be tried again.
            if (200 != resp.code) return WrapResult<FileRecord>.IsFail(resp.message, null);
            TraceWrapResult<JArray> wrapResult = resp.result;
            var record = new FileRecord
            {
                CreateTime = now,
                Id = Guid.NewGuid(),
                TraceId = wrapResult.TraceId,
                Checksum = checksum,
                FileFullName = fileInfo.FullName,
                FileType = EnumFileType.TaxPaymentVoucher,
                ResultMsg = wrapResult.Message,
                ResultCode = wrapResult.Code,
                UseCount = 0
            };
            // UseCount becomes the number of entries in the returned array, and the raw array text
            // is kept as Content.
            if (wrapResult.Success)
            {
                record.UseCount = wrapResult.Data.Count;
                record.Content = wrapResult.Data.ToString();
                var items = TaxPaymentVoucher.ToObj(wrapResult.Data);
                // Every voucher gets the record's timestamp, trace id and checksum, which links it
                // back to its source file.
                items.ForEach(o =>
                {
                    o.CreateTime = now;
                    o.TraceId = record.TraceId;
                    o.FileChecksum = checksum;
                });
                TaxPaymentVoucherRepository taxPaymentVoucherRepository = new TaxPaymentVoucherRepository();
                taxPaymentVoucherRepository.Save(items);
            }
            // The record is inserted even when recognition reports failure, so a later attempt
            // with the same file is refused as a duplicate.
            fileRecordRepository.Insert(record);
            if (wrapResult.Success) return WrapResult<FileRecord>.IsSuccess(record, "成功");
            else return WrapResult<FileRecord>.IsFail(wrapResult.Message, record);

        }

        public WrapResult<List<FileRecord>> GetAllRecords()
        {
            FileRecordRepository fileRecordRepository = new FileRecordRepository();
            // Records are returned newest first.
            List<FileRecord> list = fileRecordRepository.GetList().OrderByDescending(o => o.CreateTime).ToList();

            return WrapResult<List<FileRecord>>.IsSuccess(list, "成功");
        }

        /// <summary>
        /// Returns whatever IsFileExists gives for the checksum; the callers above treat null as
        /// meaning the file was never imported.
        /// </summary>
        public FileRecord GetFileByChecksum(string checksum)
        {
            FileRecordRepository fileRecordRepository = new FileRecordRepository();
            var record = fileRecordRepository.IsFileExists(checksum);
            return record;
        }
    }
}
