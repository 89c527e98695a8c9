/*
 * Envelope for server answers; lowercase member names match the JSON keys, and IsFail builds a
 * local 500 answer with no result.
 */
namespace Renvevo.Client.Common
{
    /// <summary>
    /// 服务器返回结果：{"code":200,"message":"…","result":…}
    /// </summary>
    public class ResponseResult<T>
    {
        public int code { get; set; }

        public string? message { get; set; }

        public T? result { get; set; }

        public static ResponseResult<T> IsFail(string message)
        {
            return new ResponseResult<T> { code = 500, message = message };
        }
    }
}
