/*
 * Result wrappers: WrapResult holds a success flag, message and data, and TraceWrapResult a
 * recognition answer identified by its trace id.
 */
namespace Renvevo.Client.Common
{
    public class WrapResult<T>
    {
        public bool Success { get; set; }

        public string? Message { get; set; }

        public T? Data { get; set; }

        public static WrapResult<T> IsSuccess(T data, string message)
        {
            return new WrapResult<T> { Success = true, Message = message, Data = data };
        }

        /// <summary>
        /// Takes the message first, the reverse of IsSuccess; with T as string, swapped arguments
        /// still compile.
        /// </summary>
        public static WrapResult<T> IsFail(string message, T data)
        {
            return new WrapResult<T> { Success = false, Message = message, Data = data };
        }
    }

    /// <summary>
    /// 识别结果，Code 为 "200" 时识别成功
    /// </summary>
    public class TraceWrapResult<T>
    {
        public string? TraceId { get; set; }

        public string? Code { get; set; }

        public string? Message { get; set; }

        public T? Data { get; set; }

        public bool Success { get; set; }
    }
}
