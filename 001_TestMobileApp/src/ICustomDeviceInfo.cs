using System;

namespace TestMobileApp
{
    /// <summary>
    /// Implemented per platform, since device identity is only readable through native APIs.
    /// </summary>
    public interface ICustomDeviceInfo
    {
        /// <summary>
        /// 返回当前手机UUID
        /// </summary>
        /// <returns></returns>
        String GetCustomDeviceUDID();

        /// <summary>
        /// 返回当前手机号
        /// </summary>
        /// <returns></returns>
        String GetCustomDevicePhoneNum();
    }
}
