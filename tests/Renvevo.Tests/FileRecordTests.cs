using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Application.FileRecords;
using Renvevo.Client.Application.TaxPaymentVouchers;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Helper;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Xunit;

namespace Renvevo.Tests
{
    public class FileRecordTests : ClientTest
    {
        private readonly FileRecordService _files = new FileRecordService();

        [Fact]
        public void RecognizedFileIsCopiedAndRecordedOnce()
        {
            string traceId = Guid.NewGuid().ToString("N");
            string file = WriteFile(new JArray(Voucher(NewNo("1"), "文件测试")).ToString());
            var import = new ImportTaxPaymentVoucher { FullFileName = file, TraceId = traceId, OcrData = OcrData(traceId, Voucher(NewNo("1"), "文件测试")) };

            // Expected: a path that doesn't exist gives false, the first save true, and any later
            // save or extraction of the same file false.
            Assert.False(_files.SaveTaxPaymentFileData(new ImportTaxPaymentVoucher { FullFileName = file + ".missing", OcrData = import.OcrData }));
            Assert.True(_files.SaveTaxPaymentFileData(import));
            Assert.False(_files.SaveTaxPaymentFileData(import));
            Assert.False(_files.ExtractTaxPaymentData(file).Success);

            string checksum = Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));
            FileRecord record = _files.GetFileByChecksum(checksum);
            DateTime now = DateTime.Now;
            // The copy is expected under Files, the machine identifier, then year, year-month and
            // day folders, named by checksum with the original extension.
            string expected = Path.Combine(StringConst.FileSaveFolder, ComputerHelper.GetComputerUUID(), now.ToString("yyyy"), now.ToString("yyyyMM"), now.ToString("yyyyMMdd"), checksum + ".pdf");
            Assert.Equal(expected, record.FileFullName);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(record.FileFullName!));
            Assert.Equal(EnumFileType.TaxPaymentVoucher, record.FileType);
            Assert.Equal(record.Id, _files.GetAllRecords().Data!.First().Id);
        }

        [Fact]
        public void ExtractedFileKeepsItsVouchersAndIsRefusedTheSecondTime()
        {
            string no = NewNo("1");
            string file = WriteFile(new JArray(Voucher(no, "提取测试", inOutDates: "2024-03-05")).ToString());

            var extracted = _files.ExtractTaxPaymentData(file);
            Assert.True(extracted.Success, extracted.Message);
            Assert.Equal(extracted.Data!.Id, _files.GetFileByChecksum(extracted.Data.Checksum!).Id);
            var vouchers = new TaxPaymentVoucherService(_files);
            Assert.Equal(extracted.Data.TraceId, vouchers.GetList(new TaxPaymentVoucherQueryDto { No = no }).Data!.Single().TraceId);

            var again = _files.ExtractTaxPaymentData(file);
            Assert.False(again.Success);
            // The refusal names the voucher number already stored.
            Assert.Contains(no, again.Message);

            var unrecognized = _files.ExtractTaxPaymentData(WriteFile("%PDF-1.7 扫描件"));
            Assert.False(unrecognized.Success);
            Assert.NotEqual("200", unrecognized.Data!.ResultCode);
            Assert.Contains(_files.GetAllRecords().Data!, o => o.Id == unrecognized.Data.Id && !o.IsSuccess);
        }

        [Fact]
        public void DownloadImageSavesWhatTheServerHas()
        {
            byte[] image = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            Directory.CreateDirectory("files");
            File.WriteAllBytes(Path.Combine("files", "logo.png"), image);
            string savePath = Path.Combine("downloads", Guid.NewGuid().ToString("N"), "logo.png");

            Assert.True(_files.DownloadImage(UrlConst.GetBaseUrl() + "/logo.png", savePath));
            Assert.Equal(image, File.ReadAllBytes(savePath));
            // The missing file gets 404 from the static file server, and DownloadImage is expected
            // to give false.
            Assert.False(_files.DownloadImage(UrlConst.GetBaseUrl() + "/missing.png", savePath + ".missing"));
        }
    }
}
