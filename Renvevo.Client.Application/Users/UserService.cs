/*
 * Wraps the account endpoints. Login, registration, SMS code, VIP expiry and user info each post a
 * small JSON body through DoRequest, and most of them log the result. Of these, only
 * VipExpiredDate and VipUserInfo send the stored token. TempUserInfo identifies the machine by its
 * UUID value, keeps that value in client.txt, and requests user info with it as the account.
 */
using Renvevo.Client.Common;
using Renvevo.Client.Common.Dtos;
using Renvevo.Client.Common.Helper;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Renvevo.Client.Application.Users
{
    public class UserService : BaseService, IUserService
    {
        public ResponseResult<string> Login(string userName, string pwd)
        {
            string uri = "/api/vipuser/login";

            JObject data = new JObject();
            data["Account"] = userName;
            data["Password"] = pwd;

            string body = JsonConvert.SerializeObject(data);
            var result =  DoRequest<string>(uri, body, null, false);
            // Only code and message are logged, so the returned payload stays out of the log, and
            // the null-conditional access keeps logging from throwing on a null result.
            LogHelper.WriteLogAsync("Login Result: " + JsonConvert.SerializeObject(new { result?.code, result?.message }), LogType.交易日志);
            return result;
        }

        public ResponseResult<string> Register(VipUserInput vipUserInput)
        {
            string uri = "/api/vipuser/register";

            string body = JsonConvert.SerializeObject(vipUserInput);
            var result = DoRequest<string>(uri, body, null, false);
            LogHelper.WriteLogAsync("Register Result: " + JsonConvert.SerializeObject(result), LogType.交易日志);
            return result;
        }

        public ResponseResult<object> SendVerificationCode(string phoneNumber)
        {
            // The phone number becomes part of the path, and the body is an empty JSON object.
            string uri = $"/api/sysSms/sendSms/{phoneNumber}";
            string body = "{}";
            var result = DoRequest<object>(uri, body, null, false);
            LogHelper.WriteLogAsync("Send Verify Code: " + JsonConvert.SerializeObject(result), LogType.交易日志);
            return result;
        }

        public ResponseResult<string> VipExpiredDate()
        {
            string uri = $"/api/vipuser/vipExpiredDate";
            string body = "{}";
            var result = DoRequest<string>(uri, body, null, true);
            LogHelper.WriteLogAsync("Expired Date: " + JsonConvert.SerializeObject(result), LogType.交易日志);
            return result;
        }

        public ResponseResult<VipUserInfo> VipUserInfo()
        {
            string uri = $"/api/vipuser/info";
            string body = "{}";
            var result = DoRequest<VipUserInfo>(uri, body, null, true);
            return result;
        }

        /// <summary>
        /// Fetches user info for an account named by the machine's UUID value and needs no login or
        /// token.
        /// </summary>
        public ResponseResult<VipUserInfo> TempUserInfo()
        {
            string macAddress = ComputerHelper.GetComputerUUID();

            try
            {
                // The path is relative, so client.txt is resolved against the process's current
                // directory.
                string path = "client.txt";

                if (File.Exists(path))
                {
                    string text = File.ReadAllText(path);

                    // The file is rewritten only when its text differs, so unless writing fails it
                    // holds the current UUID after this block.
                    if (macAddress != text)
                    {
                        File.WriteAllText(path, macAddress);
                    }
                }                
                else
                {
                    File.WriteAllText(path, macAddress);
                }
            }
            catch (Exception)
            {

            }

            string uri = $"/api/vipuser/tempInfo";

            JObject data = new JObject();
            // The UUID value serves as the account name.
            data["Account"] = macAddress;
            string body = JsonConvert.SerializeObject(data);

            var result =  DoRequest<VipUserInfo>(uri, body, null, false);
            return result;

        }
    }
}
