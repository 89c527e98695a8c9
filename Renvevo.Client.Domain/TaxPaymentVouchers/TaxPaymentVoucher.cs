/*
 * Maps tax payment certificates to the table TaxPaymentVoucher and their line items to
 * TaxPaymentVoucherItems, linked one-to-many by VoucherId. Two factories build vouchers: one from
 * a verification reply (TaxProofVerifyOutput) and one from a JSON array, as used by
 * FileRecord.Vouchers. Both strip the currency sign and the upper-case-amount labels, and both
 * give each voucher and item a new Guid. Each item's VoucherId is set to its parent's Id before
 * anything is saved. The voucher category always comes from the number's first character.
 */
using Renvevo.Client.Common.Extensions;

using Newtonsoft.Json.Linq;

using SqlSugar;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Renvevo.Client.Domain.TaxPaymentVouchers
{
    [SugarTable("TaxPaymentVoucher")]
    public class TaxPaymentVoucher
    {
        /// <summary>
        /// Display-only and not stored: shows 原件 when a file checksum is set, and an empty string
        /// otherwise.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string FileView
        {
            get
            {
                return string.IsNullOrEmpty(FileChecksum) ? "" : "原件";
            }
        }
        [SugarColumn(IsPrimaryKey = true, ColumnDataType = "varchar", Length = 36)]
        public Guid Id
        {
            get;
            set;
        }

        [SugarColumn(ColumnDataType = "varchar", Length = 32, IsNullable = true)]
        public string? TraceId
        {
            get;
            set;
        }

        /// <summary>
        /// Same 32-character width as FileRecord.Checksum, the MD5 of a file; FileView depends only
        /// on whether this is empty.
        /// </summary>
        [SugarColumn(IsNullable = true, ColumnDataType = "varchar", Length = 32)]
        public string? FileChecksum
        {
            get;
            set;
        }

        [SugarColumn(ColumnDataType = "varchar", Length = 32, IsNullable = true)]
        public string? VerifyStatus
        {
            get;
            set;
        }

        [SugarColumn(ColumnDataType = "varchar", Length = 256, IsNullable = true)]
        public string? PersonalIncomeCheckFile
        {
            get;
            set;
        }

        /// <summary>
        /// Stored as an int; both factories fill it only through GetVoucherType.
        /// </summary>
        [SugarColumn(ColumnDataType = "int")]
        public EnumVoucherType VoucherType
        {
            get;
            set;
        }

        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 证明编号
        /// </summary>
        [SugarColumn(Length = 32)]
        public string? No
        {
            get;
            set;
        }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 20)]
        public string? TaxNo
        {
            get;
            set;
        }

        /// <summary>
        /// 纳税人名称
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 100)]
        public string? TaxPayer
        {
            get;
            set;
        }

        /// <summary>
        /// 证明开具日期
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime? IssueDate
        {
            get;
            set;
        }

        /// <summary>
        /// 主管税务机关
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 100)]
        public string? TaxOffice
        {
            get;
            set;
        }

        /// <summary>
        /// 合计金额（小写）
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 50)]
        public string? TotalAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 合计金额（大写）
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 30)]
        public string? UTotalAmt
        {
            get;
            set;
        }

        /// <summary>
        /// Not a column; the Navigate attribute lets SqlSugar load the items whose VoucherId equals
        /// this Id. There is no initializer, so it stays null unless a factory or query fills it.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        [Navigate(NavigateType.OneToMany, nameof(TaxPaymentVoucherItem.VoucherId))] //一对多
        public List<TaxPaymentVoucherItem> Items
        {
            get;
            set;
        }

        [SugarColumn(IsNullable = true)]
        public bool? ValidSign
        {
            get;
            set;
        }

        /// <summary>
        /// PageIndex and TotalPage are filled only by the JSON factory; the verification factory
        /// leaves them null.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public int? PageIndex
        {
            get;
            set;
        }

        [SugarColumn(IsNullable = true)]
        public int? TotalPage
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 500)]
        public string? Remark
        {
            get;
            set;
        }

        /// <summary>
        /// 响应税务所
        /// </summary>
        [SugarColumn(IsNullable = true, Length = 100)]
        public string? RespTaxOffice
        {
            get;
            set;
        }

        /// <summary>
        /// 获取完税证明类型
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public static EnumVoucherType GetVoucherType(string no)
        {
            // Only the first character decides, for example "4..." gives SocialInsurance, "6..."
            // gives PersonalIncomeTax, and anything else, including an empty string, gives
            // NormalTax. A null number throws NullReferenceException.
            if (no.StartsWith("4"))
                return EnumVoucherType.SocialInsurance;
            else if (no.StartsWith("6"))
                return EnumVoucherType.PersonalIncomeTax;
            else
                return EnumVoucherType.NormalTax;
        }

        /// <summary>
        /// Builds a voucher from a verification reply. Apart from RespTaxOffice, the later fields
        /// are set to fixed values: ValidSign true, the current time, a new Id.
        /// </summary>
        public static TaxPaymentVoucher ToObj(TaxProofVerifyOutput input)
        {
            TaxPaymentVoucher item = new TaxPaymentVoucher();
            // No is copied untrimmed and possibly null, unlike the JSON path; a null No makes
            // GetVoucherType throw further down.
            item.No = input.No;
            item.IssueDate = (input.IssueDate ?? "").ToDateTime();
            item.TaxOffice = (input.TaxOffice ?? "").Trim();
            item.TaxNo = (input.TaxNo ?? "").Trim();
            item.TaxPayer = input.TaxPayer ?? "";
            // For example "人民币壹佰元整（大写）" becomes "壹佰元整". Only the full-width-bracket label is
            // removed, so a half-width "(大写)" would stay.
            item.UTotalAmt = (input.UTotalAmt ?? "").Replace("（大写）", "").Replace("人民币", "");
            // For example "¥1,234.00" becomes "1,234.00"; only the sign is dropped, so thousands
            // separators remain.
            item.TotalAmt = (input.TotalAmt??"").Replace("¥", "");
            item.Remark = input.Remark ?? "";
            if (!string.IsNullOrEmpty(item.Remark))
            {
                // The lazy match takes the shortest text from 国家税务总局 to the first following 税务所,
                // and only the first match is used. Without a match RespTaxOffice stays null.
                string pattern = "国家税务总局.*?税务所";
                Match match = Regex.Match(item.Remark, pattern);
                if (match.Success)
                {
                    item.RespTaxOffice = match.Value;
                }
            }
            item.ValidSign = true;
            item.CreateTime = DateTime.Now;
            item.VoucherType = TaxPaymentVoucher.GetVoucherType(item.No);
            // Id must be set before the loop, because each item copies it into VoucherId; assigned
            // later, the items would keep Guid.Empty.
            item.Id = Guid.NewGuid();
            item.Items = new List<TaxPaymentVoucherItem>();
            // A null item list yields an empty Items list, never null.
            foreach (var srcItem in input.TaxProofVerifyItems ?? new List<TaxProofVerifyItem>())
            {
                TaxPaymentVoucherItem subItem = new TaxPaymentVoucherItem();
                subItem.VoucherId = item.Id;
                subItem.Id = Guid.NewGuid();
                subItem.SrcVoucherNo = srcItem.SrcVoucherNo ?? "";
                subItem.TaxType = srcItem.TaxType ?? "";
                subItem.ItemName = srcItem.ItemName ?? "";
                subItem.Period = srcItem.Period ?? "";
                // Unlike the JSON path, InOutDate goes to ToDateTime with no empty-string
                // fallback.
                subItem.InOutDate = srcItem.InOutDate.ToDateTime();
                // Amount is copied raw, with no currency-sign stripping as TotalAmt gets.
                subItem.Amount = srcItem.Amount;
                item.Items.Add(subItem);
            }
            return item;
        }

        /// <summary>
        /// Each array element is cast to JObject, so a non-object element throws
        /// InvalidCastException; an empty array gives an empty list.
        /// </summary>
        public static List<TaxPaymentVoucher> ToObj(JArray ja)
        {
            List<TaxPaymentVoucher> result = new List<TaxPaymentVoucher>();
            foreach (var item in ja)
            {
                var jo = (JObject)item;
                TaxPaymentVoucher obj = new TaxPaymentVoucher();
                // Trimming matters for the category: " 4001" becomes "4001", which gives
                // SocialInsurance.
                obj.No = (jo.TryToGetString("No") ?? "").Trim();
                obj.IssueDate = (jo.TryToGetString("IssueDate") ?? "").ToDateTime();
                obj.TaxOffice = (jo.TryToGetString("TaxOffice") ?? "").Trim();
                obj.TaxNo = (jo.TryToGetString("TaxNo") ?? "").Trim();
                obj.TaxPayer = jo.TryToGetString("TaxPayer") ?? "";
                obj.UTotalAmt = (jo.TryToGetString("UTotalAmt") ?? "").Replace("（大写）", "").Replace("人民币", "");
                obj.TotalAmt = (jo.TryToGetString("TotalAmt") ?? "").Replace("¥", "");
                obj.Remark = jo.TryToGetString("Remark") ?? "";
                // Read as stored, not derived from Remark as the other factory does.
                obj.RespTaxOffice = jo.TryToGetString("RespTaxOffice") ?? "";
                // No empty-string fallback here: a missing key passes null straight to ToInt and
                // ToBoolean.
                obj.PageIndex = (jo.TryToGetString("PageIndex")).ToInt();
                obj.TotalPage = (jo.TryToGetString("TotalPage")).ToInt();
                obj.ValidSign = (jo.TryToGetString("ValidSign")).ToBoolean();
                // CreateTime and Id are reset on every parse, so two reads of FileRecord.Vouchers
                // give different Ids for the same content.
                obj.CreateTime = DateTime.Now;
                obj.VoucherType = TaxPaymentVoucher.GetVoucherType(obj.No);
                obj.Id = Guid.NewGuid();
                obj.Items = new List<TaxPaymentVoucherItem>();

                // The key match ignores case, so "items" also matches. A value that is not an
                // array becomes null after the as-cast and adds no items.
                if (jo.TryGetValue("Items", StringComparison.OrdinalIgnoreCase, out JToken? token))
                {
                    JArray? jArray = token as JArray;
                    foreach (var jToken in jArray ?? new JArray())
                    {
                        var jitem = (JObject)jToken;
                        TaxPaymentVoucherItem subItem = new TaxPaymentVoucherItem();
                        subItem.VoucherId = obj.Id;
                        subItem.Id = Guid.NewGuid();
                        subItem.SrcVoucherNo = jitem.TryToGetString("SrcVoucherNo") ?? "";
                        subItem.TaxType = jitem.TryToGetString("TaxType") ?? "";
                        subItem.ItemName = jitem.TryToGetString("ItemName") ?? "";
                        subItem.Period = jitem.TryToGetString("Period") ?? "";
                        subItem.InOutDate = (jitem.TryToGetString("InOutDate") ?? "").ToDateTime();
                        // Amount may stay null here, unlike the other item fields, which fall back
                        // to an empty string.
                        subItem.Amount = jitem.TryToGetString("Amount");
                        obj.Items.Add(subItem);
                    }
                }
                result.Add(obj);
            }
            return result;
        }
    }


    [SugarTable("TaxPaymentVoucherItems")]
    public class TaxPaymentVoucherItem
    {
        [SugarColumn(IsPrimaryKey = true, ColumnDataType = "varchar", Length = 36, IsNullable = true)]
        public Guid Id
        {
            get;
            set;
        }

        /// <summary>
        /// 证明编号
        /// </summary>
        [SugarColumn(ColumnDataType = "varchar", Length = 36, IsNullable = true)]
        public Guid VoucherId
        {
            get;
            set;
        }

        /// <summary>
        /// 原凭证编号/免抵退证明编号
        /// </summary>
        [SugarColumn(Length = 20, IsNullable = true)]
        public string? SrcVoucherNo
        {
            get;
            set;
        }

        /// <summary>
        /// 税种
        /// </summary>
        [SugarColumn(Length = 40, IsNullable = true)]
        public string? TaxType
        {
            get;
            set;
        }

        /// <summary>
        /// 品目名称
        /// </summary>
        [SugarColumn(Length = 40, IsNullable = true)]
        public string? ItemName
        {
            get;
            set;
        }

        /// <summary>
        /// 税款所属时期
        /// </summary>
        [SugarColumn(Length = 30, IsNullable = true)]
        public string? Period
        {
            get;
            set;
        }

        /// <summary>
        /// 入/退（减）库日期
        /// </summary>
        [SugarColumn(Length = 16, IsNullable = true)]
        public DateTime? InOutDate
        {
            get;
            set;
        }

        /// <summary>
        /// 入/退（减）库金额
        /// </summary>
        [SugarColumn(Length = 16, IsNullable = true)]
        public string? Amount
        {
            get;
            set;
        }
    }
}
