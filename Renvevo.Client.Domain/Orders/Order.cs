/*
 * Describes a user's product order: the product, a month count, and a window between AfterDate and
 * BeforeDate for fetching data. It also tracks a data quota (Count) with its remainder
 * (RemainCount), and the first use date. Payment and usage are tracked by two separate enums.
 */
using System;

namespace Renvevo.Client.Domain.Orders
{
    public class Order
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public Guid UserId
        {
            get;
            set;
        }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string? ProductCode
        {
            get;
            set;
        } = "";


        public string? ProductName
        {
            get;
            set;
        } = "";

        /// <summary>
        /// Independent of PayStatus; the type allows any pairing, such as Paid with Unuse.
        /// </summary>
        public EnumOrderUseStatus Status
        {
            get;
            set;
        }

        public EnumOrderPayStatus PayStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 月数
        /// </summary>
        public int Months
        {
            get;
            set;
        }

        /// <summary>
        /// 可以在某日期获取数据
        /// </summary>
        public DateTime? AfterDate
        {
            get;
            set;
        }

        /// <summary>
        /// 只能在某日期之前获取数据
        /// </summary>
        public DateTime? BeforeDate
        {
            get;
            set;
        }

        /// <summary>
        /// 可获取数据个数
        /// </summary>
        public int Count
        {
            get;
            set;
        }

        /// <summary>
        /// 剩余可获取数据个数
        /// </summary>
        public int RemainCount
        {
            get;
            set;
        }

        /// <summary>
        /// 首次使用日期
        /// </summary>
        public DateTime? FirstUseDate
        {
            get;
            set;
        }
    }
}

namespace Renvevo.Client.Domain
{
    public enum EnumOrderPayStatus : int
    {
        /// <summary>
        /// Trial is -1, below UnPay 0 and Paid 1 when compared as ints.
        /// </summary>
        Trial = -1,
        UnPay = 0,
        Paid = 1
    }

    /// <summary>
    /// Values rise from Unuse 0 through WaitForUse 1 and Use 2 to the two end states UseUp 3 and
    /// Overdue 4.
    /// </summary>
    public enum EnumOrderUseStatus : int
    {
        Unuse = 0,
        WaitForUse = 1,
        Use = 2,
        UseUp = 3,
        Overdue = 4,
    }
}
