/*
 * A button-like view made of an image stretched behind a centered label, both placed in an
 * AbsoluteLayout that fills the view. Callers set BackgroundImg.Source and TextLabel.Text directly
 * and attach gesture recognizers for taps, since the view has no click event of its own.
 */
using Xamarin.Forms;

namespace TestMobileApp
{
    public class CustomButton : ContentView
    {
        //自定义按钮组成 背景图片和文字
        public Image BackgroundImg { get; set; }
        public Label TextLabel { get; set; }
        private StackLayout lableLay { get; set; }

        //创建一个自定义的按钮
        public CustomButton()
        {
            this.BackgroundImg = new Image() { Aspect = Aspect.AspectFill };
            // Proportional bounds (0,0,1,1) with AbsoluteLayoutFlags.All make the child fill the
            // whole layout at any size.
            AbsoluteLayout.SetLayoutBounds(this.BackgroundImg, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.BackgroundImg, AbsoluteLayoutFlags.All);

            TextLabel = new Label() { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, MinimumHeightRequest = 40, MinimumWidthRequest = 80, FontSize = 20 };
            this.lableLay = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(this.lableLay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.lableLay, AbsoluteLayoutFlags.All);
            this.lableLay.Children.Add(TextLabel);

            var Layout = new AbsoluteLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, };
            // The image is added first so the label's StackLayout is drawn on top of it.
            Layout.Children.Add(BackgroundImg);
            Layout.Children.Add(lableLay);

            this.Content = Layout;

        }

    }


}
