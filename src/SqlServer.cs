/*
 * Moves scale trade tickets between the scale protocol objects and three SQL Server tables
 * (Details, NoCashDetails, Total). SaveData writes one ticket's parts, skipping rows whose FlowNo
 * is already stored. OutputData reads rows back and regroups them into tickets by matching each
 * Total row to its detail and non-cash rows. DeleteData removes the rows of tickets already handed
 * on. Every public operation first takes the shared AutoResetEvent gate and releases it in
 * finally, so they run one at a time. Each operation builds a fresh connection string from the
 * config file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading;
using System.Data.Linq;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using PRIRONOR.Framework.Configuration;
using PRIRONOR.Framework.LogManager;
using PRIRONOR.Common.Encrypt;
using PRIRONOR.Common.AgentParams;
using MTStdDataExchange.Entity;
using MTCommonAgent.ReceiveTradeTask.Interface;
using MTCommonAgent.ReceiveTradeTask.SqlServer.Entity;

namespace MTCommonAgent.ReceiveTradeTask.SqlServer
{
    /// <summary>
    /// Exported through MEF as an IDBComponent, with metadata a host can use to pick this module by
    /// name, ID or type.
    /// </summary>
    [ExportMetadata("ModuleName", "SqlServer DB"),
    ExportMetadata("ModuleID", "E3D7BF19-980D-4D40-B559-3AC16F93C575"),
    ExportMetadata("ModuleType", "SqlServer"),
    Export(typeof(IDBComponent))]
    public class SqlServer : AbstractDBComponent
    {
        /// <summary>
        /// Gate shared by save, output and delete: each waits until it is signalled, which lets
        /// one caller through and resets the gate in the same step, and sets it again in finally.
        /// </summary>
        AutoResetEvent _waitHandle;

        public SqlServer()
        {
            //信号量初始化有信号（可通过）
            _waitHandle = new AutoResetEvent(true);
        }

        /// <summary>
        /// The component is enabled only when the config file's Name equals the expected SqlServer
        /// section title; a file of any other kind leaves Used false whatever its own Used flag
        /// says.
        /// </summary>
        public override void Init(string file)
        {
            base.Init(file);

            SqlServerSettings settings = ConfigManager.ReadConfig<SqlServerSettings>(ConfigFile);
            // A mismatched Name means the file is not a SqlServer settings file, so its Used value
            // is ignored.
            if (settings.Name != "SqlServer Database Setting")
            {
                this.Used = false;
            }
            else
            {
                this.Used = settings.Used;
            }
        }

        /// <summary>
        /// Saves details first, then non-cash rows, then the total. Each part is skipped when it is
        /// empty. Each helper opens its own context and commits its own rows, so if a later step
        /// fails, rows written by earlier steps stay in the database. The method returns false as
        /// soon as one helper reports an error through the ref exception.
        /// </summary>
        public override bool SaveData(MTStdScaleInfo scale, MT_CMD_A046 data, out ReceiveTradeException exception)
        {
            exception = null;
            try
            {
                //保存数据

                _waitHandle.WaitOne();

                // A null or empty Details array is not an error; the ticket simply has no detail
                // rows to write.
                if (data.Details != null && data.Details.Length > 0)
                    if (!this.SaveDetails(scale, data.Details, ref exception))
                    {
                        return false;
                    }

                if (data.NoCashDetails != null && data.NoCashDetails.Length > 0)
                    if (!this.SaveNoCashDetails(scale, data.NoCashDetails, ref exception))
                    {
                        return false;
                    }

                // A total with SubNo of 0 or below is treated as absent and no Total row is
                // written.
                if (data.Total != null && data.Total.SubNo > 0)
                    if (!this.SaveTotal(scale, data.Total, ref exception))
                    {
                        return false;
                    }

                return true;

            }
            catch (Exception ex)
            {
                // Reached only for failures outside the helpers, such as a null data argument. The
                // helpers catch their own exceptions and return false with SaveDataError instead.
                exception = new ReceiveTradeException(ex.Message, ErrorCodeEnum.SystemError, ex);
                return false;
            }
            finally
            {
                // Released in finally so that an early return or an exception still reopens the
                // gate for the next save, output or delete.
                _waitHandle.Set();
            }
        }

        /// <summary>
        /// Builds tickets for one scale. All three tables are filtered by ScaleNo and loaded into
        /// memory, then each Total row is matched in memory to its details and non-cash rows. A
        /// Total with no matching set of rows is left out of the result, and so is never passed to
        /// DeleteData. Presale/pickup details and return details are each added as their own
        /// one-line ticket.
        /// </summary>
        public override bool OutputData(MTStdScaleInfo scale, out MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception)
        {
            exception = null;
            trades = new MT_CMD_Data<MT_CMD_A046>();

            try
            {
                _waitHandle.WaitOne();

                // The context and its connection are disposed when the using block ends, including
                // when a query throws.
                using (TradeContext tradecontext = new TradeContext(GetConnectionString()))
                {
                    tradecontext.Connection.Open();

                    // Each ToList runs one query, so all later grouping and matching work on
                    // in-memory lists rather than the database.
                    List<Details> details = tradecontext.Details.Where(detail => detail.ScaleNo == scale.ScaleID).ToList();
                    List<NoCashDetails> nocashdetails = tradecontext.NoCashDetails.Where(nocashdetail => nocashdetail.ScaleNo == scale.ScaleID).ToList();
                    List<Total> totals = tradecontext.Total.Where(total => total.ScaleNo == scale.ScaleID).ToList();
                    List<MT_CMD_A046> lstTrade = new List<MT_CMD_A046>();

                    foreach (Total total in totals)
                    {
                        // First candidate set: details of the same ticket whose PrintTime equals
                        // the total's TradeTime exactly.
                        List<Details> trade = details.Where(detail => detail.TicketNo == total.TicketNo && detail.PrintTime == total.TradeTime).ToList();
                        DateTime start = total.TradeTime.AddDays(-3);
                        DateTime end = total.TradeTime;

                        // Second candidate set: details of the same ticket traded within the three
                        // days up to the total's time. For a total at 10:00 on the 5th, the window
                        // runs from 10:00 on the 2nd through 10:00 on the 5th, both ends included.
                        List<Details> tradegift = details.Where(detail => detail.TicketNo == total.TicketNo && detail.TradeTime >= start && detail.TradeTime <= end).ToList();
                        List<NoCashDetails> nocash = nocashdetails.Where(nocashdetail => nocashdetail.TicketNo == total.TicketNo && nocashdetail.TradeTime == total.TradeTime).ToList();

                        // Non-cash rows sharing a SubNo count once. Two rows with SubNo 3 plus one
                        // with SubNo 4 give 2.
                        int nocashSubno = nocash.GroupBy(o => o.SubNo).Count();

                        // A ticket is complete when its detail rows plus its distinct non-cash
                        // SubNos fill every sub-number below the total's own. Example: total SubNo
                        // 5, 3 details and 1 non-cash SubNo gives 3 + 1 = 4 = 5 - 1, a match. The
                        // exact PrintTime set is tried before the three-day set.
                        if (nocashSubno + trade.Count == total.SubNo - 1)
                        {
                            MT_CMD_A046 newtrade = new MT_CMD_A046();
                            newtrade.Details = GetTradeDetail(trade);
                            newtrade.NoCashDetails = GetNoCashDetail(nocash);
                            newtrade.Total = GetTotal(total);

                            // A complete ticket can consist only of non-cash rows. In that case
                            // the ticket's TicketNo, ScaleNo and Payment keep their defaults.
                            if (newtrade.Details.Length > 0)
                            {
                                newtrade.TicketNo = newtrade.Details[0].TicketNo;
                                newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                                newtrade.Payment = newtrade.Details[0].Payment;
                            }

                            lstTrade.Add(newtrade);
                        }
                        else if (nocashSubno + tradegift.Count == total.SubNo - 1)
                        {
                            // Same assembly as above, but using the three-day TradeTime set of
                            // details.
                            MT_CMD_A046 newtrade = new MT_CMD_A046();
                            newtrade.Details = GetTradeDetail(tradegift);
                            newtrade.NoCashDetails = GetNoCashDetail(nocash);
                            newtrade.Total = GetTotal(total);

                            if (newtrade.Details.Length > 0)
                            {
                                newtrade.TicketNo = newtrade.Details[0].TicketNo;
                                newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                                newtrade.Payment = newtrade.Details[0].Payment;
                            }

                            lstTrade.Add(newtrade);
                        }
                    }

                    //预售取货生成小票
                    List<Details> tradePreSales = details.Where(detail => (detail.Payment == (int)TradePayment.预售款 || detail.Payment == (int)TradePayment.提货)).ToList();
                    // Rows already placed in a matched ticket are not excluded here, so the same
                    // detail can appear in two trades of the output.
                    foreach (Details tradePreSale in tradePreSales)
                    {
                        MT_CMD_A046 newtrade = new MT_CMD_A046();
                        newtrade.Details = GetTradeDetail(new List<Details>() { tradePreSale });
                        // A synthetic total is built from the detail alone. It takes the detail's
                        // FlowNo, which DeleteData later uses to delete from both Total and
                        // Details, and SubNo is the detail's SubNo plus one. Money fields keep
                        // their defaults.
                        newtrade.Total = new TradeTotal() 
                        { 
                            TicketNo = tradePreSale.TicketNo,
                            ScaleNo = tradePreSale.ScaleNo,
                            TradeTime = tradePreSale.TradeTime,
                            IPPoint = tradePreSale.IPPoint,
                            SellType = tradePreSale.SellType,
                            Payment = tradePreSale.Payment,
                            FlowNo = tradePreSale.FlowNo,
                            SubNo = tradePreSale.SubNo + 1
                        };

                        lstTrade.Add(newtrade);
                    }

                    //退货需生成小票
                    List<Details> tradeBacks = details.Where(detail => (detail.SellType == (int)TradeType.退货)).ToList();
                    // Each return detail becomes its own ticket with a synthetic total, in the
                    // same way as the presale/pickup rows above.
                    foreach (Details tradeBack in tradeBacks)
                    {
                        MT_CMD_A046 newtrade = new MT_CMD_A046();
                        newtrade.Details = GetTradeDetail(new List<Details>() { tradeBack });
                        newtrade.Total = new TradeTotal()
                        {
                            TicketNo = tradeBack.TicketNo,
                            ScaleNo = tradeBack.ScaleNo,
                            TradeTime = tradeBack.TradeTime,
                            IPPoint = tradeBack.IPPoint,
                            SellType = tradeBack.SellType,
                            Payment = tradeBack.Payment,
                            FlowNo = tradeBack.FlowNo,
                            SubNo = tradeBack.SubNo + 1
                        };

                        lstTrade.Add(newtrade);
                    }

                    // Trades are ordered with matched tickets first, then presale/pickup tickets,
                    // then returns.
                    trades.Items = lstTrade.ToArray();

                    tradecontext.Connection.Close();
                }

                return true;
            }
            catch(Exception ex)
            {
                exception = new ReceiveTradeException(DBType + " Output Data Error", ErrorCodeEnum.SystemError, ex);
                return false;
            }
            finally
            {
                _waitHandle.Set();
            }
        }

        /// <summary>
        /// Copies each database row into a protocol TradeDetail at the same index, converting
        /// double columns to decimal. A NaN, infinite or out-of-range double makes the decimal cast
        /// throw OverflowException, which the calling OutputData turns into a false result. An
        /// empty list gives an empty array, not null.
        /// </summary>
        private TradeDetail[] GetTradeDetail(List<Details> data)
        {
            TradeDetail[] trades = new TradeDetail[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                TradeDetail newtrade = new TradeDetail()
                {
                    ArticleNo = data[i].ArticleNo,
                    BatchID = data[i].BatchID,
                    DateBak1 = data[i].DateBak1,
                    DateBak2 = data[i].DateBak2,
                    DateBak3 = data[i].DateBak3,
                    DeptNo = data[i].DeptNo,
                    Discount = data[i].Discount,
                    FlowNo = data[i].FlowNo,
                    GrossWeight = (decimal)data[i].GrossWeight,
                    IPPoint = data[i].IPPoint,
                    NumberBak1 = (decimal)data[i].NumberBak1,
                    NumberBak2 = (decimal)data[i].NumberBak2,
                    NumberBak3 = (decimal)data[i].NumberBak3,
                    OldPrice = (decimal)data[i].OldPrice,
                    OperatorNo = data[i].OperatorNo,
                    PaperType = data[i].PaperType,
                    Payment = data[i].Payment,
                    PluName = data[i].PluName,
                    PluNo = data[i].PluNo,
                    PluType = data[i].PluType,
                    PriceFlag = data[i].PriceFlag,
                    PrintTime = data[i].PrintTime,
                    Quantity = data[i].Quantity,
                    ScaleNo = data[i].ScaleNo,
                    SellType = data[i].SellType,
                    StoreType = data[i].StoreType,
                    StringBak1 = data[i].StringBak1,
                    StringBak2 = data[i].StringBak2,
                    StringBak3 = data[i].StringBak3,
                    SubNo = data[i].SubNo,
                    SubShopNo = data[i].SubShopNo,
                    Tare = (decimal)data[i].Tare,
                    TareType = data[i].TareType,
                    TicketNo = data[i].TicketNo,
                    TotalPrice = (decimal)data[i].TotalPrice,
                    TraceCode = data[i].TraceCode,
                    TradeTime = data[i].TradeTime,
                    UnitPrice = (decimal)data[i].UnitPrice,
                    Weight = (decimal)data[i].Weight,
                    StorageNo = data[i].StorageNo
                };
                trades[i] = newtrade;
            }

            return trades;
        }

        /// <summary>
        /// Index-for-index copy of non-cash rows, with the same double-to-decimal conversion and
        /// overflow behaviour as GetTradeDetail. An empty list yields an empty array.
        /// </summary>
        private NoCashDetail[] GetNoCashDetail(List<NoCashDetails> data)
        {
            NoCashDetail[] nocashes = new NoCashDetail[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                NoCashDetail newnocash = new NoCashDetail()
                {
                    CardNo = data[i].CardNo,
                    DateBak1 = data[i].DateBak1,
                    DateBak2 = data[i].DateBak2,
                    DateBak3 = data[i].DateBak3,
                    Discount = data[i].Discount,
                    FlowNo = data[i].FlowNo,
                    IPPoint = data[i].IPPoint,
                    NumberBak1 = (decimal)data[i].NumberBak1,
                    NumberBak2 = (decimal)data[i].NumberBak2,
                    NumberBak3 = (decimal)data[i].NumberBak3,
                    OperatorNo = data[i].OperatorNo,
                    PaperType = data[i].PaperType,
                    PayMoney = (decimal)data[i].PayMoney,
                    Payment = data[i].Payment,
                    PayTypeNo = data[i].PayTypeNo,
                    PluType = data[i].PluType,
                    RemainMoney = (decimal)data[i].RemainMoney,
                    ScaleNo = data[i].ScaleNo,
                    SellType = data[i].SellType,
                    SeqNo = data[i].SeqNo,
                    StringBak1 = data[i].StringBak1,
                    StringBak2 = data[i].StringBak2,
                    StringBak3 = data[i].StringBak3,
                    SubNo = data[i].SubNo,
                    TicketNo = data[i].TicketNo,
                    TradeTime = data[i].TradeTime
                };

                nocashes[i] = newnocash;
            }

            return nocashes;
        }

        /// <summary>
        /// Copies a Total row into a TradeTotal. DiscountPay is nullable in the row, and .Value
        /// requires it to be set. A row with null DiscountPay throws InvalidOperationException,
        /// which the calling OutputData reports as an output error.
        /// </summary>
        private TradeTotal GetTotal(Total data)
        {
            TradeTotal newtotal = new TradeTotal()
            {
                ActualPay = (decimal)data.ActualPay,
                CardDiscountSum = (decimal)data.CardDiscountSum,
                CardNo = data.CardNo,
                CashSum = (decimal)data.CashSum,
                DateBak1 = data.DateBak1,
                DateBak2 = data.DateBak2,
                DateBak3 = data.DateBak3,
                Discount = data.Discount,
                DiscountPay = (decimal)data.DiscountPay.Value,
                FlowNo = data.FlowNo,
                IPPoint = data.IPPoint,
                NoCashSum = (decimal)data.NoCashSum,
                NumberBak1 = (decimal)data.NumberBak1,
                NumberBak2 = (decimal)data.NumberBak2,
                NumberBak3 = (decimal)data.NumberBak3,
                OperatorNo = data.OperatorNo,
                Payment = data.Payment,
                RealSum = (decimal)data.RealSum,
                ScaleNo = data.ScaleNo,
                SellType = data.SellType,
                StringBak1 = data.StringBak1,
                StringBak2 = data.StringBak2,
                StringBak3 = data.StringBak3,
                SubNo = data.SubNo,
                TicketNo = data.TicketNo,
                TotalDiscountSum = (decimal)data.TotalDiscountSum,
                TotalRoundSum = (decimal)data.TotalRoundSum,
                TotalSum = (decimal)data.TotalSum,
                TradeTime = data.TradeTime,
                VipNo = data.VipNo,
                VipTotalDot = data.VipTotalDot,
                VipVoidDot = data.VipVoidDot
            };

            return newtotal;
        }

        /// <summary>
        /// Deletes the rows behind the given tickets over a plain SqlConnection, reusing one
        /// command. Total and detail rows are removed by FlowNo. Non-cash rows are removed per
        /// ticket by scale, trade time and ticket number. A statement that matches no rows is
        /// logged with Result = 0 and is not treated as an error.
        /// </summary>
        public override bool DeleteData(MTStdScaleInfo scale, MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception)
        {
            exception = null;
            try
            {
                // The gate is taken before the null checks. The early returns below still pass
                // through finally, so the gate is always set again.
                _waitHandle.WaitOne();

                // Null scale, trades or Items each count as nothing to delete and report success.
                if (scale == null)
                {
                    return true;
                }
                if (trades == null)
                {
                    return true;
                }
                if (trades.Items == null)
                {
                    return true;
                }

                //直接删除指定小票
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(GetConnectionString()))
                {
                    conn.Open();

                    System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                    command.Connection = conn;

                    // Holds the affected row count of the last statement, used only for the debug
                    // log.
                    int iCount = 0;
                    foreach (var trade in trades.Items)
                    {
                        if (trade.Total != null)
                        {
                            // Parameters are cleared before every statement because the command is
                            // reused. Without this, the previous statement's parameters would
                            // still be attached to the next one.
                            command.Parameters.Clear();
                            command.CommandText = @"Delete From Total Where FlowNo = @FlowNo";
                            command.Parameters.AddWithValue("FlowNo", trade.Total.FlowNo);

                            iCount = command.ExecuteNonQuery();
                            MTLogger.WriteLog("Delete Total = " + trade.Total.FlowNo + " Result = " + iCount.ToString(), LogLevel.Debug);
                        }

                        // Details are deleted one FlowNo at a time, so a ticket with three details
                        // issues three DELETE statements.
                        if (trade.Details != null && trade.Details.Length > 0)
                        {
                            foreach (var detail in trade.Details)
                            {
                                command.Parameters.Clear();
                                command.CommandText = @"Delete From Details Where FlowNo = @FlowNo";
                                command.Parameters.AddWithValue("FlowNo", detail.FlowNo);

                                iCount = command.ExecuteNonQuery();
                                MTLogger.WriteLog("Delete Details = " + detail.FlowNo + " Result = " + iCount.ToString(), LogLevel.Debug);

                            }
                        }

                        if (trade.NoCashDetails != null && trade.NoCashDetails.Length > 0)
                        {

                            command.Parameters.Clear();
                            // Only the first non-cash row's ScaleNo, TradeTime and TicketNo are
                            // used. One statement therefore removes every non-cash row of that
                            // ticket, whatever its SubNo.
                            command.CommandText = @"Delete From NoCashDetails Where ScaleNo = @ScaleNo and TradeTime = @TradeTime and TicketNo = @TicketNo";
                            command.Parameters.AddWithValue("ScaleNo", trade.NoCashDetails[0].ScaleNo);
                            command.Parameters.AddWithValue("TradeTime", trade.NoCashDetails[0].TradeTime);
                            command.Parameters.AddWithValue("TicketNo", trade.NoCashDetails[0].TicketNo);

                            iCount = command.ExecuteNonQuery();
                            MTLogger.WriteLog("Delete NoCashDetails = " + trade.NoCashDetails[0].ScaleNo.ToString() + " Result = " + iCount.ToString(), LogLevel.Debug);
                        }
                    }

                    conn.Close();
                }

                // Success means every statement ran. It does not mean any row was actually found.
                return true;

            }
            catch(Exception ex)
            {
                exception = new ReceiveTradeException(DBType + " Delete Data Error", ErrorCodeEnum.SystemError, ex);
                return false;
            }
            finally
            {
                _waitHandle.Set();
            }
        }

        /// <summary>
        /// Multi-scale version of OutputData. It issues one query per table for all scales at once,
        /// then splits the rows per scale and hands them to GetScaleTrades. The result is keyed by
        /// DeviceID.
        /// </summary>
        public override bool OutputData(List<MTStdScaleInfo> scales, out Dictionary<string, MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception)
        {
            exception = null;
            trades = new Dictionary<string, MT_CMD_Data<MT_CMD_A046>>();
            // Evaluated before the try block, so a null scales list throws straight to the caller,
            // and the gate is neither taken nor set.
            List<int> scaleids = scales.Select(o => o.ScaleID).ToList();

            try
            {
                _waitHandle.WaitOne();

                using (TradeContext tradecontext = new TradeContext(GetConnectionString()))
                {
                    tradecontext.Connection.Open();

                    // LINQ to SQL translates scaleids.Contains into an IN list over the given
                    // scale numbers.
                    List<Details> details = tradecontext.Details.Where(detail => scaleids.Contains(detail.ScaleNo)).ToList();
                    List<NoCashDetails> nocashdetails = tradecontext.NoCashDetails.Where(nocashdetail => scaleids.Contains(nocashdetail.ScaleNo)).ToList();
                    List<Total> totals = tradecontext.Total.Where(total => scaleids.Contains(total.ScaleNo)).ToList();

                    // Each scale's slice is taken from the already-loaded lists, so no further
                    // database round trips happen inside this loop.
                    foreach (MTStdScaleInfo scale in scales)
                    {
                        MT_CMD_Data<MT_CMD_A046> scaletrades = GetScaleTrades(
                            details.Where(o => o.ScaleNo == scale.ScaleID).ToList(),
                            nocashdetails.Where(o => o.ScaleNo == scale.ScaleID).ToList(),
                            totals.Where(o => o.ScaleNo == scale.ScaleID).ToList());

                        // When two scales share a DeviceID, only the first one's trades are kept.
                        // Example: scales 1 and 2 both with DeviceID "A" give one entry holding
                        // scale 1's trades, and scale 2's trades are computed and dropped.
                        if (!trades.ContainsKey(scale.DeviceID))
                        {
                            trades.Add(scale.DeviceID, scaletrades);
                        }
                    }

                    tradecontext.Connection.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                exception = new ReceiveTradeException(DBType + " Output Data Error", ErrorCodeEnum.SystemError, ex);
                return false;
            }
            finally
            {
                _waitHandle.Set();
            }
        }

        /// <summary>
        /// Deletes the tickets of several scales in one connection, using the same per-ticket
        /// statements as the single-scale DeleteData.
        /// </summary>
        public override bool DeleteData(List<MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception)
        {
            exception = null;
            try
            {
                _waitHandle.WaitOne();

                // A null list counts as nothing to delete and returns true. An empty list also
                // returns true, after opening and closing a connection.
                if (trades == null)
                {
                    return true;
                }

                //直接删除指定小票
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(GetConnectionString()))
                {
                    conn.Open();

                    System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand();
                    command.Connection = conn;

                    int count;
                    foreach (MT_CMD_Data<MT_CMD_A046> data in trades)
                    {
                        // Items is enumerated without a null check. A null Items on any element
                        // throws, the catch reports it as a delete error, and rows deleted before
                        // that point stay deleted.
                        foreach (MT_CMD_A046 trade in data.Items)
                        {
                            if (trade.Total != null)
                            {
                                command.Parameters.Clear();
                                command.CommandText = @"Delete From Total Where FlowNo = @FlowNo";
                                command.Parameters.AddWithValue("FlowNo", trade.Total.FlowNo);

                                count = command.ExecuteNonQuery();
                                MTLogger.WriteLog("Delete Total = " + trade.Total.FlowNo + " Result = " + count.ToString(), LogLevel.Debug);
                            }

                            if (trade.Details != null && trade.Details.Length > 0)
                            {
                                foreach (var detail in trade.Details)
                                {
                                    command.Parameters.Clear();
                                    command.CommandText = @"Delete From Details Where FlowNo = @FlowNo";
                                    command.Parameters.AddWithValue("FlowNo", detail.FlowNo);

                                    count = command.ExecuteNonQuery();
                                    MTLogger.WriteLog("Delete Details = " + detail.FlowNo + " Result = " + count.ToString(), LogLevel.Debug);

                                }
                            }

                            // As in the single-scale DeleteData, the first non-cash row's scale,
                            // time and ticket identify the whole ticket, so one statement clears
                            // all its non-cash rows.
                            if (trade.NoCashDetails != null && trade.NoCashDetails.Length > 0)
                            {
                                command.Parameters.Clear();
                                command.CommandText = @"Delete From NoCashDetails Where ScaleNo = @ScaleNo and TradeTime = @TradeTime and TicketNo = @TicketNo";
                                command.Parameters.AddWithValue("ScaleNo", trade.NoCashDetails[0].ScaleNo);
                                command.Parameters.AddWithValue("TradeTime", trade.NoCashDetails[0].TradeTime);
                                command.Parameters.AddWithValue("TicketNo", trade.NoCashDetails[0].TicketNo);

                                count = command.ExecuteNonQuery();
                                MTLogger.WriteLog("Delete NoCashDetails = " + trade.NoCashDetails[0].ScaleNo.ToString() + " Result = " + count.ToString(), LogLevel.Debug);
                            }
                        }
                    }

                    conn.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                exception = new ReceiveTradeException(DBType + " Delete Data Error", ErrorCodeEnum.SystemError, ex);
                return false;
            }
            finally
            {
                _waitHandle.Set();
            }
        }

        #region help methods

        /// <summary>
        /// The config file is re-read on every call, so a change to the settings takes effect on
        /// the next operation without calling Init again.
        /// </summary>
        private string GetConnectionString()
        {
            SqlServerSettings sqlsetting = ConfigManager.ReadConfig<SqlServerSettings>(ConfigFile);

            // When the Enctypt flag is set, the stored user name and password are decrypted with
            // the file's MD5Key before use. Otherwise they are used as written.
            if (sqlsetting.Enctypt)
            {
                sqlsetting.UserName = EncryptManager.Decrypt(sqlsetting.UserName, sqlsetting.MD5Key);
                sqlsetting.Password = EncryptManager.Decrypt(sqlsetting.Password, sqlsetting.MD5Key);
            }

            string constr;
            // Uses SQL Server authentication with an explicit user id and password, not integrated
            // security. Connect Timeout is in seconds.
            constr = "user id=" + sqlsetting.UserName + ";password=" + sqlsetting.Password + ";";
            constr += "Database=" + sqlsetting.Database + ";Data Source=" + sqlsetting.Server + ";";
            constr += "Connect Timeout=15";

            return constr;
        }

        /// <summary>
        /// Inserts each detail whose FlowNo is not yet in the Details table. ScaleType is taken
        /// from the scale argument rather than from the detail itself. Any exception is returned as
        /// SaveDataError through the ref parameter. Rows inserted before the failure stay
        /// committed.
        /// </summary>
        private bool SaveDetails(MTStdScaleInfo scale, TradeDetail[] data, ref ReceiveTradeException exception)
        {
            try
            {
                using (TradeContext tradecontext = new TradeContext(GetConnectionString()))
                {
                    tradecontext.Connection.Open();
                    
                    foreach (TradeDetail item in data)
                    {
                        // One lookup query per item. Existence by FlowNo is the only duplicate
                        // rule; other columns are not compared.
                        List<Details> details = (from detail in tradecontext.Details
                                                 where detail.FlowNo == item.FlowNo
                                                 select detail).ToList();

                        // An existing FlowNo means the detail was already saved, for example by an
                        // earlier resend, so it is skipped silently.
                        if (details.Count <= 0)
                        {
                            Details newdetail = new Details()
                            {
                                ArticleNo = item.ArticleNo,
                                BatchID = item.BatchID,
                                DateBak1 = item.DateBak1,
                                DateBak2 = item.DateBak2,
                                DateBak3 = item.DateBak3,
                                DeptNo = item.DeptNo,
                                Discount = item.Discount,
                                FlowNo = item.FlowNo,
                                GrossWeight = (double)item.GrossWeight,
                                IPPoint = item.IPPoint,
                                NumberBak1 = (double)item.NumberBak1,
                                NumberBak2 = (double)item.NumberBak2,
                                NumberBak3 = (double)item.NumberBak3,
                                OldPrice = (double)item.OldPrice,
                                OperatorNo = item.OperatorNo,
                                PaperType = item.PaperType,
                                Payment = item.Payment,
                                PluName = item.PluName,
                                PluNo = item.PluNo,
                                PluType = item.PluType,
                                PriceFlag = item.PriceFlag,
                                PrintTime = item.PrintTime,
                                Quantity = item.Quantity,
                                ScaleNo = item.ScaleNo,
                                ScaleType = scale.ScaleType.ToString(),
                                SellType = item.SellType,
                                StoreType = item.StoreType,
                                StringBak1 = item.StringBak1,
                                StringBak2 = item.StringBak2,
                                StringBak3 = item.StringBak3,
                                SubNo = item.SubNo,
                                SubShopNo = item.SubShopNo,
                                Tare = (double)item.Tare,
                                TareType = item.TareType,
                                TicketNo = item.TicketNo,
                                TotalPrice = (double)item.TotalPrice,
                                TraceCode = item.TraceCode,
                                TradeTime = item.TradeTime,
                                UnitPrice = (double)item.UnitPrice,
                                Weight = (double)item.Weight,
                                StorageNo = item.StorageNo
                            };

                            tradecontext.Details.InsertOnSubmit(newdetail);
                            // Each insert is submitted on its own. If the same FlowNo appears
                            // twice in one array, the second lookup sees the first insert and
                            // skips it.
                            tradecontext.SubmitChanges();
                        }
                    }
                    
                    tradecontext.Connection.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                // The message joins DBType and the text without a space, so it reads like
                // "SqlServerSave Data Error" when DBType is "SqlServer".
                exception = new ReceiveTradeException(DBType + "Save Data Error", ErrorCodeEnum.SaveDataError, ex);
                return false;
            }
        }

        /// <summary>
        /// Same insert-if-missing pattern as SaveDetails, applied to non-cash payment rows and
        /// keyed on FlowNo. ScaleType again comes from the scale argument.
        /// </summary>
        private bool SaveNoCashDetails(MTStdScaleInfo scale, NoCashDetail[] data, ref ReceiveTradeException exception)
        {
            try
            {
                using (TradeContext tradecontext = new TradeContext(GetConnectionString()))
                {
                    tradecontext.Connection.Open();
                    
                    foreach (NoCashDetail item in data)
                    {
                        // Non-cash rows are deduplicated by FlowNo here, while deletion removes
                        // them by scale, time and ticket.
                        List<NoCashDetails> details = (from detail in tradecontext.NoCashDetails
                                                       where detail.FlowNo == item.FlowNo
                                                       select detail).ToList();

                        if (details.Count <= 0)
                        {
                            NoCashDetails newdetail = new NoCashDetails()
                            {
                                CardNo = item.CardNo,
                                DateBak1 = item.DateBak1,
                                DateBak2 = item.DateBak2,
                                DateBak3 = item.DateBak3,
                                Discount = item.Discount,
                                FlowNo = item.FlowNo,
                                IPPoint = item.IPPoint,
                                NumberBak1 = (double)item.NumberBak1,
                                NumberBak2 = (double)item.NumberBak2,
                                NumberBak3 = (double)item.NumberBak3,
                                OperatorNo = item.OperatorNo,
                                PaperType = item.PaperType,
                                PayMoney = (double)item.PayMoney,
                                Payment = item.Payment,
                                PayTypeNo = item.PayTypeNo,
                                PluType = item.PluType,
                                RemainMoney = (double)item.RemainMoney,
                                ScaleNo = item.ScaleNo,
                                ScaleType = scale.ScaleType.ToString(),
                                SellType = item.SellType,
                                SeqNo = item.SeqNo,
                                StringBak1 = item.StringBak1,
                                StringBak2 = item.StringBak2,
                                StringBak3 = item.StringBak3,
                                SubNo = item.SubNo,
                                TicketNo = item.TicketNo,
                                TradeTime = item.TradeTime
                            };

                            tradecontext.NoCashDetails.InsertOnSubmit(newdetail);
                            // Submitted per row, so a failure part-way leaves the earlier non-cash
                            // rows stored.
                            tradecontext.SubmitChanges();
                        }
                    }

                    tradecontext.Connection.Close();
                }

                return true;
            }
            catch (Exception ex)
            {
                exception = new ReceiveTradeException(DBType + "Save Data Error", ErrorCodeEnum.SaveDataError, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes a single Total row unless one with the same FlowNo already exists. An existing
        /// row makes the call succeed without changing anything.
        /// </summary>
        private bool SaveTotal(MTStdScaleInfo scale, TradeTotal data, ref ReceiveTradeException exception)
        {
            try
            {
                using (TradeContext tradecontext = new TradeContext(GetConnectionString()))
                {
                    tradecontext.Connection.Open();
                    
                    List<Total> total = (from t in tradecontext.Total
                                         where t.FlowNo == data.FlowNo
                                         select t).ToList();

                    // A resent total is treated as already saved and counts as success.
                    if (total.Count > 0)
                    {
                        tradecontext.Connection.Close();
                        return true;
                    }

                    // Decimal amounts are stored as double columns. DiscountPay goes to a nullable
                    // column, so a value read back through GetTotal needs it set.
                    Total newtotal = new Total()
                    {
                        ActualPay = (double)data.ActualPay,
                        CardDiscountSum = (double)data.CardDiscountSum,
                        CardNo = data.CardNo,
                        CashSum = (double)data.CashSum,
                        DateBak1 = data.DateBak1,
                        DateBak2 = data.DateBak2,
                        DateBak3 = data.DateBak3,
                        Discount = data.Discount,
                        DiscountPay = (double?)data.DiscountPay,
                        FlowNo = data.FlowNo,
                        IPPoint = data.IPPoint,
                        NoCashSum = (double)data.NoCashSum,
                        NumberBak1 = (double)data.NumberBak1,
                        NumberBak2 = (double)data.NumberBak2,
                        NumberBak3 = (double)data.NumberBak3,
                        OperatorNo = data.OperatorNo,
                        Payment = data.Payment,
                        RealSum = (double)data.RealSum,
                        ScaleNo = data.ScaleNo,
                        ScaleType = scale.ScaleType.ToString(),
                        SellType = data.SellType,
                        StringBak1 = data.StringBak1,
                        StringBak2 = data.StringBak2,
                        StringBak3 = data.StringBak3,
                        SubNo = data.SubNo,
                        TicketNo = data.TicketNo,
                        TotalDiscountSum = (double)data.TotalDiscountSum,
                        TotalRoundSum = (double)data.TotalRoundSum,
                        TotalSum = (double)data.TotalSum,
                        TradeTime = data.TradeTime,
                        VipNo = data.VipNo,
                        VipTotalDot = data.VipTotalDot,
                        VipVoidDot = data.VipVoidDot
                    };

                    tradecontext.Total.InsertOnSubmit(newtotal);
                    // SubmitChanges inserts the row and commits it before the context is disposed.
                    tradecontext.SubmitChanges();
                }

                return true;
            }
            catch (Exception ex)
            {
                exception = new ReceiveTradeException(DBType + "Save Data Error", ErrorCodeEnum.SaveDataError, ex);
                return false;
            }
        }

        /// <summary>
        /// Builds one scale's trades from rows already loaded into memory. It uses the same
        /// matching rule as the single-scale OutputData, comparing details plus distinct non-cash
        /// SubNos against total SubNo minus one. Presale and return details are then added as
        /// one-line tickets. It touches no database and no gate, so callers own both.
        /// </summary>
        private MT_CMD_Data<MT_CMD_A046> GetScaleTrades(List<Details> details, List<NoCashDetails> nocashdetails, List<Total> totals)
        {
            List<MT_CMD_A046> lstTrade = new List<MT_CMD_A046>();
            MT_CMD_Data<MT_CMD_A046> trades = new MT_CMD_Data<MT_CMD_A046>();

            // A Total whose rows do not add up under either candidate set yields no trade, so its
            // rows stay in the database.
            foreach (Total total in totals)
            {
                List<Details> trade = details.Where(detail => detail.TicketNo == total.TicketNo && detail.PrintTime == total.TradeTime).ToList();
                DateTime start = total.TradeTime.AddDays(-3);
                DateTime end = total.TradeTime;

                List<Details> tradegift = details.Where(detail => detail.TicketNo == total.TicketNo && detail.TradeTime >= start && detail.TradeTime <= end).ToList();
                List<NoCashDetails> nocash = nocashdetails.Where(nocashdetail => nocashdetail.TicketNo == total.TicketNo && nocashdetail.TradeTime == total.TradeTime).ToList();

                // Distinct SubNo count. Several non-cash rows of one payment sub-number count as
                // one line of the ticket.
                int nocashSubno = nocash.GroupBy(o => o.SubNo).Count();

                // Example: total SubNo 4, 2 exact-time details and 1 distinct non-cash SubNo give
                // 2 + 1 = 3 = 4 - 1, so the exact set is used. Only if this fails is the three-day
                // set tried.
                if (nocashSubno + trade.Count == total.SubNo - 1)
                {
                    MT_CMD_A046 newtrade = new MT_CMD_A046();
                    newtrade.Details = GetTradeDetail(trade);
                    newtrade.NoCashDetails = GetNoCashDetail(nocash);
                    newtrade.Total = GetTotal(total);

                    if (newtrade.Details.Length > 0)
                    {
                        newtrade.TicketNo = newtrade.Details[0].TicketNo;
                        newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                        newtrade.Payment = newtrade.Details[0].Payment;
                    }

                    lstTrade.Add(newtrade);
                }
                else if (nocashSubno + tradegift.Count == total.SubNo - 1)
                {
                    MT_CMD_A046 newtrade = new MT_CMD_A046();
                    newtrade.Details = GetTradeDetail(tradegift);
                    newtrade.NoCashDetails = GetNoCashDetail(nocash);
                    newtrade.Total = GetTotal(total);

                    if (newtrade.Details.Length > 0)
                    {
                        newtrade.TicketNo = newtrade.Details[0].TicketNo;
                        newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                        newtrade.Payment = newtrade.Details[0].Payment;
                    }

                    lstTrade.Add(newtrade);
                }
            }

            //预售取货生成小票
            List<Details> tradePreSales = details.Where(detail => (detail.Payment == (int)TradePayment.预售款 || detail.Payment == (int)TradePayment.提货
                || detail.Payment == 2 || detail.Payment == 3 || detail.Payment == 4)).ToList();
            // Besides TradePayment.预售款 and TradePayment.提货, details with Payment 2, 3 or 4 are
            // also turned into their own tickets here. The single-scale OutputData does not
            // include these values.
            foreach (Details tradePreSale in tradePreSales)
            {
                MT_CMD_A046 newtrade = new MT_CMD_A046();
                newtrade.Details = GetTradeDetail(new List<Details>() { tradePreSale });
                // Details always has exactly one element here, so indexing [0] cannot fail. These
                // header fields are set here, but not in the single-scale OutputData.
                newtrade.TicketNo = newtrade.Details[0].TicketNo;
                newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                newtrade.Payment = newtrade.Details[0].Payment;
                // The synthetic total carries the detail's TotalPrice as TotalSum. Its SubNo is
                // the detail's SubNo plus one, so that SubNo minus one equals the single line it
                // covers.
                newtrade.Total = new TradeTotal()
                {
                    TicketNo = tradePreSale.TicketNo,
                    ScaleNo = tradePreSale.ScaleNo,
                    TradeTime = tradePreSale.TradeTime,
                    IPPoint = tradePreSale.IPPoint,
                    SellType = tradePreSale.SellType,
                    Payment = tradePreSale.Payment,
                    FlowNo = tradePreSale.FlowNo,
                    TotalSum = (decimal)tradePreSale.TotalPrice,
                    SubNo = tradePreSale.SubNo + 1
                };

                lstTrade.Add(newtrade);
            }

            //退货需生成小票
            List<Details> tradeBacks = details.Where(detail => (detail.SellType == (int)TradeType.退货)).ToList();
            // Every return detail becomes a separate ticket, even if it was already part of a
            // matched ticket above.
            foreach (Details tradeBack in tradeBacks)
            {
                MT_CMD_A046 newtrade = new MT_CMD_A046();
                newtrade.Details = GetTradeDetail(new List<Details>() { tradeBack });
                newtrade.TicketNo = newtrade.Details[0].TicketNo;
                newtrade.ScaleNo = newtrade.Details[0].ScaleNo;
                newtrade.Payment = newtrade.Details[0].Payment;
                newtrade.Total = new TradeTotal()
                {
                    TicketNo = tradeBack.TicketNo,
                    ScaleNo = tradeBack.ScaleNo,
                    TradeTime = tradeBack.TradeTime,
                    IPPoint = tradeBack.IPPoint,
                    SellType = tradeBack.SellType,
                    Payment = tradeBack.Payment,
                    FlowNo = tradeBack.FlowNo,
                    TotalSum = (decimal)tradeBack.TotalPrice,
                    SubNo = tradeBack.SubNo + 1
                };

                lstTrade.Add(newtrade);
            }

            // An empty scale produces a data object with an empty Items array, not null.
            // DeleteData can therefore iterate it without failing.
            trades.Items = lstTrade.ToArray();
            return trades;
        }

        #endregion
    }
}
