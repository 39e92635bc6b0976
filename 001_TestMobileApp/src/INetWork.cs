/*
 * Declares network operations: URL encoding and decoding, a connectivity check, and fetching a
 * response string with headers, post data and cookies.
 */
using System;
using System.Collections.Generic;

namespace TestMobileApp
{
    public interface INetWork
    {
        String YlWebUrlEnCodeString(String url);

        String YlWebUrlDeCodeString(String url);

        Boolean IsNetworkAvailable();

        String GetHtmlString(String url,List<KeyValueDataItem> headerData, String postData, String cookieData);
    }
}
