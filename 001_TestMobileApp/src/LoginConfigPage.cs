/*
 * Shows a web view filling a stack layout, with the page title and web address chosen from the
 * string passed to the constructor. The same address is loaded once at construction and again each
 * time the page appears.
 */
using Xamarin.Forms;

namespace TestMobileApp
{
    public class LoginConfigPage : ContentPage
    {


        string PageType { get; set; }
        MyWebBrowser contentWebView { get; set; }

        public LoginConfigPage(string pageType)
        {

            PageType = pageType;

            contentWebView = new MyWebBrowser();

            contentWebView.VerticalOptions = LayoutOptions.FillAndExpand;
            contentWebView.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentWebView.MyTimerOut = 10;


            // Only the exact, case-sensitive strings "forgetpwd" and "registered" match. Any other
            // value, including null, leaves Title unset and loads no address, both here and in
            // OnAppearing.
            if (PageType == "forgetpwd")
            {
                Title = "找回密码";
                contentWebView.myLoadUrl("https://dx.portal.example/loginpage_sms.aspx");
            }

            else if (PageType == "registered")
            {
                Title = "用户注册";
                contentWebView.myLoadUrl("https://vip.portal.example/register.aspx?backpage=basket.aspx?pageid=login");
            }


            var stack = new StackLayout();

            stack.VerticalOptions = LayoutOptions.FillAndExpand;
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;

            stack.Children.Add(contentWebView);
            Content = stack;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called with true on every appearance, before the address below is loaded.
            contentWebView.MySetSupportZoonFun(true);

            // Repeats the constructor's choice, so the address is reloaded each time the page
            // appears, such as on returning to it. Keep both pairs of addresses in step.
            if (PageType == "forgetpwd")
            {
                contentWebView.myLoadUrl("https://dx.portal.example/loginpage_sms.aspx");
            }

            else if (PageType == "registered")
            {
                contentWebView.myLoadUrl("https://vip.portal.example/register.aspx?backpage=basket.aspx?pageid=login");
            }




        }



    }
}
