/*
 * Defines two int-backed enums. EnumLogType holds operation-log event codes 0 to 12, which are
 * passed to IJyLogService.Operate. EnumVoucherType holds voucher categories 1 to 3, chosen by
 * TaxPaymentVoucher.GetVoucherType from a number's first digit. Every member carries a Description
 * attribute with a Chinese display label.
 */
using System.ComponentModel;

namespace Renvevo.Client.Domain
{
    public enum EnumLogType : int
    {
        [Description("启动客户端")]
        Start = 0,
        [Description("点击完税证明模块")]
        TaxMoudle = 1,
        [Description("点击社保证明模块")]
        SocialMoudle = 2,
        [Description("显示注册界面")]
        ShowRegist = 3,
        [Description("显示登录界面")]
        ShowLogin = 4,
        [Description("点击文件导入按钮")]
        ClickImport = 5,
        [Description("点击程序退出按钮")]
        ClickExit = 6,
        [Description("点击查验按钮")]
        ClickCheck = 7,
        [Description("点击帮助模块")]
        HelpMoudle = 8,
        [Description("点击Vip模块")]
        VipMoudle = 9,
        [Description("点击手工查验按钮")]
        ClickHandCheck = 10,
        [Description("点击打印按钮")]
        ClickPrint = 11,
        [Description("点击导出按钮")]
        ClickExport = 12,
    }

    /// <summary>
    /// TaxPaymentVoucher stores this enum in an int column, so renumbering members would change
    /// what existing rows mean.
    /// </summary>
    public enum EnumVoucherType : int
    {
        [Description("完税证明")]
        NormalTax = 1,
        [Description("个税证明")]
        PersonalIncomeTax = 2,
        [Description("社保证明")]
        SocialInsurance = 3
    }
}
