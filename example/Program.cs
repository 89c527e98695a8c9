// What the client does for a user who has not signed in, against the server at UrlConst.GetBaseUrl():
// dotnet run --project example -- <voucher file>...
using System;
using System.Collections.Generic;
using Renvevo.Client.Application.FileRecords;
using Renvevo.Client.Application.Logs;
using Renvevo.Client.Application.TaxPaymentVouchers;
using Renvevo.Client.Application.Users;
using Renvevo.Client.Domain;
using Renvevo.Client.Domain.TaxPaymentVouchers;
using Renvevo.SysOper;

// Prepares the local database, asks the server for a temporary account and logs a start under it,
// then runs each file named on the command line through voucher extraction and prints the voucher
// numbers it recognised, and finally lists every stored voucher with the count and total amount
// that an empty query matches.
DbMigrator.InitMainDb();

var user = new UserService().TempUserInfo();
Console.WriteLine($"临时用户: {user.result?.Account} {user.message}");
// When the server gives no result, the account is null and the start is logged under an empty
// string.
new JyLogService().Operate(user.result?.Account ?? "", EnumLogType.Start);

var fileRecordService = new FileRecordService();
foreach (string file in args)
{
    var result = fileRecordService.ExtractTaxPaymentData(file);
    Console.WriteLine($"{file}: {result.Message}");
    foreach (TaxPaymentVoucher voucher in result.Data?.Vouchers ?? new List<TaxPaymentVoucher>())
        Console.WriteLine($"  识别的完税证明: {voucher.No}");
}

var taxPaymentVoucherService = new TaxPaymentVoucherService(fileRecordService);
var query = new TaxPaymentVoucherQueryDto();
foreach (TaxPaymentVoucher voucher in taxPaymentVoucherService.GetList(query).Data!)
    Console.WriteLine($"{voucher.No}  {voucher.TaxPayer}  {voucher.TotalAmt}");
Console.WriteLine($"共 {taxPaymentVoucherService.GetCount(query)} 张，合计金额 {taxPaymentVoucherService.GetAmount(query)}");
