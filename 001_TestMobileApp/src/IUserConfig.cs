/*
 * Declares a single call that persists user configuration from two strings.
 */
using System;

namespace TestMobileApp
{
    public interface IUserConfig
    {
        // 保存户配置信息
        void SaveUserConfig(String msn, String appVersion);
    }
}
