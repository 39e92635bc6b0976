/*
 * Quote record for one index or stock: two identifiers, a name, and one period's prices, volume
 * and amount. UserInfo keeps lists of these for the home-page indices and the user's own stock
 * list.
 */
namespace TestMobileApp
{
    //保存指数
    public class IndexData
    {
        
        public int Stockid { get; set; }       //股票代码ID（对应URL_ID）
	    public string StockCode { get; set; }     //股票代码
	    public string StockName { get; set; }    //股票名称
        public long Ptime { get; set; }        //时间
        public float Pclose { get; set; }        //收盘价
        public float Plast { get; set; }        //前收盘价
        public float Phigh { get; set; }          //最高价
        public float Plow { get; set; }           //最低价
        public float Popen { get; set; }          //开盘价
        public float Pvolumn { get; set; }       //成交量
        public float Pamount { get; set; }       //成交金额
    }

    
}
