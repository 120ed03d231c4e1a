/*
 * Maps the Trade database for LINQ to SQL. All contexts share one attribute-based mapping source,
 * and each constructor call opens its own connection string. The three properties give the
 * trade-line, non-cash payment and ticket-total tables, asking the context for the table on every
 * read.
 */
namespace MTCommonAgent.ReceiveTradeTask.SqlServer
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	
	/// <summary>
	/// The trade database (src/Trade.sql) as LINQ to SQL sees it: one table per entity.
	/// </summary>
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="Trade")]
	public partial class TradeContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public TradeContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Details> Details
		{
			get
			{
				return this.GetTable<Details>();
			}
		}
		
		public System.Data.Linq.Table<NoCashDetails> NoCashDetails
		{
			get
			{
				return this.GetTable<NoCashDetails>();
			}
		}
		
		public System.Data.Linq.Table<Total> Total
		{
			get
			{
				return this.GetTable<Total>();
			}
		}
	}
}
