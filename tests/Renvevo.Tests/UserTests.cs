/*
 * Tests the user service and the usage log end to end. The Register helper gets a verification
 * code by reading it back from captured console output, then registers the account. The sign-in
 * test logs in and puts the returned token into the global setting, which later info calls depend
 * on.
 */
using System.IO;
using System.Text.RegularExpressions;
using Renvevo.Client.Application.Logs;
using Renvevo.Client.Application.Users;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Helper;
using Renvevo.Client.Domain;
using Xunit;

namespace Renvevo.Tests
{
    public class UserTests : ClientTest
    {
        private readonly UserService _users = new UserService();

        private string Register(string password)
        {
            // The account is "138" followed by the part of NewNo("0") from index 9 on, so each
            // call should give a new account.
            string phone = "138" + NewNo("0").Substring(9);
            string console = ConsoleOf(() => Assert.Equal(200, _users.SendVerificationCode(phone).code), phone + ": ");
            // Takes the digits printed after "phone: "; if nothing matches, the code is an empty
            // string.
            string code = Regex.Match(console, phone + @": (\d+)").Groups[1].Value;

            // Appending a digit makes the code wrong, so this registration must fail before the
            // correct one succeeds.
            Assert.NotEqual(200, _users.Register(new VipUserInput { Account = phone, Password = password, VerifyCode = code + "0" }).code);
            Assert.Equal(200, _users.Register(new VipUserInput { Account = phone, Password = password, RealName = "张三", CompanyName = "测试公司", VerifyCode = code }).code);
            return phone;
        }

        [Fact]
        public void SignUpNeedsTheCodeSent()
        {
            string phone = Register("secret");

            // Registering the same account again without a code must be rejected.
            Assert.NotEqual(200, _users.Register(new VipUserInput { Account = phone, Password = "other" }).code);
        }

        [Fact]
        public void SignInGivesTokenForAccountInfo()
        {
            string phone = Register("secret");
            Assert.NotEqual(200, _users.Login(phone, "wrong").code);
            var login = _users.Login(phone, "secret");
            Assert.Equal(200, login.code);
            // Before CurrentUser is set, both account calls must fail, which shows they depend on
            // the token.
            Assert.NotEqual(200, _users.VipUserInfo().code);
            Assert.NotEqual(200, _users.VipExpiredDate().code);

            // This writes to shared global state that stays set after this test.
            GlobalConfig.Setting.CurrentUser = new CurrentUser { Account = phone, Token = login.result };
            var info = _users.VipUserInfo();
            Assert.Equal(phone, info.result!.Account);
            Assert.Equal("测试公司", info.result.CompanyName);
            var expired = _users.VipExpiredDate();
            Assert.Equal(200, expired.code);
            // A newly registered account has an empty expiry string.
            Assert.Equal("", expired.result);
        }

        [Fact]
        public void TempUserIsThisMachine()
        {
            // The file is deleted first, so the check below only passes if TempUserInfo writes it
            // again.
            File.Delete("client.txt");

            var info = _users.TempUserInfo();

            Assert.Equal(ComputerHelper.GetComputerUUID(), File.ReadAllText("client.txt"));
            Assert.Equal(ComputerHelper.GetComputerUUID(), info.result!.Account);
        }

        [Fact]
        public void UsageLogReachesTheServer()
        {
            string account = "log" + NewNo("0");

            string console = ConsoleOf(() => new JyLogService().Operate(account, EnumLogType.ClickImport), account);

            // The captured output must contain the account followed by 5.
            Assert.Contains($"日志: {account} 5", console);
        }
    }
}
