/*
 * A user's account, real name and company name, as server answers carry them.
 */
namespace Renvevo.Client.Common.Dtos
{
    /// <summary>
    /// 服务器返回的用户信息
    /// </summary>
    public class VipUserInfo
    {
        public string? Account { get; set; }

        public string? RealName { get; set; }

        public string? CompanyName { get; set; }
    }
}
