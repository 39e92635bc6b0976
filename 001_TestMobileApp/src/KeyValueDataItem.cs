/*
 * Name/value pair; MainPage builds a list of these and passes it to the web view's header-loading
 * call.
 */
namespace TestMobileApp
{
    //GetHeader的数据模型
    public class KeyValueDataItem
    {
        public string MyKey { get; set; }
        public string MyValue { get; set; }
        public KeyValueDataItem()
        {
        }
     


    }
}
