/*
 * Registration form passed to IUserService.Register: account, password, real name, company name
 * and verification code. Every field is a nullable string.
 */
namespace Renvevo.Client.Domain
{
    public class VipUserInput
    {
        public string? Account
        {
            get;
            set;
        }

        public string? Password
        {
            get;
            set;
        }

        public string? RealName
        {
            get;
            set;
        }

        public string? CompanyName
        {
            get;
            set;
        }

        public string? VerifyCode
        {
            get;
            set;
        }
    }

}
