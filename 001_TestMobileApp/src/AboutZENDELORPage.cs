using System;
using Xamarin.Forms;

namespace TestMobileApp
{
    public class AboutZENDELORPage : Frame
    {
        public AboutZENDELORPage()
        {
            this.BackgroundColor = Color.Black;
           

            Image logoImg = new Image() { Aspect = Aspect.AspectFill, Source = ImageSource.FromFile("Icon.png") , WidthRequest = 60, HeightRequest = 60 };

            //定制云终端应用程序名字和版本号
            var appName = new Label() { TextColor = Color.White, FontSize = 22 };
            // Device type 0 gets the plain name and any other value gets the "HD" name. This check
            // compares with 0, while the row-height choice below tests CustomDeviceType.pad.
            if (GlobleClass.CurDeviceType == 0)
            {
                appName.Text = "中财网";
            }
            else
            {
                appName.Text = "中财网HD";
            }

            var versionLabel = new Label() { TextColor = Color.White, FontSize = 22 };
            // The version is copied into the label here, so a later change to
            // GlobleClass.curVersion does not show until a new panel is built.
            versionLabel.Text = "版本号：" + GlobleClass.curVersion;

            //加载提示
            var promptContentLabel = new Label() { TextColor = Color.White, FontSize = 16, VerticalOptions = LayoutOptions.Center };

            if (GlobleClass.CurDeviceType == 0)
            {
                promptContentLabel.Text = "    中财网版权归属于武汉中财信息产业有限公司，受知识产权法保护，未经许可请勿复制与传播。云终端所提供的任何数据、信息和内容仅供参考，不代表任何投资建议，投资行为请自行决策。";
            }
            else {
                promptContentLabel.Text = "    中财网HD版权归属于武汉中财信息产业有限公司，受知识产权法保护，未经许可请勿复制与传播。云终端所提供的任何数据、信息和内容仅供参考，不代表任何投资建议，投资行为请自行决策。";
            }
            //加载提示
            var scrollProtmpt = new ScrollView() { VerticalOptions=LayoutOptions.Center, Orientation=ScrollOrientation.Vertical, Content=promptContentLabel};

            //应用程序链接
            var appLinkLable = new Label() { TextColor = Color.White, FontSize = 16,VerticalOptions=LayoutOptions.Center };
            var appLinkBtn = new Button();
            // With IsShowRegister set, the address is a bordered button that opens the browser.
            // Otherwise the label shows it as plain text. The button is created either way, but
            // the same flag checked again below decides whether it is added to the layout, so the
            // two checks must stay in step.
            if (GlobleClass.CurUserInfo.IsShowRegister)
            {
                appLinkLable.Text = "技术支持请访问:";

                appLinkBtn.WidthRequest = 140;
                appLinkBtn.VerticalOptions = LayoutOptions.Center;
                appLinkBtn.Clicked += appLinkBtn_Clicked;
                appLinkBtn.TextColor = Color.White;
                appLinkBtn.Text = "VIP.ZENDELOR.EXAMPLE";
                appLinkBtn.BorderColor = Color.Gray;
                appLinkBtn.BorderWidth = 2;
                appLinkBtn.BackgroundColor = Color.Black;
            }
            else
            {
                appLinkLable.Text = "技术支持请访问:vip.zendelor.example";
            }
           

            //确定按钮区域的设置
            var okBtnContentView = new CustomButton() { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End };
            okBtnContentView.TextLabel.Text = "确定";
            okBtnContentView.TextLabel.TextColor = Color.White;
            okBtnContentView.WidthRequest = 100;
            okBtnContentView.HeightRequest = 40;
            okBtnContentView.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");


            // CustomButton is a ContentView with no Clicked event, so a one-tap gesture recognizer
            // gives it click behaviour.
            var customBtnTapGesture = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            customBtnTapGesture.Tapped += this.okGesture_Tapped;
            okBtnContentView.GestureRecognizers.Add(customBtnTapGesture);


            var appNameView = new StackLayout { Orientation = StackOrientation.Vertical };
            appNameView.Children.Add(appName);
            appNameView.Children.Add(versionLabel);

            var content = new StackLayout { Orientation = StackOrientation.Horizontal };
            content.Children.Add(logoImg);
            content.Children.Add(appNameView);

            var urlContentView = new StackLayout { Orientation = StackOrientation.Horizontal };
            urlContentView.Children.Add(appLinkLable);
            if (GlobleClass.CurUserInfo.IsShowRegister)
            {
                urlContentView.Children.Add(appLinkBtn);
            }

            var messageView = new StackLayout() { Orientation = StackOrientation.Vertical };
            messageView.Children.Add(urlContentView);
            messageView.Children.Add(okBtnContentView);


            // There are three rows: a fixed 60-unit header for the logo and name, a star row where
            // the notice takes all remaining height, and a bottom row for the address and OK
            // button.
            var grid = new Grid { Padding = new Thickness(0), ColumnSpacing = 0, RowSpacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // On pad the bottom row is fixed at 100 units. Otherwise it is an Auto row that sizes
            // to the address row and OK button.
            if (GlobleClass.CurDeviceType == CustomDeviceType.pad)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Absolute) });
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Auto) });
            }



            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });



            // Children.Add(view, column, row) places each block in column 0 of rows 0, 1 and 2.
            grid.Children.Add(content, 0, 0);
            grid.Children.Add(scrollProtmpt, 0, 1);
            grid.Children.Add(messageView, 0, 2);
            this.OutlineColor = Color.Silver;
            this.Content = grid;
        }

        /// <summary>
        /// Opens the same address shown on the button through the platform's URI handler.
        /// </summary>
        private void appLinkBtn_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://vip.zendelor.example"));
        }



        /// <summary>
        /// The panel is raised to the top of its parent's children so it draws over sibling views.
        /// If the parent is not an AbsoluteLayout, the as-cast yields null and the call throws; the
        /// empty catch absorbs that, and only the visibility change takes effect.
        /// </summary>
        public void ShowAboutZENDELORView()
        {
            if (this.Parent != null)
            {
                try
                {
                    (this.Parent as AbsoluteLayout).RaiseChild(this);
                }
                catch (Exception)
                {
                }
            }

            this.IsVisible = true;
        }
        /// <summary>
        /// Hides the panel but keeps it in the tree, so ShowAboutZENDELORView can show it again
        /// without rebuilding.
        /// </summary>
        public void DismissAboutZENDELORView()
        {
            this.IsVisible = false;
        }
        /// <summary>
        /// OK tap handler; the only way the panel closes itself.
        /// </summary>
        private void okGesture_Tapped(object sender, EventArgs e)
        {
            DismissAboutZENDELORView();
        }
    }
}
