using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Application.FileRecords;
using Renvevo.Client.Application.TaxPaymentVouchers;
using Renvevo.Client.Common.Extensions;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Xunit;

namespace Renvevo.Tests
{
    public class TaxPaymentVoucherTests : ClientTest
    {
        private readonly TaxPaymentVoucherService _vouchers = new TaxPaymentVoucherService(new FileRecordService());

        [Fact]
        public void SavedVouchersAreFoundByTheQueryFilters()
        {
            // A payer unique to this run keeps rows saved by other tests out of the counts and
            // sums.
            string payer = "查询测试" + Guid.NewGuid().ToString("N");
            string normal = NewNo("1"), income = NewNo("6"), social = NewNo("4");
            Assert.True(_vouchers.Save(TaxPaymentVoucher.ToObj(new JArray(
                Voucher(normal, payer, "¥1,200.50", "2024-03-10", "2024-03-05"),
                Voucher(income, payer, "¥2,000.00", "2024-05-10", "2024-05-05", "2024-01-05"),
                Voucher(social, payer, "¥300.00", "2024-06-10")))));

            List<string> Nos(TaxPaymentVoucherQueryDto input) => _vouchers.GetList(input).Data!.Select(o => o.No!).ToList();
            var all = new TaxPaymentVoucherQueryDto { TaxPayer = payer };
            Assert.Equal(new[] { normal, income, social }.OrderBy(o => o), Nos(all).OrderBy(o => o));
            Assert.Equal(3, _vouchers.GetCount(all));
            // 1,200.50 + 2,000.00 + 300.00 = 3500.50 from the ¥ amounts.
            Assert.Equal(3500.50m, _vouchers.GetAmount(all));
            // The income voucher was built with two in/out dates, hence two items.
            Assert.Equal(2, _vouchers.GetList(new TaxPaymentVoucherQueryDto { No = income }).Data!.Single().Items.Count);

            Assert.Equal(new[] { income }, Nos(new TaxPaymentVoucherQueryDto { TaxPayer = payer, VoucherTypes = new List<EnumVoucherType> { EnumVoucherType.PersonalIncomeTax } }));
            // IssueDateE is an upper bound on the issue date; only the normal voucher is issued
            // before the bound.
            Assert.Equal(new[] { normal }, Nos(new TaxPaymentVoucherQueryDto { TaxPayer = payer, IssueDateE = new DateTime(2024, 4, 1) }));
            // The income voucher has in/out dates on both sides of the bound: it passes this start
            // filter but not the end filter below.
            Assert.Equal(new[] { income }, Nos(new TaxPaymentVoucherQueryDto { TaxPayer = payer, InOutDateS = new DateTime(2024, 4, 1) }));
            Assert.Equal(new[] { normal }, Nos(new TaxPaymentVoucherQueryDto { TaxPayer = payer, InOutDateE = new DateTime(2024, 4, 1) }));
            // The number filter trims its text and matches part of a number, here all but its
            // first four digits.
            Assert.Equal(new[] { social }, Nos(new TaxPaymentVoucherQueryDto { No = " " + social.Substring(4) + " " }));
            // Nos restricts to the listed numbers, so only the 2,000.00 voucher is summed.
            Assert.Equal(2000m, _vouchers.GetAmount(new TaxPaymentVoucherQueryDto { TaxPayer = payer, Nos = new List<string> { income } }));
            // Page 2 of size 2 over three vouchers holds the one left.
            Assert.Single(_vouchers.GetList(new TaxPaymentVoucherQueryDto { TaxPayer = payer }, 2, 2).Data!);
        }

        [Fact]
        public void SaveWritesAllVouchersOrNone()
        {
            List<TaxPaymentVoucher> stored = TaxPaymentVoucher.ToObj(new JArray(Voucher(NewNo("1"), "事务测试")));
            Assert.True(_vouchers.Save(stored));
            string no = NewNo("1");
            List<TaxPaymentVoucher> again = TaxPaymentVoucher.ToObj(new JArray(Voucher(no, "事务测试", inOutDates: "2024-03-05")));
            again.AddRange(stored);

            Assert.False(_vouchers.Save(again));
            // The batch ends with a voucher already stored; Save fails and the new voucher ahead
            // of it isn't kept either.
            Assert.Equal(0, _vouchers.GetCount(new TaxPaymentVoucherQueryDto { No = no }));
        }

        [Fact]
        public void ImportSkipsVouchersWithoutNumberOrAlreadyStored()
        {
            string stored = NewNo("1"), no = NewNo("1"), traceId = Guid.NewGuid().ToString("N");
            Assert.True(_vouchers.Save(TaxPaymentVoucher.ToObj(new JArray(Voucher(stored, "导入测试")))));
            string file = WriteFile(new JArray(Voucher(no, "导入测试")).ToString());

            // Only the last input is expected to count: the first has an empty number, the second
            // OCR data with no vouchers, and the third a number already stored.
            int count = _vouchers.Import(new List<ImportTaxPaymentVoucher>
            {
                new ImportTaxPaymentVoucher { No = "", FullFileName = file, OcrData = OcrData(traceId, Voucher(no, "导入测试")) },
                new ImportTaxPaymentVoucher { No = NewNo("1"), FullFileName = file, OcrData = OcrData(traceId) },
                new ImportTaxPaymentVoucher { No = stored, FullFileName = file, OcrData = OcrData(traceId, Voucher(stored, "导入测试")) },
                new ImportTaxPaymentVoucher { No = no, FullFileName = file, TraceId = traceId, OcrData = OcrData(traceId, Voucher(no, "导入测试", inOutDates: "2024-03-05")) }
            });

            Assert.Equal(1, count);
            TaxPaymentVoucher voucher = _vouchers.GetList(new TaxPaymentVoucherQueryDto { No = no }).Data!.Single();
            // The imported voucher takes its trace id from the input and its checksum from the
            // file, and the file record gets the same trace id.
            Assert.Equal(traceId, voucher.TraceId);
            Assert.Equal(file.CalculateFileHash(), voucher.FileChecksum);
            Assert.Single(voucher.Items);
            Assert.Equal(traceId, new FileRecordService().GetFileByChecksum(file.CalculateFileHash()).TraceId);
        }

        [Fact]
        public void SentFileIsRecognizedOnTheServerAndImported()
        {
            string no = NewNo("1");
            string file = WriteFile(new JArray(Voucher(no, "识别测试", inOutDates: "2024-03-05")).ToString());

            var sent = _vouchers.Send(new JrOcrUploadInput { FileBase64 = Convert.ToBase64String(File.ReadAllBytes(file)), FileType = "application/json", FileName = Path.GetFileName(file) });
            Assert.Equal(200, sent.code);
            // Result answers with that recognition serialized as text in the {Data:{TraceId, …,
            // Data:[…]}} shape that Import reads from OcrData.
            var result = _vouchers.Result(sent.result!);
            Assert.Equal(200, result.code);
            Assert.NotEqual(200, _vouchers.Result("unknown").code);

            Assert.Equal(1, _vouchers.Import(new List<ImportTaxPaymentVoucher>
            {
                new ImportTaxPaymentVoucher { No = no, FileName = Path.GetFileName(file), FullFileName = file, TraceId = sent.result, OcrData = result.result }
            }));
            Assert.Equal(sent.result, _vouchers.GetList(new TaxPaymentVoucherQueryDto { No = no }).Data!.Single().TraceId);
            Assert.Equal(sent.result, new FileRecordService().GetFileByChecksum(file.CalculateFileHash()).TraceId);
        }

        [Fact]
        public void VerifiedVoucherIsKept()
        {
            string no = NewNo("4");
            JObject recognized = Voucher(no, "查验测试", "¥300.00", "2024-03-10", "2024-03-05");
            JObject withoutItems = Voucher(NewNo("1"), "查验测试");
            withoutItems.Remove("Items");
            Assert.Equal(200, _vouchers.Send(new JrOcrUploadInput { FileBase64 = Convert.ToBase64String(File.ReadAllBytes(WriteFile(new JArray(recognized, withoutItems).ToString()))) }).code);

            Assert.NotEqual(200, _vouchers.Verify(new JrVerifyInput { No = no, TaxNo = "91310115MA1K4LXX99" }).code);
            var verified = _vouchers.Verify(new JrVerifyInput { No = no, TaxNo = "91310115MA1K4LXX01", TotalAmt = "300.00叁佰元整" });
            Assert.Equal(200, verified.code);

            Assert.True(_vouchers.Save(new List<TaxPaymentVoucher> { TaxPaymentVoucher.ToObj(verified.result!) }));
            TaxPaymentVoucher voucher = _vouchers.GetList(new TaxPaymentVoucherQueryDto { No = no }).Data!.Single();
            // The ¥ of the verified '¥300.00' is stripped by ToObj.
            Assert.Equal("300.00", voucher.TotalAmt);
            Assert.Equal("国家税务总局上海市浦东新区税务局第一税务所", voucher.RespTaxOffice);
            Assert.Equal(new DateTime(2024, 3, 5), Assert.Single(voucher.Items).InOutDate);
            // With no Items field the verify answer has no item list, and ToObj still gives an
            // empty one.
            Assert.Empty(TaxPaymentVoucher.ToObj(_vouchers.Verify(new JrVerifyInput { No = withoutItems.Value<string>("No"), TaxNo = "91310115MA1K4LXX01" }).result!).Items);
        }
    }
}
