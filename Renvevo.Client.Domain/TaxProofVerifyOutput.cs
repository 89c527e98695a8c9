using System.Collections.Generic;

namespace Renvevo.Client.Domain
{
    /// <summary>
    /// Every field, amounts and dates included, is kept as a string, so values such as TotalAmt
    /// must be parsed before any arithmetic. TaxProofVerifyItems is nullable, so an output with no
    /// detail rows may hold null rather than an empty list.
    /// </summary>
    public class TaxProofVerifyOutput
    {
        /// <summary>
        /// 证明编号
        /// </summary>
        public string? No
        {
            get;
            set;
        }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string? TaxNo
        {
            get;
            set;
        }

        /// <summary>
        /// 纳税人名称
        /// </summary>
        public string? TaxPayer
        {
            get;
            set;
        }

        /// <summary>
        /// 证明开具日期
        /// </summary>
        public string? IssueDate
        {
            get;
            set;
        }

        /// <summary>
        /// 主管税务机关
        /// </summary>
        public string? TaxOffice
        {
            get;
            set;
        }

        /// <summary>
        /// 合计金额（小写）
        /// </summary>
        public string? TotalAmt
        {
            // TotalAmt and UTotalAmt are the same total in two written forms, and nothing here
            // enforces that they agree.
            get;
            set;
        }

        /// <summary>
        /// 合计金额（大写）
        /// </summary>
        public string? UTotalAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string? Remark
        {
            get;
            set;
        }

        /// <summary>
        /// 完税信息
        /// </summary>
        public List<TaxProofVerifyItem>? TaxProofVerifyItems
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One detail row of a proof. Amount and InOutDate are strings, so summing items to compare
    /// against TotalAmt needs parsing first.
    /// </summary>
    public class TaxProofVerifyItem
    {
        /// <summary>
        /// 原凭证编号/免抵退证明编号
        /// </summary>
        public string? SrcVoucherNo
        {
            get;
            set;
        }

        /// <summary>
        /// 税种
        /// </summary>
        public string? TaxType
        {
            get;
            set;
        }

        /// <summary>
        /// 品目名称
        /// </summary>
        public string? ItemName
        {
            get;
            set;
        }

        /// <summary>
        /// 税款所属时期
        /// </summary>
        public string? Period
        {
            get;
            set;
        }

        /// <summary>
        /// 入/退（减）库日期
        /// </summary>
        public string? InOutDate
        {
            get;
            set;
        }

        /// <summary>
        /// 入/退（减）库金额
        /// </summary>
        public string? Amount
        {
            get;
            set;
        }
    }
}
