/*
 * Maps each row of dbo.NoCashDetails to an object that LINQ to SQL can load, insert and
 * change-track. Every column property reads and writes the private field named in its Storage
 * setting. Each setter acts only when the new value differs: it raises PropertyChanging before the
 * assignment and PropertyChanged with the property name after it. A DataContext tracking the
 * entity uses these two events to learn which rows were edited. FlowNo alone is the primary key,
 * and every column is declared NOT NULL.
 */
namespace MTCommonAgent.ReceiveTradeTask.SqlServer
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;
	
	/// <summary>
	/// Maps one non-cash payment line per row of dbo.NoCashDetails.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.NoCashDetails")]
	public class NoCashDetails : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging call, so
		/// the event says the entity is about to change but not which column.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Backing fields start at the CLR defaults: null strings, zero numbers and
		/// DateTime.MinValue. LINQ to SQL fills them directly through Storage when it loads a row,
		/// so loading raises no change events.
		/// </summary>
		private string _FlowNo;
		
		private string _IPPoint;
		
		private int _ScaleNo;
		
		private string _ScaleType;
		
		private int _TicketNo;
		
		private int _SubNo;
		
		private int _SeqNo;
		
		private System.DateTime _TradeTime;
		
		private int _PayTypeNo;
		
		private string _CardNo;
		
		private double _PayMoney;
		
		private double _RemainMoney;
		
		private int _Payment;
		
		private int _Discount;
		
		private int _OperatorNo;
		
		private int _PaperType;
		
		private int _PluType;
		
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
		/// Leaves every field at its default, so a new row needs each string column set before
		/// insert, since all of them are NOT NULL with CanBeNull false.
		/// </summary>
		public NoCashDetails()
		{
		}
		
		/// <summary>
		/// FlowNo is the only key column, so identity tracking and the WHERE clause of updates and
		/// deletes use it alone; two lines with the same FlowNo are one entity to a DataContext.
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
				// String inequality compares text, so assigning an equal string from elsewhere
				// raises no events and leaves the entity unmodified.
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
		
		/// <summary>
		/// TicketNo, SubNo and ScaleNo are not part of the key, so nothing in this mapping keeps
		/// them unique.
		/// </summary>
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
		/// SeqNo, like TicketNo and SubNo, is a plain Int column outside the key, stored as 0 if
		/// never set.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SeqNo", DbType="Int NOT NULL")]
		public int SeqNo
		{
			get
			{
				return this._SeqNo;
			}
			set
			{
				if ((this._SeqNo != value))
				{
					this.SendPropertyChanging();
					this._SeqNo = value;
					this.SendPropertyChanged("SeqNo");
				}
			}
		}
		
		/// <summary>
		/// SQL Server DateTime holds dates from the year 1753 on, so leaving TradeTime at
		/// DateTime.MinValue (year 1) makes the insert fail with an overflow.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayTypeNo", DbType="Int NOT NULL")]
		public int PayTypeNo
		{
			get
			{
				return this._PayTypeNo;
			}
			set
			{
				if ((this._PayTypeNo != value))
				{
					this.SendPropertyChanging();
					this._PayTypeNo = value;
					this.SendPropertyChanged("PayTypeNo");
				}
			}
		}
		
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
		
		/// <summary>
		/// Float maps to double, and the setter's test is exact: 0.1 + 0.2 assigned over 0.3 counts
		/// as a change, because the two doubles differ in the last bit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PayMoney", DbType="Float NOT NULL")]
		public double PayMoney
		{
			get
			{
				return this._PayMoney;
			}
			set
			{
				// NaN never equals itself, so assigning NaN over NaN still raises both events.
				if ((this._PayMoney != value))
				{
					this.SendPropertyChanging();
					this._PayMoney = value;
					this.SendPropertyChanged("PayMoney");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RemainMoney", DbType="Float NOT NULL")]
		public double RemainMoney
		{
			get
			{
				return this._RemainMoney;
			}
			set
			{
				if ((this._RemainMoney != value))
				{
					this.SendPropertyChanging();
					this._RemainMoney = value;
					this.SendPropertyChanged("RemainMoney");
				}
			}
		}
		
		/// <summary>
		/// Payment, Discount, OperatorNo, PaperType, PluType and SellType are all Int NOT NULL;
		/// this class holds them as raw numbers and applies no enum or range check.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PaperType", DbType="Int NOT NULL")]
		public int PaperType
		{
			get
			{
				return this._PaperType;
			}
			set
			{
				if ((this._PaperType != value))
				{
					this.SendPropertyChanging();
					this._PaperType = value;
					this.SendPropertyChanged("PaperType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PluType", DbType="Int NOT NULL")]
		public int PluType
		{
			get
			{
				return this._PluType;
			}
			set
			{
				if ((this._PluType != value))
				{
					this.SendPropertyChanging();
					this._PluType = value;
					this.SendPropertyChanged("PluType");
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
		/// DateBak1 to DateBak3 are NOT NULL DateTime columns too, so each needs a date inside SQL
		/// Server's range before insert, even when it carries no data.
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
		/// The NumberBak columns are NOT NULL, but a double always has a value, so an unset one is
		/// stored as 0.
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
		/// NVarChar(1024) limits the text, and SQL Server rejects a longer value at submit rather
		/// than shortening it. Null is refused because the column is NOT NULL.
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
		/// LINQ to SQL listens to PropertyChanging to keep the row's original values before the
		/// first edit; PropertyChanged tells bindings which column changed.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises PropertyChanging with the shared empty-name arguments and does nothing when no
		/// handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Allocates new arguments on each call, since each one carries the name of the changed
		/// property; it is virtual, so a subclass can add its own handling.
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
