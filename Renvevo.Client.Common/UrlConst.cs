/*
 * Reads the server address on each call, so a later change applies; trailing slashes are removed
 * so paths can be appended.
 */
using System;

namespace Renvevo.Client.Common
{
    public static class UrlConst
    {
        /// <summary>
        /// 服务器地址，由环境变量 RENVEVO_BASE_URL 指定，默认为本机
        /// </summary>
        public static string GetBaseUrl()
        {
            string? url = Environment.GetEnvironmentVariable("RENVEVO_BASE_URL");
            return string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080" : url.TrimEnd('/');
        }
    }
}
