/*
 * Pins how TaxPaymentVoucher reads recognized JSON and verify answers: amounts lose the currency
 * sign and the wording around the capitalized sum, numbers and tax numbers are trimmed, and the
 * number's first digit picks the voucher type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Xunit;

namespace Renvevo.Tests
{
    public class TaxPaymentVoucherRuleTests : ClientTest
    {
        [Fact]
        public void ToObjReadsRecognizedJson()
        {
            TaxPaymentVoucher voucher = TaxPaymentVoucher.ToObj(new JArray(Voucher("6240000000000001", " 张三 ", inOutDates: "2024-03-05"))).Single();

            Assert.Equal("1,200.50", voucher.TotalAmt);
            // '人民币壹仟贰佰元伍角（大写）' keeps only the part between the '人民币' prefix and the '（大写）' suffix.
            Assert.Equal("壹仟贰佰元伍角", voucher.UTotalAmt);
            Assert.Equal(new DateTime(2024, 3, 10), voucher.IssueDate);
            Assert.Equal(EnumVoucherType.PersonalIncomeTax, voucher.VoucherType);
            TaxPaymentVoucherItem item = Assert.Single(voucher.Items);
            // Each item carries its voucher's id straight from ToObj, with nothing saved yet.
            Assert.Equal(voucher.Id, item.VoucherId);
            Assert.Equal(new DateTime(2024, 3, 5), item.InOutDate);
            Assert.Equal("1,200.50", item.Amount);

            // A lowercase 'no' is still read, so field names match regardless of case.
            TaxPaymentVoucher bare = TaxPaymentVoucher.ToObj(new JArray(new JObject { ["no"] = " 1240000000000002 " })).Single();
            Assert.Equal("1240000000000002", bare.No);
            // A missing text field becomes empty, a missing date or page index null, and missing
            // items an empty list.
            Assert.Equal("", bare.TaxNo);
            Assert.Null(bare.IssueDate);
            Assert.Null(bare.PageIndex);
            Assert.Empty(bare.Items);
        }

        [Fact]
        public void ToObjReadsVerifyOutputAndTakesTaxOfficeFromRemark()
        {
            TaxPaymentVoucher voucher = TaxPaymentVoucher.ToObj(new TaxProofVerifyOutput
            {
                No = "4240000000000003",
                TaxNo = " 91310115MA1K4LXX01 ",
                IssueDate = "2024-03-10",
                TotalAmt = "¥300.00",
                UTotalAmt = "人民币叁佰元整（大写）",
                Remark = "主管税务所：国家税务总局上海市浦东新区税务局第一税务所；备注",
                TaxProofVerifyItems = new List<TaxProofVerifyItem> { new TaxProofVerifyItem { TaxType = "社会保险费", InOutDate = "2024-03-05", Amount = "300.00" } }
            });

            Assert.Equal("91310115MA1K4LXX01", voucher.TaxNo);
            Assert.Equal("300.00", voucher.TotalAmt);
            Assert.Equal("叁佰元整", voucher.UTotalAmt);
            // The responsible office is cut from the remark: the text after '主管税务所：' up to '；'.
            Assert.Equal("国家税务总局上海市浦东新区税务局第一税务所", voucher.RespTaxOffice);
            Assert.Equal(EnumVoucherType.SocialInsurance, voucher.VoucherType);
            Assert.Equal(new DateTime(2024, 3, 5), Assert.Single(voucher.Items).InOutDate);
        }

        [Theory]
        [InlineData("4240000000000004", EnumVoucherType.SocialInsurance)]
        [InlineData("6240000000000005", EnumVoucherType.PersonalIncomeTax)]
        [InlineData("3240000000000006", EnumVoucherType.NormalTax)]
        public void GetVoucherTypeFollowsTheFirstDigit(string no, EnumVoucherType expected)
        {
            Assert.Equal(expected, TaxPaymentVoucher.GetVoucherType(no));
        }
    }
}
