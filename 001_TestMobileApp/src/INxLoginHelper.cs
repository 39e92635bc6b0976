/*
 * Declares a login request, a message-list fetch that carries a cookie string, and local
 * notifications built from messages with an action to run.
 */
using System;
using System.Collections.Generic;

namespace TestMobileApp
{
    public interface INxLoginHelper
    {
        String LoginNx(String url, List<KeyValueDataItem> headerData, String postData);

        String GetNxMessagaList(String url, List<KeyValueDataItem> headerData,String cookieStr);

        void SetLocalNotification(List<ylHybridMessage> notifyData,Action notifyClicked);
    }
}
