/*
 * Static, process-wide login state: a signed-in flag and the current user's account and token,
 * which callers set and clear themselves.
 */
namespace Renvevo.Client.Common
{
    /// <summary>
    /// 客户端全局状态，登录后由调用方填写
    /// </summary>
    public static class GlobalConfig
    {
        public static bool IsLogin { get; set; }

        public static ClientSetting Setting { get; set; } = new ClientSetting();
    }

    public class ClientSetting
    {
        public CurrentUser? CurrentUser { get; set; }
    }

    public class CurrentUser
    {
        public string? Account { get; set; }

        public string? Token { get; set; }
    }
}
