/*
 * Shows a black panel, outlined in silver, with two tab buttons, a list and a close button. Tab 0
 * lists index quotes, a watchlist summary row and messages, and tab 1 lists each watchlist stock.
 * Each rebuild, whether from the constructor, a tab tap, ShowNewsView or RefreshNewsView, calls
 * CaculateListData for the current SelectIndex and then reassigns NewsListView.ItemsSource to the
 * new SourceDataList. NewsCenterSourceRow carries one row's texts, colours and source record, and
 * NewsCenterItemCell binds to those properties by name. On iOS the cell sizes itself from the
 * static NewsListCellWidth, which ShowNewsView records from the list's current width.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;

namespace TestMobileApp
{
    public class NewsCenterView : Frame
    {
        public ListView NewsListView { get; set; }
        /// <summary>
        /// Replaced by a new list on every CaculateListData call, so ItemsSource must be reassigned
        /// afterwards or the ListView keeps showing the old list.
        /// </summary>
        public List<NewsCenterSourceRow> SourceDataList { get; set; }
        public CustomButton CloseBtn { get; set; }
        CustomButton NewsBtn { get; set; }
        CustomButton MyStockBtn { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance. It is written only in ShowNewsView and read
        /// by NewsCenterItemCell on iOS, and until ShowNewsView runs it is 0, which sends the cell
        /// to its 200-unit fallback.
        /// </summary>
        public static double NewsListCellWidth { get; set; }
        /// <summary>
        /// 0 builds the news tab (index rows, watchlist summary, messages), 1 builds the watchlist
        /// tab; any other value leaves SourceDataList empty.
        /// </summary>
        int SelectIndex;
    
        public NewsCenterView()
        {
            BackgroundColor = Color.Black;
            SelectIndex = 0;
            NewsListView = new ListView();
            NewsListView.HorizontalOptions = LayoutOptions.FillAndExpand;
            NewsListView.VerticalOptions = LayoutOptions.FillAndExpand;
            // Each row gets a NewsCenterItemCell whose binding context is one NewsCenterSourceRow
            // from SourceDataList.
            NewsListView.ItemTemplate = new DataTemplate(typeof(NewsCenterItemCell));
       
            NewsBtn = new CustomButton { };
            NewsBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
            NewsBtn.WidthRequest = 80;
            NewsBtn.TextLabel.Text = "消息";
            NewsBtn.HeightRequest = 30;
            NewsBtn.TextLabel.TextColor = Color.White;
            NewsBtn.HorizontalOptions = LayoutOptions.End;

            // Taps on the custom buttons are caught by gesture recognizers rather than click
            // events.
            var GestureNews =new TapGestureRecognizer{ NumberOfTapsRequired =1};
            GestureNews.Tapped += NewsBtnGesture_Tapped;
            NewsBtn.GestureRecognizers.Add(GestureNews);

            MyStockBtn = new CustomButton { };
            MyStockBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
            MyStockBtn.WidthRequest = 80;
            MyStockBtn.TextLabel.Text = "自选股";
            MyStockBtn.HeightRequest = 30;
            MyStockBtn.TextLabel.TextColor = Color.White;
            MyStockBtn.HorizontalOptions = LayoutOptions.Start;

            var GestureMyStock = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            GestureMyStock.Tapped += MyStockBtnGesture_Tapped;
            MyStockBtn.GestureRecognizers.Add(GestureMyStock);

            CloseBtn = new CustomButton { };
            CloseBtn.BackgroundImg.Aspect = Aspect.Fill;
            CloseBtn.TextLabel.Text = "关闭";
            CloseBtn.TextLabel.TextColor = Color.White;
            CloseBtn.Padding = new Thickness(0,2,0,0);

            CloseBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");

            // Three rows: a 35-unit tab bar, the list taking all remaining height, and a 35-unit
            // close-button row.
            Grid ContentGrid = new Grid{ Padding=0, ColumnSpacing= 0,RowSpacing=0, VerticalOptions=LayoutOptions.FillAndExpand };
            ContentGrid.RowDefinitions.Add (new RowDefinition{Height=new GridLength(35,GridUnitType.Absolute)});
            ContentGrid.RowDefinitions.Add (new RowDefinition{Height=new GridLength(1,GridUnitType.Star)});
            ContentGrid.RowDefinitions.Add (new RowDefinition{Height=new GridLength(35,GridUnitType.Absolute)});
            ContentGrid.ColumnDefinitions.Add (new ColumnDefinition{Width=new GridLength (1, GridUnitType.Star)});
         
            StackLayout ControlPanel = new StackLayout { Orientation =  StackOrientation.Horizontal ,
                Children = {NewsBtn,MyStockBtn},Padding=0,Spacing=0,HorizontalOptions=LayoutOptions.Center};
            
            ContentGrid.Children.Add(ControlPanel,0,0);
            ContentGrid.Children.Add(NewsListView,0,1);
            ContentGrid.Children.Add(CloseBtn,0,2);
            // The tab buttons must already exist here, because CaculateListData queues a
            // main-thread action that sets their background images.
            CaculateListData();
            NewsListView.ItemsSource = SourceDataList;
          
            NewsListView.HasUnevenRows = true;
            OutlineColor = Color.Silver;

            Content = ContentGrid;
        }
        /// <summary>
        /// Switches to the watchlist tab, rebuilds, and jumps to the first row without animation;
        /// the Count check skips ScrollTo when the list is empty.
        /// </summary>
        void MyStockBtnGesture_Tapped(object sender, EventArgs e)
        {
            SelectIndex = 1;
            CaculateListData();
            NewsListView.ItemsSource = SourceDataList;
            if (SourceDataList.Count > 0)
            {
                NewsListView.ScrollTo(SourceDataList[0], ScrollToPosition.Start, false);
            }
        }
        /// <summary>
        /// Same as the watchlist handler but for tab 0.
        /// </summary>
        void NewsBtnGesture_Tapped(object sender, EventArgs e)
        {
            SelectIndex = 0;
            CaculateListData();
            NewsListView.ItemsSource = SourceDataList;
            if (SourceDataList.Count > 0)
            {
                NewsListView.ScrollTo(SourceDataList[0], ScrollToPosition.Start, false);
            }

        }
        /// <summary>
        /// nSelectIndex takes the same values as SelectIndex.
        /// </summary>
        public void ShowNewsView(int nSelectIndex)
        {
            // Captured before the rows are rebuilt so the cells created for the new ItemsSource
            // read the current width. A list not yet laid out reports -1, giving the cell -11,
            // which falls back to 200.
            NewsListCellWidth = NewsListView.Width;
            if (this.Parent != null)
            {
                // Moves the panel to the front of its parent AbsoluteLayout; with a parent of
                // another type the cast throws and is caught, leaving the order unchanged.
                try { 
                    ((AbsoluteLayout)this.Parent).RaiseChild(this);
                }
                catch (Exception e) 
                {
                }
            }
            IsVisible = true;
            SelectIndex = nSelectIndex;
          
            CaculateListData();
            NewsListView.ItemsSource = SourceDataList;
            if (SourceDataList.Count > 0)
            {
                NewsListView.ScrollTo(SourceDataList[0], ScrollToPosition.Start, false);
            }

        }
        /// <summary>
        /// Rebuilds only while the panel is shown and, unlike the tab handlers, does not scroll
        /// back to the top.
        /// </summary>
        public void RefreshNewsView()
        {
            if (IsVisible)
            {
                CaculateListData();
                NewsListView.ItemsSource = SourceDataList;
            }
        }
        public void CaculateListData()
        {
            // A new list each call, so the list held by ItemsSource is not modified in place.
            SourceDataList = new List<NewsCenterSourceRow>();
            if (SelectIndex == 0)
            {
                // Queued onto the UI thread; the selected tab gets grayBtn.png and the other
                // blackBtn.png.
                Device.BeginInvokeOnMainThread(() =>
                   {
                       MyStockBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                       NewsBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
                   });

                for (int i = 0; i < GlobleClass.CurUserInfo.IndexDataList.Count; i++)
                {
                    var RowData = GlobleClass.CurUserInfo.IndexDataList[i];
                    var NewsRow = new NewsCenterSourceRow();
                    NewsRow.CellType = "stock";

                    string dspchgpctStr = "0.00%";
                    string Diff = "0";
                    NewsRow.TextColor = Color.Gray;
                    NewsRow.DetailTextColor = Color.Gray;
                    // When either price is 0 the division by Plast is skipped and the row stays
                    // gray with "0.00%" and "0". Example: Plast 10, Pclose 10.5 gives diff 0.5 and
                    // ratio 0.05, shown as "+5.00%" and "+0.50".
                    if ((RowData.Plast != 0) && (RowData.Pclose!=0))
                    {
                        var diff = (RowData.Pclose - RowData.Plast);
                        var dspchgpct = diff / RowData.Plast;
                        // Because the test is >= 0, an unchanged price is shown in red as
                        // "+0.00%".
                        if (dspchgpct >= 0)
                        {
                            NewsRow.DetailTextColor = Color.Red;
                            NewsRow.TextColor = Color.Red;
                            dspchgpctStr = "+" + (dspchgpct * 100).ToString("f2") + "%";
                            Diff = "+" + diff.ToString("f2");
                        }
                        else
                        {
                            NewsRow.DetailTextColor = Color.Green;
                            NewsRow.TextColor = Color.Green;
                            dspchgpctStr = (dspchgpct * 100).ToString("f2") + "%";
                            Diff = diff.ToString("f2");
                        }
                    }
                    
                    string dspamount = "0";
                    // Above 100000000 the amount is divided and suffixed with 亿, above 10000 with
                    // 万, otherwise printed as is. Example: 300000000 gives "3.00亿", while exactly
                    // 10000 stays "10000".
                    if (RowData.Pamount > 100000000)
                    {
                        dspamount = (RowData.Pamount / 100000000).ToString("f2") + "亿";
                    }
                    else if (RowData.Pamount > 10000)
                    {
                        dspamount = (RowData.Pamount / 10000).ToString("f2") + "万";
                    }
                    else
                    {
                        dspamount = RowData.Pamount.ToString();
                    }
                    // Text joins name, Pclose and the signed difference; DetailText joins the
                    // percentage and the formatted amount.
                    NewsRow.Text = RowData.StockName + " " + RowData.Pclose.ToString() + " " + Diff;
                    NewsRow.DetailText = dspchgpctStr + " " + dspamount;
                    NewsRow.CellBackgroundColor = Color.White;
                    // Used for both index and watchlist rows, so the items of both lists are
                    // IndexData.
                    NewsRow.IndexDataRowData = RowData;
                    SourceDataList.Add(NewsRow);
                }
                // The summary row appears only for a non-null, non-empty watchlist, which also
                // keeps the Count divisor below nonzero.
                if ((GlobleClass.CurUserInfo.MyStockDataList != null) && (GlobleClass.CurUserInfo.MyStockDataList.Count > 0))
                {
                    var MyStockRow = new NewsCenterSourceRow();
                    MyStockRow.CellType = "mystock";
                    MyStockRow.CellBackgroundColor = Color.White;
                    float avePchg = 0;
                    for (int i = 0; i < GlobleClass.CurUserInfo.MyStockDataList.Count; i++)
                    {
                        // Per-stock ratio, 0 when either price is 0; such stocks still count in
                        // the divisor. Example: +0.02 and -0.04 average to -0.01, shown green as
                        // "-1.00%".
                        float Pchg = GlobleClass.CurUserInfo.MyStockDataList[i].Pclose == 0 || GlobleClass.CurUserInfo.MyStockDataList[i].Plast == 0 ? 0 : (GlobleClass.CurUserInfo.MyStockDataList[i].Pclose - GlobleClass.CurUserInfo.MyStockDataList[i].Plast) / GlobleClass.CurUserInfo.MyStockDataList[i].Plast;
                        avePchg += Pchg;
                    }
                    avePchg = avePchg / GlobleClass.CurUserInfo.MyStockDataList.Count;
                    MyStockRow.TextColor = Color.Gray;
                    MyStockRow.DetailTextColor = Color.Gray;
                    MyStockRow.DetailText = "均涨跌幅:0.00%";
                    MyStockRow.Text = "自选股（"+GlobleClass.CurUserInfo.MyStockDataList.Count+"）";
                    // Strict comparisons here, so an average of exactly 0 stays gray with "0.00%".
                    if (avePchg>0)
                    {
                        MyStockRow.TextColor = Color.Red;
                        MyStockRow.DetailTextColor = Color.Red;
                        MyStockRow.DetailText = "均涨跌幅:+" + (avePchg * 100).ToString("f2") + "%";
                    }
                    else if (avePchg < 0)
                    {
                        MyStockRow.TextColor = Color.Green;
                        MyStockRow.DetailTextColor = Color.Green;
                        MyStockRow.DetailText = "均涨跌幅:"+(avePchg * 100).ToString("f2") + "%";
                    }
                    SourceDataList.Add(MyStockRow);
                }
                //消息列表

                List<ylHybridMessage> msgList = GlobleClass.CurUserInfo.NxMessagaList.OrderByDescending(q => q.messageid).ToList();

                // msgList is a sorted copy ordered from highest messageid to lowest; NxMessagaList
                // itself keeps its order.
                for (int i = 0; i < msgList.Count; i++)
                {
                    var RowData = msgList[i];
                    var NewsRow = new NewsCenterSourceRow();
                    NewsRow.CellType = "news";
                    NewsRow.Text = RowData.message;
                    NewsRow.TextColor = Color.Black;
                    // Unread messages are blue, read ones black.
                    if (!RowData.IsRead)
                    {
                        NewsRow.TextColor = Color.Blue;
                    }
                    NewsRow.DetailText = RowData.createtime;
                    NewsRow.DetailTextColor = Color.Black;
                    NewsRow.CellBackgroundColor = Color.White;

                    // Keeps the message record on the row next to its display text.
                    NewsRow.NewsMessageRowData = RowData;
                    
                    SourceDataList.Add(NewsRow);
                }
                
            }
            else if(SelectIndex==1)
            {
                Device.BeginInvokeOnMainThread(() =>
                    {
                        NewsBtn.BackgroundImg.Source = ImageSource.FromFile("blackBtn.png");
                        MyStockBtn.BackgroundImg.Source = ImageSource.FromFile("grayBtn.png");
                    });
                // Watchlist tab: only per-stock rows, formatted exactly as the index rows above,
                // with no summary or message rows.
                for (int i = 0; i < GlobleClass.CurUserInfo.MyStockDataList.Count; i++)
                {
                    var RowData = GlobleClass.CurUserInfo.MyStockDataList[i];
                    var NewsRow = new NewsCenterSourceRow();
                    NewsRow.CellType = "stock";

                    string dspchgpctStr = "0.00%";
                    string Diff = "0";
                    NewsRow.TextColor = Color.Gray;
                    NewsRow.DetailTextColor = Color.Gray;
                    if ((RowData.Plast != 0) && (RowData.Pclose!=0))
                    {
                        var diff = (RowData.Pclose - RowData.Plast);
                        var dspchgpct = diff / RowData.Plast;
                        if (dspchgpct >= 0)
                        {
                            NewsRow.DetailTextColor = Color.Red;
                            NewsRow.TextColor = Color.Red;
                            dspchgpctStr = "+" +(dspchgpct * 100).ToString("f2") + "%";
                            Diff = "+" + diff.ToString("f2");
                        }
                        else
                        {
                            NewsRow.DetailTextColor = Color.Green;
                            NewsRow.TextColor = Color.Green;
                            dspchgpctStr = (dspchgpct * 100).ToString("f2") + "%";
                            Diff = diff.ToString("f2");
                        }
                    }

                    string dspamount = "0";
                    if (RowData.Pamount > 100000000)
                    {
                        dspamount = (RowData.Pamount / 100000000).ToString("f2") + "亿";
                    }
                    else if (RowData.Pamount > 10000)
                    {
                        dspamount = (RowData.Pamount / 10000).ToString("f2") + "万";
                    }
                    else
                    {
                        dspamount = RowData.Pamount.ToString();
                    }
                    NewsRow.Text = RowData.StockName + " " + RowData.Pclose.ToString() + " " + Diff;
                    NewsRow.DetailText = dspchgpctStr + " " + dspamount;
                    NewsRow.CellBackgroundColor = Color.White;
                    NewsRow.IndexDataRowData = RowData;
                    SourceDataList.Add(NewsRow);
                }
                
            }
        }
        /// <summary>
        /// Only hides the panel; SourceDataList and SelectIndex are kept, and RefreshNewsView does
        /// nothing while hidden.
        /// </summary>
        public void DismissNewsView()
        {
            IsVisible = false;
        }
    }
    /// <summary>
    /// One list row. CellType is "stock", "mystock" or "news"; stock rows set IndexDataRowData,
    /// news rows set NewsMessageRowData, and the summary row sets neither.
    /// </summary>
    public class NewsCenterSourceRow
    {
        public string CellType { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public string DetailText { get; set; }
        public Color DetailTextColor { get; set; }
        public Color CellBackgroundColor { get; set; }
        public ylHybridMessage NewsMessageRowData { get; set; }
        public IndexData IndexDataRowData { get; set; }
    }
    public class NewsCenterItemCell : ViewCell
    {
     
        Label messageLabel {  get; set; }
        Label timeLabel { get; set; }

        public NewsCenterItemCell ()
        {

            messageLabel = new Label
                     {
                        
                         LineBreakMode= LineBreakMode.CharacterWrap,
                         FontSize = 16,
                         HorizontalOptions = LayoutOptions.StartAndExpand,
                         VerticalOptions = LayoutOptions.CenterAndExpand,
                         HorizontalTextAlignment=TextAlignment.Start,
                     };

            // Binding paths are the NewsCenterSourceRow property names, so renaming those
            // properties breaks these bindings silently.
            messageLabel.SetBinding (Label.TextProperty, "Text");
            messageLabel.SetBinding (Label.TextColorProperty, "TextColor");

            timeLabel = new Label
                        {
                            HeightRequest= 15,
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalTextAlignment=TextAlignment.End
                        };
            timeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, timeLabel);
            timeLabel.SetBinding (Label.TextProperty, "DetailText");
            timeLabel.SetBinding (Label.TextColorProperty, "DetailTextColor");

            View = new StackLayout {
                Spacing = 0,
                Padding = new Thickness (5, 5, 5, 5),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions=LayoutOptions.FillAndExpand,
              
                Children = { 
                    messageLabel,
                    timeLabel
                }
            };
            // Row background comes from CellBackgroundColor, which CaculateListData sets to white
            // on every row.
            View.SetBinding(VisualElement.BackgroundColorProperty,"CellBackgroundColor");
        }
       protected override void OnAppearing()
        {
           base.OnAppearing();
        }
        protected override void OnBindingContextChanged()
        {
            // Row heights are estimated only on iOS; other platforms rely on HasUnevenRows alone.
            if (Device.OS==TargetPlatform.iOS)
            {
                try
                {
                    if (BindingContext != null)
                    {

                        var SelectedData = BindingContext as NewsCenterSourceRow;
                        double rowHeight = 10;
                        // Subtracts the 5-unit left and right padding of the cell's StackLayout.
                        double Width = NewsCenterView.NewsListCellWidth - 5 - 5;
                        if (Width <= 10)
                        {
                            Width = 200;
                        }
                        // Measures DetailText at size 15 and Text at size 16 through the
                        // ISaveAndLoad dependency service.
                        double timeHeight = DependencyService.Get<ISaveAndLoad>().GetFontDisplayHeight(SelectedData.DetailText, 15, Width);
                        double messageHeight = DependencyService.Get<ISaveAndLoad>().GetFontDisplayHeight(SelectedData.Text, 16, Width);
                        // The starting 10 covers the top and bottom padding. Example: time 18 and
                        // message 40 give 68, and the extra 4 makes Height 72.
                        rowHeight = rowHeight + timeHeight + messageHeight;
                        Height = rowHeight+4;
                    }
                }
                catch (Exception er)
                {
                }
            }
            // Height is set before the base call, after the binding context's values are known.
            base.OnBindingContextChanged();

        }
    }
}
