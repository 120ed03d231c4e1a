/*
 * Maps each row of dbo.Total to a LINQ to SQL entity, one object per FlowNo, which is the only
 * primary key column. Each column property keeps its value in the private field its Storage
 * setting names, and LINQ to SQL writes those fields directly when it reads a row. The setters
 * raise PropertyChanging before and PropertyChanged after a real change, so a tracking DataContext
 * can mark the row modified. DiscountPay is the one nullable column. Every other column is NOT
 * NULL and must hold a value SQL Server accepts before the row is inserted.
 */
namespace MTCommonAgent.ReceiveTradeTask.SqlServer
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;
	
	/// <summary>
	/// Maps one receipt total per row of dbo.Total.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Total")]
	public class Total : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every PropertyChanging call; its empty name means the notice names no column,
		/// which is enough for change tracking.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Private fields are the storage LINQ to SQL reads and writes; their defaults are null
		/// strings, zero numbers, DateTime.MinValue and, for _DiscountPay, null.
		/// </summary>
		private string _FlowNo;
		
		private string _IPPoint;
		
		private int _ScaleNo;
		
		private string _ScaleType;
		
		private int _TicketNo;
		
		private int _SubNo;
		
		private System.DateTime _TradeTime;
		
		private double _TotalSum;
		
		private double _RealSum;
		
		private double _ActualPay;
		
		private double _CashSum;
		
		private double _NoCashSum;
		
		/// <summary>
		/// Nullable because the DiscountPay column is declared Float NULL; null here becomes SQL
		/// NULL.
		/// </summary>
		private System.Nullable<double> _DiscountPay;
		
		private double _CardDiscountSum;
		
		private double _TotalDiscountSum;
		
		private double _TotalRoundSum;
		
		private string _CardNo;
		
		private string _VipNo;
		
		private int _VipTotalDot;
		
		private int _VipVoidDot;
		
		private int _Payment;
		
		private int _Discount;
		
		private int _OperatorNo;
		
		private int _SellType;
		
		private System.DateTime _DateBak1;
		
		private System.DateTime _DateBak2;
		
		private System.DateTime _DateBak3;
		
		private double _NumberBak1;
		
		private double _NumberBak2;
		
		private double _NumberBak3;
		
		private string _StringBak1;
		
		private string _StringBak2;
		
		private string _StringBak3;
		
		/// <summary>
		/// The constructor sets nothing, so before inserting, the caller must fill every string
		/// column and every DateTime column. The defaults null and DateTime.MinValue fail their NOT
		/// NULL and range rules.
		/// </summary>
		public Total()
		{
		}
		
		/// <summary>
		/// FlowNo alone identifies the row to a DataContext, and updates and deletes match on it
		/// only, so two totals with equal FlowNo are the same entity to one context.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FlowNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string FlowNo
		{
			get
			{
				return this._FlowNo;
			}
			set
			{
				// Equal text counts as no change, since string != compares contents, so
				// reassigning the same FlowNo raises nothing.
				if ((this._FlowNo != value))
				{
					this.SendPropertyChanging();
					this._FlowNo = value;
					this.SendPropertyChanged("FlowNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IPPoint", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string IPPoint
		{
			get
			{
				return this._IPPoint;
			}
			set
			{
				if ((this._IPPoint != value))
				{
					this.SendPropertyChanging();
					this._IPPoint = value;
					this.SendPropertyChanged("IPPoint");
				}
			}
		}
		
		/// <summary>
		/// ScaleNo, TicketNo and SubNo are ordinary Int NOT NULL columns; this mapping does not
		/// make them unique.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScaleNo", DbType="Int NOT NULL")]
		public int ScaleNo
		{
			get
			{
				return this._ScaleNo;
			}
			set
			{
				if ((this._ScaleNo != value))
				{
					this.SendPropertyChanging();
					this._ScaleNo = value;
					this.SendPropertyChanged("ScaleNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ScaleType", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string ScaleType
		{
			get
			{
				return this._ScaleType;
			}
			set
			{
				if ((this._ScaleType != value))
				{
					this.SendPropertyChanging();
					this._ScaleType = value;
					this.SendPropertyChanged("ScaleType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TicketNo", DbType="Int NOT NULL")]
		public int TicketNo
		{
			get
			{
				return this._TicketNo;
			}
			set
			{
				if ((this._TicketNo != value))
				{
					this.SendPropertyChanging();
					this._TicketNo = value;
					this.SendPropertyChanged("TicketNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SubNo", DbType="Int NOT NULL")]
		public int SubNo
		{
			get
			{
				return this._SubNo;
			}
			set
			{
				if ((this._SubNo != value))
				{
					this.SendPropertyChanging();
					this._SubNo = value;
					this.SendPropertyChanged("SubNo");
				}
			}
		}
		
		/// <summary>
		/// TradeTime must lie within SQL Server DateTime's range, which starts in 1753;
		/// DateTime.MinValue left from construction fails the insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TradeTime", DbType="DateTime NOT NULL")]
		public System.DateTime TradeTime
		{
			get
			{
				return this._TradeTime;
			}
			set
			{
				if ((this._TradeTime != value))
				{
					this.SendPropertyChanging();
					this._TradeTime = value;
					this.SendPropertyChanged("TradeTime");
				}
			}
		}
		
		/// <summary>
		/// The money columns from TotalSum to TotalRoundSum map Float to double; no relation among
		/// them is enforced here, and each is stored as given.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalSum", DbType="Float NOT NULL")]
		public double TotalSum
		{
			get
			{
				return this._TotalSum;
			}
			set
			{
				// The exact comparison treats values that differ only by rounding as changes: 0.1
				// + 0.2 written over 0.3 raises both events.
				if ((this._TotalSum != value))
				{
					this.SendPropertyChanging();
					this._TotalSum = value;
					this.SendPropertyChanged("TotalSum");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RealSum", DbType="Float NOT NULL")]
		public double RealSum
		{
			get
			{
				return this._RealSum;
			}
			set
			{
				if ((this._RealSum != value))
				{
					this.SendPropertyChanging();
					this._RealSum = value;
					this.SendPropertyChanged("RealSum");
				}
			}
		}
		
		/// <summary>
		/// ActualPay, CashSum and NoCashSum are stored independently; nothing in this class makes
		/// them add up.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActualPay", DbType="Float NOT NULL")]
		public double ActualPay
		{
			get
			{
				return this._ActualPay;
			}
			set
			{
				if ((this._ActualPay != value))
				{
					this.SendPropertyChanging();
					this._ActualPay = value;
					this.SendPropertyChanged("ActualPay");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CashSum", DbType="Float NOT NULL")]
		public double CashSum
		{
			get
			{
				return this._CashSum;
			}
			set
			{
				if ((this._CashSum != value))
				{
					this.SendPropertyChanging();
					this._CashSum = value;
					this.SendPropertyChanged("CashSum");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NoCashSum", DbType="Float NOT NULL")]
		public double NoCashSum
		{
			get
			{
				return this._NoCashSum;
			}
			set
			{
				if ((this._NoCashSum != value))
				{
					this.SendPropertyChanging();
					this._NoCashSum = value;
					this.SendPropertyChanged("NoCashSum");
				}
			}
		}
		
		/// <summary>
		/// Float NULL maps to double?, so a missing value is stored as SQL NULL instead of 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DiscountPay", DbType="Float NULL")]
		public System.Nullable<double> DiscountPay
		{
			get
			{
				return this._DiscountPay;
			}
			set
			{
				// Lifted inequality on double?: null over null raises nothing, while 0 over null,
				// or null over 0, is a change and raises both events.
				if ((this._DiscountPay != value))
				{
					this.SendPropertyChanging();
					this._DiscountPay = value;
					this.SendPropertyChanged("DiscountPay");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CardDiscountSum", DbType="Float NOT NULL")]
		public double CardDiscountSum
		{
			get
			{
				return this._CardDiscountSum;
			}
			set
			{
				if ((this._CardDiscountSum != value))
				{
					this.SendPropertyChanging();
					this._CardDiscountSum = value;
					this.SendPropertyChanged("CardDiscountSum");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalDiscountSum", DbType="Float NOT NULL")]
		public double TotalDiscountSum
		{
			get
			{
				return this._TotalDiscountSum;
			}
			set
			{
				if ((this._TotalDiscountSum != value))
				{
					this.SendPropertyChanging();
					this._TotalDiscountSum = value;
					this.SendPropertyChanged("TotalDiscountSum");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalRoundSum", DbType="Float NOT NULL")]
		public double TotalRoundSum
		{
			get
			{
				return this._TotalRoundSum;
			}
			set
			{
				if ((this._TotalRoundSum != value))
				{
					this.SendPropertyChanging();
					this._TotalRoundSum = value;
					this.SendPropertyChanged("TotalRoundSum");
				}
			}
		}
		
		/// <summary>
		/// CardNo and VipNo are NOT NULL NVarChar(100) with CanBeNull false, so each needs a
		/// non-null string before insert; SQL Server rejects longer text.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CardNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string CardNo
		{
			get
			{
				return this._CardNo;
			}
			set
			{
				if ((this._CardNo != value))
				{
					this.SendPropertyChanging();
					this._CardNo = value;
					this.SendPropertyChanged("CardNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VipNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string VipNo
		{
			get
			{
				return this._VipNo;
			}
			set
			{
				if ((this._VipNo != value))
				{
					this.SendPropertyChanging();
					this._VipNo = value;
					this.SendPropertyChanged("VipNo");
				}
			}
		}
		
		/// <summary>
		/// VipTotalDot and VipVoidDot are Int NOT NULL and default to 0 when not set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VipTotalDot", DbType="Int NOT NULL")]
		public int VipTotalDot
		{
			get
			{
				return this._VipTotalDot;
			}
			set
			{
				if ((this._VipTotalDot != value))
				{
					this.SendPropertyChanging();
					this._VipTotalDot = value;
					this.SendPropertyChanged("VipTotalDot");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VipVoidDot", DbType="Int NOT NULL")]
		public int VipVoidDot
		{
			get
			{
				return this._VipVoidDot;
			}
			set
			{
				if ((this._VipVoidDot != value))
				{
					this.SendPropertyChanging();
					this._VipVoidDot = value;
					this.SendPropertyChanged("VipVoidDot");
				}
			}
		}
		
		/// <summary>
		/// Payment, Discount, OperatorNo and SellType hold raw integers; this class maps no enum to
		/// them and checks no range.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Payment", DbType="Int NOT NULL")]
		public int Payment
		{
			get
			{
				return this._Payment;
			}
			set
			{
				if ((this._Payment != value))
				{
					this.SendPropertyChanging();
					this._Payment = value;
					this.SendPropertyChanged("Payment");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Discount", DbType="Int NOT NULL")]
		public int Discount
		{
			get
			{
				return this._Discount;
			}
			set
			{
				if ((this._Discount != value))
				{
					this.SendPropertyChanging();
					this._Discount = value;
					this.SendPropertyChanged("Discount");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OperatorNo", DbType="Int NOT NULL")]
		public int OperatorNo
		{
			get
			{
				return this._OperatorNo;
			}
			set
			{
				if ((this._OperatorNo != value))
				{
					this.SendPropertyChanging();
					this._OperatorNo = value;
					this.SendPropertyChanged("OperatorNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SellType", DbType="Int NOT NULL")]
		public int SellType
		{
			get
			{
				return this._SellType;
			}
			set
			{
				if ((this._SellType != value))
				{
					this.SendPropertyChanging();
					this._SellType = value;
					this.SendPropertyChanged("SellType");
				}
			}
		}
		
		/// <summary>
		/// DateBak1 to DateBak3 are NOT NULL DateTime columns, so each must be set to a date SQL
		/// Server's DateTime accepts before insert, even if it carries no data.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateBak1", DbType="DateTime NOT NULL")]
		public System.DateTime DateBak1
		{
			get
			{
				return this._DateBak1;
			}
			set
			{
				if ((this._DateBak1 != value))
				{
					this.SendPropertyChanging();
					this._DateBak1 = value;
					this.SendPropertyChanged("DateBak1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateBak2", DbType="DateTime NOT NULL")]
		public System.DateTime DateBak2
		{
			get
			{
				return this._DateBak2;
			}
			set
			{
				if ((this._DateBak2 != value))
				{
					this.SendPropertyChanging();
					this._DateBak2 = value;
					this.SendPropertyChanged("DateBak2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DateBak3", DbType="DateTime NOT NULL")]
		public System.DateTime DateBak3
		{
			get
			{
				return this._DateBak3;
			}
			set
			{
				if ((this._DateBak3 != value))
				{
					this.SendPropertyChanging();
					this._DateBak3 = value;
					this.SendPropertyChanged("DateBak3");
				}
			}
		}
		
		/// <summary>
		/// NumberBak1 to NumberBak3 can't be null; an unset one goes in as 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberBak1", DbType="Float NOT NULL")]
		public double NumberBak1
		{
			get
			{
				return this._NumberBak1;
			}
			set
			{
				if ((this._NumberBak1 != value))
				{
					this.SendPropertyChanging();
					this._NumberBak1 = value;
					this.SendPropertyChanged("NumberBak1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberBak2", DbType="Float NOT NULL")]
		public double NumberBak2
		{
			get
			{
				return this._NumberBak2;
			}
			set
			{
				if ((this._NumberBak2 != value))
				{
					this.SendPropertyChanging();
					this._NumberBak2 = value;
					this.SendPropertyChanged("NumberBak2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NumberBak3", DbType="Float NOT NULL")]
		public double NumberBak3
		{
			get
			{
				return this._NumberBak3;
			}
			set
			{
				if ((this._NumberBak3 != value))
				{
					this.SendPropertyChanging();
					this._NumberBak3 = value;
					this.SendPropertyChanged("NumberBak3");
				}
			}
		}
		
		/// <summary>
		/// The StringBak columns take up to 1024 characters and no null. The setter checks neither
		/// length nor null, so either problem shows only when changes are submitted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StringBak1", DbType="NVarChar(1024) NOT NULL", CanBeNull=false)]
		public string StringBak1
		{
			get
			{
				return this._StringBak1;
			}
			set
			{
				if ((this._StringBak1 != value))
				{
					this.SendPropertyChanging();
					this._StringBak1 = value;
					this.SendPropertyChanged("StringBak1");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StringBak2", DbType="NVarChar(1024) NOT NULL", CanBeNull=false)]
		public string StringBak2
		{
			get
			{
				return this._StringBak2;
			}
			set
			{
				if ((this._StringBak2 != value))
				{
					this.SendPropertyChanging();
					this._StringBak2 = value;
					this.SendPropertyChanged("StringBak2");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StringBak3", DbType="NVarChar(1024) NOT NULL", CanBeNull=false)]
		public string StringBak3
		{
			get
			{
				return this._StringBak3;
			}
			set
			{
				if ((this._StringBak3 != value))
				{
					this.SendPropertyChanging();
					this._StringBak3 = value;
					this.SendPropertyChanged("StringBak3");
				}
			}
		}
		
		/// <summary>
		/// LINQ to SQL listens here to save the entity's original values before the first edit.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised after the field holds the new value, so a handler reading the property sees it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Sends the shared empty-name arguments and does nothing when no handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Creates fresh arguments on each call because each one carries the changed property's
		/// name; it is protected virtual, so a subclass can extend notification.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
