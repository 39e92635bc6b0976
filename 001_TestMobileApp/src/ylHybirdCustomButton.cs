/*
 * Declares a Button subclass whose SetBackgroudImageFun passes an image file name to
 * setBackgroudImageEvent handlers, doing nothing when none are attached, plus a server
 * name/address pair.
 */
namespace TestMobileApp
{
    public class ylHybirdCustomButton:Xamarin.Forms.Button
    {
        public event VoidButtonEvent setBackgroudImageEvent;
        public void SetBackgroudImageFun(string imgFile)
        {
            if (setBackgroudImageEvent != null)
            {
                setBackgroudImageEvent(imgFile);
            }
        }

    }
    public class ServerAddressItem
    {
        public string ServerName{get;set;}
        public string ServerAddress { get; set; }
    }
}
