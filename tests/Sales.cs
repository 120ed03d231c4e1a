/*
 * Builds trade entities for the tests by reflection: every string property holds its own name,
 * every DateTime the fixed Time, and scale, ticket, sub number and flow number come from the
 * arguments. Ticket numbers lines in order, so Ticket(1, 10, 2) gives details D1-10-1 and D1-10-2
 * with SubNo 1 and 2, a non-cash line N1-10 with SubNo 3 and a total T1-10 with SubNo 4.
 */
using System;
using System.Linq;
using MTStdDataExchange.Entity;

namespace Tests
{
    /// <summary>Sales as a scale sends them: every text filled, every date in SQL datetime's range.</summary>
    static class Sales
    {
        public static readonly DateTime Time = new DateTime(2026, 12, 10, 12, 0, 0);

        static T Filled<T>(int scale, int ticket, int subNo, string flowNo) where T : new()
        {
            T item = new T();
            foreach (var property in typeof(T).GetProperties())
            {
                if (property.PropertyType == typeof(string))
                    property.SetValue(item, property.Name);
                else if (property.PropertyType == typeof(DateTime))
                    property.SetValue(item, Time);
            }
            // These four are set after the loop, so FlowNo overrides the name the loop wrote; T
            // must have all four, or GetProperty returns null and SetValue throws.
            typeof(T).GetProperty("ScaleNo").SetValue(item, scale);
            typeof(T).GetProperty("TicketNo").SetValue(item, ticket);
            typeof(T).GetProperty("SubNo").SetValue(item, subNo);
            typeof(T).GetProperty("FlowNo").SetValue(item, flowNo);
            return item;
        }

        public static TradeDetail Detail(int scale, int ticket, int subNo)
        {
            TradeDetail detail = Filled<TradeDetail>(scale, ticket, subNo, "D" + scale + "-" + ticket + "-" + subNo);
            detail.TotalPrice = 12.5m;
            return detail;
        }

        /// <summary>A complete ticket: its details and one non-cash line, then its total.</summary>
        public static MT_CMD_A046 Ticket(int scale, int ticket, int details)
        {
            return new MT_CMD_A046
            {
                TicketNo = ticket,
                ScaleNo = scale,
                Details = Enumerable.Range(1, details).Select(i => Detail(scale, ticket, i)).ToArray(),
                NoCashDetails = new[] { Filled<NoCashDetail>(scale, ticket, details + 1, "N" + scale + "-" + ticket) },
                Total = Filled<TradeTotal>(scale, ticket, details + 2, "T" + scale + "-" + ticket)
            };
        }

        public static MT_CMD_A046 Line(TradeDetail detail)
        {
            // A sale holding one detail and no non-cash line or total.
            return new MT_CMD_A046 { TicketNo = detail.TicketNo, ScaleNo = detail.ScaleNo, Details = new[] { detail } };
        }

        public static MTStdScaleInfo Scale(int id)
        {
            return new MTStdScaleInfo { ScaleID = id, DeviceID = "device" + id, ScaleType = "bPlus" };
        }
    }
}
