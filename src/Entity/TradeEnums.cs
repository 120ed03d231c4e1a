namespace MTCommonAgent.ReceiveTradeTask.SqlServer.Entity
{
    /// <summary>
    /// Payment kinds that a detail line carries in Payment and that output gives a receipt of its
    /// own. An ordinary sale carries 0.
    /// </summary>
    public enum TradePayment
    {
        预售款 = 5,
        提货 = 6
    }

    /// <summary>
    /// Sell types that a detail line carries in SellType. An ordinary sale carries 0.
    /// </summary>
    public enum TradeType
    {
        退货 = 1
    }
}
