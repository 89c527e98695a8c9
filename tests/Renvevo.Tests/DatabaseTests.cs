/*
 * Checks the switch between databases: a voucher saved while signed out goes to main.db, InitDb
 * creates the user's own file holding main's data, and turning IsLogin off points queries back at
 * main.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Application.FileRecords;
using Renvevo.Client.Application.TaxPaymentVouchers;
using Renvevo.Client.Common;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.Client.SysOper;
using Renvevo.SysOper;
using Xunit;

namespace Renvevo.Tests
{
    public class DatabaseTests : ClientTest
    {
        [Fact]
        public void SignedInUserGetsOwnDatabaseStartedFromMain()
        {
            var vouchers = new TaxPaymentVoucherService(new FileRecordService());
            string mainNo = NewNo("1");
            Assert.True(File.Exists("main.db"));
            Assert.True(vouchers.Save(TaxPaymentVoucher.ToObj(new JArray(Voucher(mainNo, "数据库测试", inOutDates: "2024-03-05")))));
            Assert.NotNull(new FileRecordService().GetAllRecords().Data);

            // '139' plus the last eight digits of a random number makes a phone-like account name.
            string account = "139" + NewNo("0").Substring(9);
            GlobalConfig.Setting.CurrentUser = new CurrentUser { Account = account, Token = "token" };
            GlobalConfig.IsLogin = true;
            DbMigrator.InitDb(account);

            Assert.True(File.Exists(account + ".db"));
            Assert.NotSame(DbMainContext.DB, DbContext.DB);
            // The voucher saved before sign-in is found here, so the user's file starts from
            // main's contents.
            Assert.Equal(1, vouchers.GetCount(new TaxPaymentVoucherQueryDto { No = mainNo }));
            string userNo = NewNo("1");
            Assert.True(vouchers.Save(TaxPaymentVoucher.ToObj(new JArray(Voucher(userNo, "数据库测试")))));
            Assert.Equal(1, vouchers.GetCount(new TaxPaymentVoucherQueryDto { No = userNo }));

            GlobalConfig.IsLogin = false;
            Assert.Same(DbMainContext.DB, DbContext.DB);
            // The user's voucher is absent from main, so the two files hold separate data.
            Assert.Equal(0, vouchers.GetCount(new TaxPaymentVoucherQueryDto { No = userNo }));
        }
    }
}
