/*
 * Stores tax payment vouchers with their items and answers filtered queries over them: a page of
 * vouchers, the summed total amount, and the count. The three query methods repeat the same
 * WhereIF chain, so a filter changed in one must be changed in all for page, total and count to
 * describe the same set. All calls go through DbContext.DB, so they hit whichever database
 * GlobalConfig.IsLogin selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvevo.Client.Common;
using Renvevo.Client.Common.Extensions;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.Client.SysOper;
using Renvevo.Client.SysOper.Repositories;

namespace Renvevo.SysOper.Repositories
{
    public class TaxPaymentVoucherRepository
    {
        public bool Save(List<TaxPaymentVoucher> vouchers)
        {
            var db = DbContext.DB;
            // Items from every voucher are flattened into one list. A voucher with null Items
            // makes SelectMany throw here, before the transaction starts, so the exception reaches
            // the caller instead of a false result.
            var items = vouchers.SelectMany(o => o.Items).ToList();

            try
            {
                // Vouchers are inserted before items inside one transaction, so either both
                // batches are committed or neither is.
                db.Ado.BeginTran();
                db.Insertable(vouchers).ExecuteCommand();
                db.Insertable(items).ExecuteCommand();
                db.Ado.CommitTran();
                return true;
            }
            catch (Exception e)
            {
                // Any insert failure undoes both batches; the exception is discarded and only
                // false is reported.
                db.Ado.RollbackTran();
                return false;
            }
        }
        public List<TaxPaymentVoucher> GetList(TaxPaymentVoucherQueryDto input, int pagenumber, int pageSize)
        {
            // Each WhereIF adds its condition only when that filter is supplied. Date bounds are
            // inclusive, and the in/out date filters test only the first item. Text filters are
            // trimmed substring matches, while Nos and VoucherTypes require an exact match against
            // the list. Results are ordered newest CreateTime first, then cut to the requested
            // page.
            return DbContext.DB
                .Queryable<TaxPaymentVoucher>()
                .Includes(x => x.Items)
                .WhereIF(input.CreateTimeS.HasValue, o => o.CreateTime >= input.CreateTimeS)
                .WhereIF(input.CreateTimeE.HasValue, o => o.CreateTime <= input.CreateTimeE)
                .WhereIF(input.IssueDateS.HasValue, o => o.IssueDate >= input.IssueDateS)
                .WhereIF(input.IssueDateE.HasValue, o => o.IssueDate <= input.IssueDateE)
                .WhereIF(input.InOutDateS.HasValue, o => o.Items[0].InOutDate >= input.InOutDateS)
                .WhereIF(input.InOutDateE.HasValue, o => o.Items[0].InOutDate <= input.InOutDateE)
                .WhereIF(!string.IsNullOrWhiteSpace(input.No), o => o.No.Contains(input.No.Trim()))
                .WhereIF(!string.IsNullOrWhiteSpace(input.TaxNo), o => o.TaxNo.Contains(input.TaxNo.Trim()))
                .WhereIF(!string.IsNullOrWhiteSpace(input.TaxPayer), o => o.TaxPayer.Contains(input.TaxPayer.Trim()))
                .WhereIF(input.Nos != null && input.Nos.Any(), o => input.Nos.Contains(o.No))
                .WhereIF(input.VoucherTypes != null && input.VoucherTypes.Any(), o => input.VoucherTypes.Contains(o.VoucherType))
                .OrderByDescending(o => o.CreateTime)
                .ToPageList(pagenumber, pageSize);
        }

        public decimal GetAmount(TaxPaymentVoucherQueryDto input)
        {
            try
            {
                var query = DbContext.DB
                .Queryable<TaxPaymentVoucher>()
                .Includes(x => x.Items)
                .WhereIF(input.CreateTimeS.HasValue, o => o.CreateTime >= input.CreateTimeS)
                .WhereIF(input.CreateTimeE.HasValue, o => o.CreateTime <= input.CreateTimeE)
                .WhereIF(input.IssueDateS.HasValue, o => o.IssueDate >= input.IssueDateS)
                .WhereIF(input.IssueDateE.HasValue, o => o.IssueDate <= input.IssueDateE)
                .WhereIF(input.InOutDateS.HasValue, o => o.Items[0].InOutDate >= input.InOutDateS)
                .WhereIF(input.InOutDateE.HasValue, o => o.Items[0].InOutDate <= input.InOutDateE)
                    .WhereIF(!string.IsNullOrWhiteSpace(input.No), o => o.No.Contains(input.No.Trim()))
                    .WhereIF(!string.IsNullOrWhiteSpace(input.TaxNo), o => o.TaxNo.Contains(input.TaxNo.Trim()))
                    .WhereIF(!string.IsNullOrWhiteSpace(input.TaxPayer), o => o.TaxPayer.Contains(input.TaxPayer.Trim()))
                    .WhereIF(input.Nos != null && input.Nos.Any(), o => input.Nos.Contains(o.No))
                    .WhereIF(input.VoucherTypes != null && input.VoucherTypes.Any(), o => input.VoucherTypes.Contains(o.VoucherType));
                // Only TotalAmt is fetched. It is a string, so the summing happens here rather
                // than in SQL.
                var list = query.Select(t => new { TotalAmt = t.TotalAmt }).ToList();
                decimal amt = 0;
                try
                {
                    foreach (var item in list)
                    {
                        // Thousands separators are stripped first, so "1,234.50" becomes "1234.50"
                        // before conversion. A null TotalAmt throws here and ends the loop, and
                        // the sum collected so far is returned.
                        amt += item.TotalAmt.Replace(",","").TryToDecimal();
                    }
                }
                catch (Exception ex)
                {
                    _ = LogHelper.WriteLogAsync("获取税单金额异常", LogType.INFO);
                }
                return amt;
            }
            catch (Exception ex) 
            {
                // A failure while building or running the query yields 0, which looks the same as
                // an empty result.
                return 0;
            }
           
        }
        public int GetCount(TaxPaymentVoucherQueryDto input)
        {
            // Counts all vouchers matching the same filters as GetList, ignoring paging.
            return DbContext.DB
           .Queryable<TaxPaymentVoucher>()
           .Includes(x => x.Items)
           .WhereIF(input.CreateTimeS.HasValue, o => o.CreateTime >= input.CreateTimeS)
           .WhereIF(input.CreateTimeE.HasValue, o => o.CreateTime <= input.CreateTimeE)
            .WhereIF(input.IssueDateS.HasValue, o => o.IssueDate >= input.IssueDateS)
            .WhereIF(input.IssueDateE.HasValue, o => o.IssueDate <= input.IssueDateE)
            .WhereIF(input.InOutDateS.HasValue, o => o.Items[0].InOutDate >= input.InOutDateS)
            .WhereIF(input.InOutDateE.HasValue, o => o.Items[0].InOutDate <= input.InOutDateE)
           .WhereIF(!string.IsNullOrWhiteSpace(input.No), o => o.No.Contains(input.No.Trim()))
            .WhereIF(!string.IsNullOrWhiteSpace(input.TaxNo), o => o.TaxNo.Contains(input.TaxNo.Trim()))
            .WhereIF(!string.IsNullOrWhiteSpace(input.TaxPayer), o => o.TaxPayer.Contains(input.TaxPayer.Trim()))
             .WhereIF(input.Nos != null && input.Nos.Any(), o => input.Nos.Contains(o.No))
             .WhereIF(input.VoucherTypes != null && input.VoucherTypes.Any(), o => input.VoucherTypes.Contains(o.VoucherType))
           .Count();
        }
    }
}
