/*
 * Data holder for state kept between launches: save time and user, a web address, a scroll offset,
 * three history address lists and the view mode.
 */
using System;
using System.Collections.Generic;

namespace TestMobileApp
{
    //持久化存储
    public class AppInfoState
    {
        public DateTime SaveTime { get; set; }
        public string SaveUserName { get; set; }

        public string ZENDELORWebUrlString { get; set; }
        /// <summary>
        /// Scroll position stored as a double so it can be restored later.
        /// </summary>
        public double CFINXWebScrollTop { get; set; }
        public List<string> ZENDELORHisyoryUrlList { get; set; }
        public List<string> CFINXHistoryUrlList { get; set; }
        public List<string> MarketHistoryUrlList { get; set; }

        //如果下次启动时间将会保存相应的模式
        public CustomViewState CurViewState { get; set; }

    }

}
