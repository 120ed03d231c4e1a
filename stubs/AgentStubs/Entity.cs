// Stand-in for the maker's data-exchange entities, which cannot be had here: the scale and the
// A046 sale message as the agent hands them over, plain properties so XmlSerializer reads them.
using System;

namespace MTStdDataExchange.Entity
{
    public class MTStdScaleInfo
    {
        public int ScaleID { get; set; }
        public string DeviceID { get; set; }
        public string ScaleType { get; set; }
    }

    public class MT_CMD_Data<T>
    {
        public T[] Items { get; set; }
    }

    public class MT_CMD_A046
    {
        public int TicketNo { get; set; }
        public int ScaleNo { get; set; }
        public int Payment { get; set; }
        public TradeDetail[] Details { get; set; }
        public NoCashDetail[] NoCashDetails { get; set; }
        public TradeTotal Total { get; set; }
    }

    public class TradeDetail
    {
        public string FlowNo { get; set; }
        public string IPPoint { get; set; }
        public int ScaleNo { get; set; }
        public int TicketNo { get; set; }
        public int SubNo { get; set; }
        public DateTime TradeTime { get; set; }
        public int PluNo { get; set; }
        public string PluName { get; set; }
        public string ArticleNo { get; set; }
        public decimal OldPrice { get; set; }
        public decimal UnitPrice { get; set; }
        public int Quantity { get; set; }
        public decimal Weight { get; set; }
        public decimal TotalPrice { get; set; }
        public int Payment { get; set; }
        public int Discount { get; set; }
        public decimal GrossWeight { get; set; }
        public int OperatorNo { get; set; }
        public int PaperType { get; set; }
        public int PluType { get; set; }
        public int SellType { get; set; }
        public int StoreType { get; set; }
        public string SubShopNo { get; set; }
        public decimal Tare { get; set; }
        public int TareType { get; set; }
        public int PriceFlag { get; set; }
        public string StorageNo { get; set; }
        public DateTime PrintTime { get; set; }
        public DateTime DateBak1 { get; set; }
        public DateTime DateBak2 { get; set; }
        public DateTime DateBak3 { get; set; }
        public decimal NumberBak1 { get; set; }
        public decimal NumberBak2 { get; set; }
        public decimal NumberBak3 { get; set; }
        public string StringBak1 { get; set; }
        public string StringBak2 { get; set; }
        public string StringBak3 { get; set; }
        public string BatchID { get; set; }
        public string TraceCode { get; set; }
        public string DeptNo { get; set; }
    }

    public class NoCashDetail
    {
        public string FlowNo { get; set; }
        public string IPPoint { get; set; }
        public int ScaleNo { get; set; }
        public int TicketNo { get; set; }
        public int SubNo { get; set; }
        public int SeqNo { get; set; }
        public DateTime TradeTime { get; set; }
        public int PayTypeNo { get; set; }
        public string CardNo { get; set; }
        public decimal PayMoney { get; set; }
        public decimal RemainMoney { get; set; }
        public int Payment { get; set; }
        public int Discount { get; set; }
        public int OperatorNo { get; set; }
        public int PaperType { get; set; }
        public int PluType { get; set; }
        public int SellType { get; set; }
        public DateTime DateBak1 { get; set; }
        public DateTime DateBak2 { get; set; }
        public DateTime DateBak3 { get; set; }
        public decimal NumberBak1 { get; set; }
        public decimal NumberBak2 { get; set; }
        public decimal NumberBak3 { get; set; }
        public string StringBak1 { get; set; }
        public string StringBak2 { get; set; }
        public string StringBak3 { get; set; }
    }

    public class TradeTotal
    {
        public string FlowNo { get; set; }
        public string IPPoint { get; set; }
        public int ScaleNo { get; set; }
        public int TicketNo { get; set; }
        public int SubNo { get; set; }
        public DateTime TradeTime { get; set; }
        public decimal TotalSum { get; set; }
        public decimal RealSum { get; set; }
        public decimal ActualPay { get; set; }
        public decimal CashSum { get; set; }
        public decimal NoCashSum { get; set; }
        public decimal DiscountPay { get; set; }
        public decimal CardDiscountSum { get; set; }
        public decimal TotalDiscountSum { get; set; }
        public decimal TotalRoundSum { get; set; }
        public string CardNo { get; set; }
        public string VipNo { get; set; }
        public int VipTotalDot { get; set; }
        public int VipVoidDot { get; set; }
        public int Payment { get; set; }
        public int Discount { get; set; }
        public int OperatorNo { get; set; }
        public int SellType { get; set; }
        public DateTime DateBak1 { get; set; }
        public DateTime DateBak2 { get; set; }
        public DateTime DateBak3 { get; set; }
        public decimal NumberBak1 { get; set; }
        public decimal NumberBak2 { get; set; }
        public decimal NumberBak3 { get; set; }
        public string StringBak1 { get; set; }
        public string StringBak2 { get; set; }
        public string StringBak3 { get; set; }
    }
}
