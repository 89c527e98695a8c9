using Renvevo.Client.Common;

using System.Collections.Generic;

namespace Renvevo.Client.Domain.FileRecords
{
    /// <summary>
    /// The bool and FileRecord results carry no error detail, while ExtractTaxPaymentData and
    /// GetAllRecords return a WrapResult.
    /// </summary>
    public interface IFileRecordService
    {
        /// <summary>
        /// 下载图片并保存到本地
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        bool DownloadImage(string imageUrl, string savePath);

        /// <summary>
        /// 生成一个用户文件保存路径
        /// </summary>
        /// <returns></returns>
        string GetUserFileSavePath(string fileName);
        /// <summary>
        /// A false return gives the caller no reason for the failed save.
        /// </summary>
        bool SaveTaxPaymentFileData(ImportTaxPaymentVoucher importTaxPaymentVoucher);
        WrapResult<FileRecord> ExtractTaxPaymentData(string file);

        /// <summary>
        /// 根据文件的校验码获取记录
        /// </summary>
        /// <param name="checksum"></param>
        /// <returns></returns>
        FileRecord GetFileByChecksum(string checksum);
        WrapResult<List<FileRecord>> GetAllRecords();
    }
}
