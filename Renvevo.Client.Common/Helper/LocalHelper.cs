/*
 * Gives the entry assembly's version, falling back to this library's assembly, or empty text when
 * no version is set.
 */
using System.Reflection;

namespace Renvevo.Client.Common.Helper
{
    public static class LocalHelper
    {
        /// <summary>
        /// 本地客户端版本号
        /// </summary>
        public static string GetLocalVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(LocalHelper).Assembly).GetName().Version?.ToString() ?? "";
        }
    }
}
