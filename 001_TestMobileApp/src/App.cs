/*
 * Sets up the app and tracks its lifecycle. The constructor creates and fills the shared
 * GlobleClass.CurUserInfo. On Android it then hands the device serial and version to the platform
 * IUserConfig service, and it starts navigation at YlWebLoginPage inside a NavigationPage. Each
 * lifecycle handler records whether the app is in the foreground and when that last changed. On
 * sleep, and on resume under iOS only, the handlers look at the topmost modal page and, if it is a
 * MainContentPage, call into it.
 */
using System;
using Xamarin.Forms;

namespace TestMobileApp
{
    public class App : Application
    {
        /// <summary>
        /// Set false only in OnSleep and true at construction, start and resume.
        /// </summary>
        public static bool IsVisibleApp { get; set; }
        public NavigationPage RootNavigate { get; set; }
        /// <summary>
        /// Timestamp of the most recent construction, start, sleep or resume.
        /// </summary>
        public static DateTime GoBackTime { get; set; }
        public App()
        {
            // The root page of your application
         

            GlobleClass.CurUserInfo = new UserInfo();
            // IntialUserInfo must run before SaveUserConfig because it is what fills Softsn.
            GlobleClass.CurUserInfo.IntialUserInfo();
            if (Device.OS == TargetPlatform.Android)
            {
                DependencyService.Get<IUserConfig>().SaveUserConfig(GlobleClass.CurUserInfo.Softsn, GlobleClass.curVersion);

            }

            IsVisibleApp = true;
            GoBackTime = DateTime.Now;

            RootNavigate = new NavigationPage(new YlWebLoginPage());


            MainPage = RootNavigate;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            IsVisibleApp = true;
            GoBackTime = DateTime.Now;
        }
        //按下home键
        protected override void OnSleep()
        {
            //向后台保存信息          
            IsVisibleApp = false;
            GoBackTime = DateTime.Now;
            // Only the top of the modal stack is checked. GetType equality matches MainContentPage
            // exactly (a subclass would not match), and any other page gets no call.
            if (RootNavigate != null && RootNavigate.Navigation.ModalStack != null && RootNavigate.Navigation.ModalStack.Count > 0)
            {
                Page tempCurPage = RootNavigate.Navigation.ModalStack[RootNavigate.Navigation.ModalStack.Count - 1];

                if (tempCurPage.GetType() == typeof(MainContentPage))
                {
                    MainContentPage tempPage = tempCurPage as MainContentPage;
                    tempPage.SynMyStockFunc();
                    tempPage.GetScrollTopValue();
                }
               
            }
        }
        //按下最近程序，从里面点击回来程序
        protected override void OnResume()
        {

            // Handle when your app resumes
            IsVisibleApp = true;
            GoBackTime = DateTime.Now;

            // Timers are restarted here only on iOS; on other platforms resume just updates the
            // two static fields.
            if (Device.OS == TargetPlatform.iOS && RootNavigate != null && RootNavigate.Navigation.ModalStack != null && RootNavigate.Navigation.ModalStack.Count > 0)
            {
                Page tempCurPage = RootNavigate.Navigation.ModalStack[RootNavigate.Navigation.ModalStack.Count - 1];

                if (tempCurPage.GetType() == typeof(MainContentPage))
                {
                    MainContentPage tempPage = tempCurPage as MainContentPage;
                    tempPage.StatAllTimer();
                }
            }           
        }

    }
}
