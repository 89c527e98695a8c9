/*
 * Declares the client's account calls: login with user name and password, VIP registration,
 * sending a verification code to a phone, VIP expiry lookup, and fetching VIP or temporary user
 * info. Each returns a ResponseResult wrapping a string, an object or a VipUserInfo.
 */
using Renvevo.Client.Common;
using Renvevo.Client.Common.Dtos;

using System;

namespace Renvevo.Client.Domain.Users
{
    public interface IUserService
    {
        /// <summary>
        /// 获取ｖｉｐ过期日期，如果不是ｖｉｐ，则返回空字符串
        /// </summary>
        /// <returns></returns>
        ResponseResult<string> VipExpiredDate();

        ResponseResult<string> Login(string userName, String pwd);

        /// <summary>
        /// 注册VIP用户
        /// </summary>
        /// <returns></returns>
        ResponseResult<string> Register(VipUserInput vipUserInput);

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        ResponseResult<object> SendVerificationCode(string phone);
        ResponseResult<VipUserInfo> VipUserInfo();
        ResponseResult<VipUserInfo> TempUserInfo();
    }
}
