namespace Renvevo.Client.Domain
{
    /// <summary>
    /// Base64 makes the payload about a third larger: a 3 MB file becomes a 4 MB FileBase64 string.
    /// </summary>
    public class JrOcrUploadInput
    {
        /// <summary>
        /// 文件base64
        /// </summary>
        public string? FileBase64
        {
            get;
            set;
        }

        /// <summary>
        /// 文件类型 jpeg: 'image/jpeg', pdf: 'application/pdf', 'ofd': 'application/ofd', 'tif': 'image/tiff'  
        /// </summary>
        public string? FileType
        {
            get;
            set;
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string? FileName
        {
            get;
            set;
        }
    }

}
