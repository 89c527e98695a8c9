/*
 * Wraps the RestSharp calls that the service classes deriving from this one share. DownloadImage
 * fetches a URL with GET and writes the raw bytes to disk, returning false and printing to the
 * console when anything fails. DoRequest posts a JSON body to UrlConst.GetBaseUrl() plus a path,
 * adds the UUID header and optionally the stored user token, and deserializes the reply into
 * ResponseResult<T>. DoFileRequest sends a multipart file upload instead, taking its content type
 * from GetContentType. In DoFileRequest only the deserialization step sits inside a try block.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Helper;

namespace Renvevo.Client.Application
{
    public class BaseService
    {

        /// <summary>
        /// 下载图片到本地磁盘
        /// </summary>
        /// <param name="imageUrl">图片地址（如"https://example.com/img/test.jpg"）</param>
        /// <param name="savePath">本地保存路径（如"D:\Downloads\test.jpg"）</param>
        /// <returns>下载成功返回true，失败返回false</returns>
        public bool DownloadImage(string imageUrl, string savePath)
        {
            try
            {
                // The full image URL is the client's base address, so the request itself carries
                // no resource path.
                var restClient = new RestClient(imageUrl);
                var request = new RestRequest();
                request.Method = Method.Get;

                // 执行请求并获取响应
                RestResponse response = restClient.Execute(request);

                // 校验响应是否成功且包含数据
                if (!response.IsSuccessful || response.RawBytes == null)
                {
                    Console.WriteLine($"下载失败：{response.StatusDescription}（状态码：{response.StatusCode}）");
                    return false;
                }

                // 自动创建保存目录（如"D:\Downloads"）
                string directoryPath = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // 将图片字节数组写入本地文件
                File.WriteAllBytes(savePath, response.RawBytes);
                Console.WriteLine("图片已成功保存到：" + savePath);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("下载过程中发生错误：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Posts body as JSON and parses the reply into ResponseResult&lt;T&gt;. For example,
        /// withToken true plus a stored token sends the Content-Type, ApiToken and UUID headers,
        /// while withToken false sends only Content-Type and UUID.
        /// </summary>
        public ResponseResult<T> DoRequest<T>(string uri, string body, Dictionary<string, string> heads = null, bool withToken = false)
        {
            try
            {
                string url = UrlConst.GetBaseUrl() + uri;
                RestClient restClient = new RestClient();
                var request = new RestRequest(url, Method.Post);
                request.AddHeader("Content-Type", "application/json");

                // Caller headers go in through AddOrUpdateHeaders after Content-Type, so a caller
                // entry with the same name replaces it.
                if (heads != null && heads.Count > 0)
                    request.AddOrUpdateHeaders(heads);

                // The token is read through null-conditional steps, so a missing setting or user
                // yields null and the header is skipped even when withToken is true.
                var token = GlobalConfig.Setting?.CurrentUser?.Token;
                if (withToken && !string.IsNullOrEmpty(token))
                {
                    request.AddHeader("ApiToken", token);
                }
                // The UUID header is sent on every request, with or without a token.
                request.AddHeader("UUID", ComputerHelper.GetComputerUUID());
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                RestResponse response = restClient.Execute(request);

                string result = response.Content;
                // A null or empty body, for example from a failed connection, becomes a failure
                // result instead of reaching the deserializer.
                if (string.IsNullOrEmpty(result)) return ResponseResult<T>.IsFail("请求结果为空");

                // Invalid JSON throws and is caught below, while valid JSON of another shape still
                // produces an object with default fields.
                return JsonConvert.DeserializeObject<ResponseResult<T>>(result);
            }
            catch (Exception ex)
            {
                // Exceptions from setup, sending or parsing reach the caller only as the message
                // of a failure result.
                return ResponseResult<T>.IsFail(ex.Message);

            }
        }

        /// <summary>
        /// Uploads the file as the multipart field "file". Unlike DoRequest it adds no UUID or
        /// token header, so callers must pass any authorization in heads.
        /// </summary>
        public ResponseResult<T> DoFileRequest<T>(string uri, string file, Dictionary<string, string> heads = null)
        {
            string url = UrlConst.GetBaseUrl() + uri;
            RestClient restClient = new RestClient();
            var request = new RestRequest(url, Method.Post);

            if (heads != null && heads.Count > 0)
                request.AddOrUpdateHeaders(heads);

            var fileInfo = new FileInfo(file);
            // FileInfo.Extension includes the leading dot, which matches the keys in
            // GetContentType.
            var contentType = GetContentType(fileInfo.Extension);

            request.AddFile("file", file, contentType);

            RestResponse response = restClient.Execute(request);

            string result = response.Content;
            if (string.IsNullOrEmpty(result)) return ResponseResult<T>.IsFail("请求结果为空");
            else
            {
                try
                {
                    return JsonConvert.DeserializeObject<ResponseResult<T>>(result);
                }
                catch (Exception ex)
                {
                    return ResponseResult<T>.IsFail(ex.Message);
                }
            }
        }

        /// <summary>
        /// Maps an extension, with its dot and ignoring case, to a MIME type. For example, ".PDF"
        /// gives "application/pdf" and ".gif" gives an empty string. The map is rebuilt on every
        /// call.
        /// </summary>
        private string GetContentType(string fileType)
        {
            var contentMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                 [".ofd"] = "application/ofd",          // 部分传 application/ofd（无标准，视后端而定）
                [".pdf"] = "application/pdf",
                 [".jpg"] = "image/jpeg",
                  [".png"] = "image/png",

            };


            if (contentMap.ContainsKey(fileType))
            {
                return contentMap[fileType];
            }
            else
            {
                return "";
            }
        }
    }
}
