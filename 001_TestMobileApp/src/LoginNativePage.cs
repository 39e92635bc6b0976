/*
 * Builds labels, pickers, a stack layout and a frame inside OnAppearing, as local variables only.
 * The constructor sets nothing up.
 */
using Xamarin.Forms;



namespace TestMobileApp
{
    class LoginNativePage : ContentPage
    {
        public LoginNativePage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();







            // These controls are created anew on each appearance. None of them is assigned to
            // Content or linked to another.
            Label dataLabel = new Label()
            {
                Text = "数据服务器:",
                TextColor = Color.White
            };

            Picker dataPicker = new Picker();


            Label stkLabel = new Label()
            {
                Text = "内线服务器:",
                TextColor = Color.White
            };

            Picker stkPicker = new Picker();





            StackLayout stacklayout = new StackLayout();





            Frame frame = new Frame();
        }
    }
}
