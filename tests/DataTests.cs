/*
 * Exercises the database component against one StandIn server shared by every test in the class.
 * Save and Output wrap SaveData and OutputData for a single scale and fail the test with the
 * returned exception's text. Each test writes under its own scale numbers, so its reads are not
 * disturbed by rows the other tests leave in the same database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MTCommonAgent.ReceiveTradeTask.Interface;
using MTCommonAgent.ReceiveTradeTask.Interface.DBComponent;
using MTCommonAgent.ReceiveTradeTask.SqlServer.Entity;
using MTStdDataExchange.Entity;
using Xunit;

namespace Tests
{
    public class DataTests : IClassFixture<StandIn>
    {
        readonly StandIn server;
        /// <summary>
        /// One component, built with the right password, serves every test here; only the failure
        /// test builds another.
        /// </summary>
        readonly IDBComponent component;

        public DataTests(StandIn server)
        {
            this.server = server;
            component = server.Component();
        }

        void Save(int scale, params MT_CMD_A046[] trades)
        {
            foreach (MT_CMD_A046 trade in trades)
            {
                Assert.True(component.SaveData(Sales.Scale(scale), trade, out ReceiveTradeException exception), exception?.ToString());
            }
        }

        MT_CMD_A046[] Output(int scale)
        {
            Assert.True(component.OutputData(Sales.Scale(scale), out MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception), exception?.ToString());
            return trades.Items;
        }

        [Fact]
        public void SavedSalesComeBackAsReceipts()
        {
            // Ticket 11 (payment 预售款) and ticket 12 (sell type 退货) are saved as bare lines with no
            // total, yet the test expects both back as receipts.
            TradeDetail preSale = Sales.Detail(1, 11, 1);
            preSale.Payment = (int)TradePayment.预售款;
            TradeDetail back = Sales.Detail(1, 12, 1);
            back.SellType = (int)TradeType.退货;
            MT_CMD_A046[] sales = { Sales.Ticket(1, 10, 2), Sales.Line(preSale), Sales.Line(back) };
            // Saving the same three sales twice checks that a repeat save does not duplicate
            // lines: ticket 10 must still have just two details and one non-cash line.
            Save(1, sales);
            Save(1, sales);

            MT_CMD_A046[] receipts = Output(1);

            Assert.Equal(3, receipts.Length);
            MT_CMD_A046 ticket = receipts.Single(r => r.Total.TicketNo == 10);
            Assert.Equal(new[] { "D1-10-1", "D1-10-2" }, ticket.Details.Select(d => d.FlowNo).OrderBy(f => f));
            Assert.Equal("N1-10", ticket.NoCashDetails.Single().FlowNo);
            Assert.Equal(Sales.Time, ticket.Total.TradeTime);
            Assert.Equal(1, ticket.ScaleNo);
            Assert.Equal(12.5m, ticket.Details[0].TotalPrice);
            Assert.Equal("D1-11-1", receipts.Single(r => r.Total.TicketNo == 11).Details.Single().FlowNo);
            // Ticket 12's only saved line has SubNo 1, but its returned total is expected to carry
            // SubNo 2.
            Assert.Equal(2, receipts.Single(r => r.Total.TicketNo == 12).Total.SubNo);
        }

        [Fact]
        public async Task SalesSavedAtOnceAreStoredOnce()
        {
            MT_CMD_A046[] sales = Enumerable.Range(90, 20).Select(ticket => Sales.Ticket(9, ticket, 10)).ToArray();
            // The second set lists tickets and their details in reverse and has no non-cash lines
            // or totals, so concurrent saves reach the same rows in a different order and with
            // different content.
            MT_CMD_A046[] reversed = sales.Reverse().Select(sale =>
                new MT_CMD_A046 { TicketNo = sale.TicketNo, ScaleNo = sale.ScaleNo, Details = sale.Details.Reverse().ToArray() }).ToArray();

            // Eight long-running tasks, each on its own thread, save the whole set at once,
            // alternating between the two orders; every receipt must still come back once with
            // exactly its ten details.
            await Task.WhenAll(Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => Save(9, i % 2 == 0 ? sales : reversed), TaskCreationOptions.LongRunning)));

            MT_CMD_A046[] receipts = Output(9);

            Assert.Equal(20, receipts.Length);
            Assert.All(receipts, receipt => Assert.Equal(10, receipt.Details.Length));
        }

        [Fact]
        public void TicketComesBackOnlyWhenAllItsLinesAreThere()
        {
            // Ticket 70 keeps its total but loses one of its two details, ticket 71 was printed
            // two days before Sales.Time and ticket 72 four days before; only 71 is expected back.
            MT_CMD_A046 missingLine = Sales.Ticket(7, 70, 2);
            missingLine.Details = missingLine.Details.Take(1).ToArray();
            MT_CMD_A046 printedEarlier = Sales.Ticket(7, 71, 2);
            foreach (TradeDetail detail in printedEarlier.Details)
                detail.PrintTime = detail.TradeTime = Sales.Time.AddDays(-2);
            MT_CMD_A046 tooOld = Sales.Ticket(7, 72, 1);
            tooOld.Details[0].PrintTime = tooOld.Details[0].TradeTime = Sales.Time.AddDays(-4);
            Save(7, missingLine, printedEarlier, tooOld);

            Assert.Equal(71, Output(7).Single().Total.TicketNo);
        }

        [Fact]
        public void SeveralScalesComeBackUnderTheirDeviceIDs()
        {
            Save(2, Sales.Ticket(2, 20, 1));
            TradeDetail paid = Sales.Detail(3, 31, 1);
            // Payment is set to the raw value 3, and ticket 31, saved as a bare line, is still
            // expected back under device3.
            paid.Payment = 3;
            Save(3, Sales.Ticket(3, 30, 3), Sales.Line(paid));

            // The list overload returns a dictionary keyed by each scale's DeviceID, which
            // Sales.Scale makes "device" plus the scale number.
            Assert.True(component.OutputData(new List<MTStdScaleInfo> { Sales.Scale(2), Sales.Scale(3) },
                out Dictionary<string, MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception), exception?.ToString());

            Assert.Equal(20, trades["device2"].Items.Single().Total.TicketNo);
            Assert.Equal(3, trades["device3"].Items.Single(r => r.Total.TicketNo == 30).Details.Length);
            Assert.Equal("D3-31-1", trades["device3"].Items.Single(r => r.Total.TicketNo == 31).Details.Single().FlowNo);
        }

        [Fact]
        public void DeletedReceiptsAreGone()
        {
            Save(4, Sales.Ticket(4, 40, 2));
            Save(5, Sales.Ticket(5, 50, 1));
            // Scale 6 also holds a bare line for ticket 60 beside the complete ticket 61.
            Save(6, Sales.Line(Sales.Detail(6, 60, 1)), Sales.Ticket(6, 61, 1));
            ReceiveTradeException exception;

            Assert.True(component.DeleteData(Sales.Scale(4), new MT_CMD_Data<MT_CMD_A046> { Items = Output(4) }, out exception), exception?.ToString());
            // The list overload gets no scale info, only the items read back from scales 5 and 6,
            // deleted in one call.
            Assert.True(component.DeleteData(new List<MT_CMD_Data<MT_CMD_A046>> {
                new MT_CMD_Data<MT_CMD_A046> { Items = Output(5) }, new MT_CMD_Data<MT_CMD_A046> { Items = Output(6) } }, out exception), exception?.ToString());

            Assert.Empty(Output(4));
            Assert.Empty(Output(5));
            Assert.Empty(Output(6));
        }

        [Fact]
        public void DatabaseFailureIsReported()
        {
            // A component whose stored password is wrong: each call must return false and set the
            // exception code rather than throw.
            IDBComponent refused = server.Component("wrong");
            ReceiveTradeException exception;

            Assert.False(refused.SaveData(Sales.Scale(8), Sales.Ticket(8, 80, 1), out exception));
            Assert.Equal(ErrorCodeEnum.SaveDataError, exception.ErrorCode);
            Assert.False(refused.OutputData(Sales.Scale(8), out MT_CMD_Data<MT_CMD_A046> trades, out exception));
            Assert.Equal(ErrorCodeEnum.SystemError, exception.ErrorCode);
            // OutputData must hand back a non-null result even on failure, since the test fills
            // its Items to feed DeleteData.
            trades.Items = new[] { Sales.Ticket(8, 80, 1) };
            Assert.False(refused.DeleteData(Sales.Scale(8), trades, out exception));
            Assert.Equal(ErrorCodeEnum.SystemError, exception.ErrorCode);
        }
    }
}
