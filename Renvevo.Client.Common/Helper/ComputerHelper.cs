/*
 * Derives a machine identifier from the computer name.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Renvevo.Client.Common.Helper
{
    public static class ComputerHelper
    {
        /// <summary>
        /// 本机的固定标识（由计算机名得出的 UUID）
        /// </summary>
        public static string GetComputerUUID()
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
            // MD5 gives the 16 bytes a Guid needs; the same name gives the same identifier.
            return new Guid(hash).ToString().ToUpperInvariant();
        }
    }
}
