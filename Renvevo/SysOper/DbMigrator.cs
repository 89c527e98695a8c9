/*
 * Creates the main or per-user SQLite database, then uses SqlSugar code-first to bring the
 * FileRecord, TaxPaymentVoucher and TaxPaymentVoucherItem tables in line with their entity types.
 * The table steps always go through DbContext.DB, so the database they touch depends on
 * GlobalConfig.IsLogin at call time rather than on which Init method ran.
 */
using System.IO;
using Renvevo.Client.Common;
using Renvevo.Client.Domain.FileRecords;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.Client.SysOper;
using Renvevo.Client.SysOper.Repositories;
using SqlSugar;

namespace Renvevo.SysOper
{
    public class DbMigrator
    {
        public static void InitMainDb()
        {
            // Constructing the context is what sets DbMainContext.DB; without it, the call below
            // would run on a null scope.
            var mainContext = new DbMainContext();
            if (!File.Exists("main.db"))
                DbMainContext.DB.DbMaintenance
                    .CreateDatabase();
            CreateOrUpdateFileRecord();
            CreateOrUpdateTaxPaymentVoucher();
            CreateOrUpdateTaxPaymentVoucherItem();
        }
        public static void InitDb(string user)
        {
            // For user "ab-cd", the {user} placeholder becomes "abcd", while the file checks below
            // use "ab-cd.db" unchanged.
            string connectionString = StringConst.ConnString.Replace("{user}", user.Replace("-", ""));
            _ = LogHelper.WriteLogAsync($"当前用户: {connectionString}{GlobalConfig.IsLogin}", LogType.INFO);
            var context = new DbContext(connectionString);
            if (!File.Exists(user + ".db"))
            {
                var source = "main.db";
                var dest = user + ".db";
                // 源文件存在且目标文件不存在时，复制
                if (File.Exists(source) && !File.Exists(dest))
                {
                    // An existing main.db serves as a template, so the new user file starts as a
                    // full copy of it.
                    File.Copy(source, dest);
                }
                else
                {
                    DbContext.DB.DbMaintenance
                        .CreateDatabase();
                }
            }
            CreateOrUpdateFileRecord();
            CreateOrUpdateTaxPaymentVoucher();

            CreateOrUpdateTaxPaymentVoucherItem();
        }
        private static void CreateOrUpdateFileRecord()
        {
            // The ?. skips table initialisation silently when the selected scope is null.
            DbContext.DB?.CodeFirst.InitTables(typeof(FileRecord));
        }
        private static void CreateOrUpdateTaxPaymentVoucher()
        {
            DbContext.DB?.CodeFirst.InitTables(typeof(TaxPaymentVoucher));
        }
        private static void CreateOrUpdateTaxPaymentVoucherItem()
        {
            DbContext.DB?.CodeFirst.InitTables(typeof(TaxPaymentVoucherItem));
        }
    }
}
