/*
 * Reports an operation event to the server without blocking the caller. Operate builds a JSON body
 * from the local version, the account and the numeric log type, posts it through DoRequest on a
 * new thread, and writes either the outcome or the error to the local log.
 */
using Renvevo.Client.Common;
using Renvevo.Client.Common.Helper;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.Logs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;

namespace Renvevo.Client.Application.Logs
{
    public class JyLogService : BaseService, IJyLogService
    {
        public void Operate(string userName, EnumLogType logType)
        {
            // A new thread is started for every call, so Operate returns at once and the caller
            // never gets the server result.
            Thread thread = new Thread(new ThreadStart(delegate
            {
                try
                {
                    string uri = "/api/log/operate";
                    JObject data = new JObject();
                    data["Version"] = LocalHelper.GetLocalVersion();
                    data["Account"] = userName;
                    data["LogType"] = (int)logType;
                    string body = JsonConvert.SerializeObject(data);

                    // No token is sent, so a report can go out before anyone has logged in.
                    var result = DoRequest<string>(uri, body, null, false);
                    LogHelper.WriteLogAsync("Operate Result: " + JsonConvert.SerializeObject(result), LogType.交易日志);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLogAsync("Operate Error: " + ex.Message, LogType.交易日志);
                }
            }));
            // The thread is a foreground thread by default, so a pending report keeps the process
            // alive until its request finishes.
            thread.Start();
        }
    }
}
