/*
 * Persists one imported file per row in the SqlSugar table FileRecords, keyed by a Guid and
 * carrying the file's MD5 checksum. Parsed vouchers get no columns of their own. The Vouchers
 * property serialises them to JSON in the text column Content and rebuilds them through
 * TaxPaymentVoucher.ToObj. ResultCode keeps the OCR call's code, and IsSuccess turns it into a
 * flag.
 */
using Renvevo.Client.Common.Extensions;
using Renvevo.Client.Domain.TaxPaymentVouchers;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SqlSugar;

using System;
using System.Collections.Generic;

namespace Renvevo.Client.Domain.FileRecords
{
    [SugarTable("FileRecords")]
    public class FileRecord
    {
        /// <summary>
        /// The Guid is stored as varchar(36), the length of its hyphenated text form.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnDataType = "varchar", Length = 36)]
        public Guid Id
        {
            get;
            set;
        }

        /// <summary>
        /// 文件MD5
        /// </summary>
        [SugarColumn(Length = 32)]
        public string? Checksum
        {
            get;
            set;
        }

        /// <summary>
        /// 文件名
        /// </summary>
        [SugarColumn(Length = 500)]
        public string? FileFullName
        {
            get;
            set;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 使用次数
        /// </summary>
        public int UseCount
        {
            get;
            set;
        }

        /// <summary>
        /// 文件类型
        /// </summary>
        public EnumFileType FileType
        {
            get;
            set;
        }

        /// <summary>
        /// 调用ocr接口的返回code
        /// </summary>
        [SugarColumn(Length = 32)]
        public string? ResultCode
        {
            get;
            set;
        }

        /// <summary>
        /// 调用ocr接口的返回信息
        /// </summary>
        [SugarColumn(Length = 100, IsNullable = true)]
        public string? ResultMsg
        {
            get;
            set;
        } = "";

        /// <summary>
        /// 默认为空
        /// </summary>
        [SugarColumn(ColumnDataType = "text", IsNullable = true)]
        public string? Content
        {
            get;
            set;
        }

        /// <summary>
        /// Each read re-parses Content and builds new objects, with new Ids and CreateTime taken
        /// from ToObj. Editing the returned list leaves Content unchanged until the list is
        /// assigned back. Null or empty Content reads as null, and text that is not a JSON array
        /// makes JArray.Parse throw.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<TaxPaymentVoucher>? Vouchers
        {
            get
            {
                if (string.IsNullOrEmpty(Content))
                    return null;
                JArray ja = JArray.Parse(Content);
                return TaxPaymentVoucher.ToObj(ja);
            }
            set
            {
                // Only the fields that ToObj reads survive a set followed by a get; Id and
                // CreateTime are regenerated.
                Content = value == null ? null : JsonConvert.SerializeObject(value);
            }
        }
        [SugarColumn(Length = 32)]
        public string TraceId { get; set; } = "";
        /// <summary>
        /// Not mapped to a column; true only for the exact string "200", so a null ResultCode gives
        /// false.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool IsSuccess => this.ResultCode == "200";
    }
}

namespace Renvevo.Client.Domain
{
    public enum EnumFileType : int
    {
        TaxPaymentVoucher = 1,
        FinanceReport = 2,
    }
}
