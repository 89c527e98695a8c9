// Stand-in for the Renvevo server, which can't be had here: the answers that the client's services read, kept in memory.
// It sends no SMS (verification codes are printed on the console), sells nothing (no user is a VIP) and rebuilds no OCR:
// a file whose content is a JSON array of vouchers counts as recognized, any other file is not.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Dtos;
using Renvevo.Client.Domain;

RenvevoStandIn.Build(UrlConst.GetBaseUrl()).Run();

public static class RenvevoStandIn
{
    public static WebApplication Build(string url)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        WebApplication app = builder.Build();
        app.Urls.Add(url);

        var codes = new ConcurrentDictionary<string, string>();
        var users = new ConcurrentDictionary<string, VipUserInput>();
        var tokens = new ConcurrentDictionary<string, string>();
        var traces = new ConcurrentDictionary<string, TraceWrapResult<JArray>>();
        var logs = new ConcurrentQueue<LogEntry>();

        TraceWrapResult<JArray> Recognize(byte[] content)
        {
            string traceId = Guid.NewGuid().ToString("N");
            JArray? vouchers = null;
            try
            {
                vouchers = JToken.Parse(Encoding.UTF8.GetString(content)) as JArray;
            }
            catch (JsonReaderException)
            {
            }
            if (vouchers == null || !vouchers.All(o => o is JObject))
                return new TraceWrapResult<JArray> { TraceId = traceId, Code = "400", Message = "无法识别的文件", Success = false };
            var trace = new TraceWrapResult<JArray> { TraceId = traceId, Code = "200", Message = "识别成功", Success = true, Data = vouchers };
            traces[traceId] = trace;
            return trace;
        }

        VipUserInput? UserOf(HttpRequest request)
        {
            return tokens.TryGetValue(request.Headers["ApiToken"].ToString(), out string? account) ? users[account] : null;
        }

        app.MapPost("/api/sysSms/sendSms/{phone}", (string phone) =>
        {
            string code = Random.Shared.Next(100000, 1000000).ToString();
            codes[phone] = code;
            Console.WriteLine($"验证码 {phone}: {code}");
            return Answer(200, "验证码已发送", null);
        });
        app.MapPost("/api/vipuser/register", (VipUserInput input) =>
        {
            if (string.IsNullOrEmpty(input.Account) || string.IsNullOrEmpty(input.Password))
                return Answer(400, "账号和密码不能为空", null);
            if (!codes.TryGetValue(input.Account, out string? code) || code != input.VerifyCode)
                return Answer(400, "验证码错误", null);
            if (!users.TryAdd(input.Account, input))
                return Answer(400, "账号已存在", null);
            return Answer(200, "注册成功", null);
        });
        app.MapPost("/api/vipuser/login", (VipUserInput input) =>
        {
            if (input.Account == null || !users.TryGetValue(input.Account, out VipUserInput? user) || user.Password != input.Password)
                return Answer(401, "账号或密码错误", null);
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user.Account!;
            return Answer(200, "登录成功", token);
        });
        app.MapPost("/api/vipuser/info", (HttpRequest request) =>
        {
            VipUserInput? user = UserOf(request);
            return user == null ? Answer(401, "请先登录", null)
                : Answer(200, "成功", new VipUserInfo { Account = user.Account, RealName = user.RealName, CompanyName = user.CompanyName });
        });
        app.MapPost("/api/vipuser/vipExpiredDate", (HttpRequest request) =>
        {
            return UserOf(request) == null ? Answer(401, "请先登录", null) : Answer(200, "成功", "");
        });
        app.MapPost("/api/vipuser/tempInfo", (VipUserInput input) =>
        {
            return Answer(200, "成功", new VipUserInfo { Account = input.Account, RealName = "临时用户" });
        });
        app.MapPost("/api/log/operate", (LogEntry entry) =>
        {
            logs.Enqueue(entry);
            Console.WriteLine($"日志: {entry.Account} {entry.LogType} {entry.Version}");
            return Answer(200, "成功", null);
        });
        app.MapPost("/api/app/TaxPayment/decode", async (HttpRequest request) =>
        {
            IFormFile? file = (await request.ReadFormAsync()).Files["file"];
            if (file == null)
                return Answer(400, "没有文件", null);
            using var content = new MemoryStream();
            await file.CopyToAsync(content);
            return Answer(200, "成功", Recognize(content.ToArray()));
        });
        app.MapPost("/api/taxProof/send", (JrOcrUploadInput input) =>
        {
            TraceWrapResult<JArray> trace = Recognize(Convert.FromBase64String(input.FileBase64 ?? ""));
            return trace.Success ? Answer(200, trace.Message, trace.TraceId) : Answer(400, trace.Message, null);
        });
        app.MapPost("/api/taxProof/result", (string traceId) =>
        {
            return traces.TryGetValue(traceId, out TraceWrapResult<JArray>? trace)
                ? Answer(200, "成功", JsonConvert.SerializeObject(WrapResult<TraceWrapResult<JArray>>.IsSuccess(trace, "成功")))
                : Answer(404, "识别结果不存在", null);
        });
        app.MapPost("/api/taxProof/verify", (JrVerifyInput input) =>
        {
            JObject? voucher = traces.Values.SelectMany(o => o.Data!).Cast<JObject>()
                .FirstOrDefault(o => o.Value<string>("No") == input.No && o.Value<string>("TaxNo") == input.TaxNo);
            if (voucher == null)
                return Answer(404, "查无此完税证明", null);
            var output = voucher.ToObject<TaxProofVerifyOutput>()!;
            output.TaxProofVerifyItems = voucher["Items"]?.ToObject<List<TaxProofVerifyItem>>();
            return Answer(200, "查验成功", output);
        });

        string files = Path.Combine(app.Environment.ContentRootPath, "files");
        Directory.CreateDirectory(files);
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(files), ServeUnknownFileTypes = true });
        return app;
    }

    private static IResult Answer(int code, string? message, object? result)
    {
        return Results.Content(JsonConvert.SerializeObject(new ResponseResult<object> { code = code, message = message, result = result }), "application/json");
    }

    public record LogEntry(string? Version, string? Account, int LogType);
}
