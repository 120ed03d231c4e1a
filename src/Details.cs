/*
 * Two types live here: a LINQ to SQL row class for dbo.Details, and a settings page that edits and
 * tests the SQL Server connection. Details keeps one backing field per column, and every setter
 * follows the same pattern: skip equal values, raise PropertyChanging, store the value, then raise
 * PropertyChanged with the property name. That pattern lets a DataContext notice edits before and
 * after they happen. SqlServerSettingsControl moves connection settings between its text boxes and
 * the configuration file named by ConfigFile, encrypting or decrypting the user name and password
 * when the encrypt box is ticked. Its test button builds a connection string from whatever is
 * typed at that moment and opens a TradeContext on it. The constructor runs InitializeComponent
 * first, and every other method depends on the text boxes it creates.
 */
namespace MTCommonAgent.ReceiveTradeTask.SqlServer
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	/// <summary>
	/// Maps each instance to one row of dbo.Details. The Column attributes below give each
	/// property's SQL type and nullability, and the change events let a DataContext track edits
	/// without keeping a full copy of every loaded row.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Details")]
	public class Details : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared instance with an empty property name serves every PropertyChanging
		/// notification, so a listener is told that something is about to change but not which
		/// property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Each backing field is named in a Column attribute's Storage, so LINQ to SQL fills these
		/// fields directly when it reads a row; loading therefore raises none of the change events.
		/// </summary>
		private string _FlowNo;
		
		private string _IPPoint;
		
		private int _ScaleNo;
		
		private string _ScaleType;
		
		private int _TicketNo;
		
		private int _SubNo;
		
		private System.DateTime _TradeTime;
		
		private int _PluNo;
		
		private string _PluName;
		
		private string _ArticleNo;
		
		private double _OldPrice;
		
		private double _UnitPrice;
		
		private int _Quantity;
		
		private double _Weight;
		
		private double _TotalPrice;
		
		private int _Payment;
		
		private int _Discount;
		
		private double _GrossWeight;
		
		private int _OperatorNo;
		
		private int _PaperType;
		
		private int _PluType;
		
		private int _SellType;
		
		private int _StoreType;
		
		private string _SubShopNo;
		
		private double _Tare;
		
		private int _TareType;
		
		private int _PriceFlag;
		
		private string _StorageNo;
		
		private System.DateTime _PrintTime;
		
		private System.DateTime _DateBak1;
		
		private System.DateTime _DateBak2;
		
		private System.DateTime _DateBak3;
		
		private double _NumberBak1;
		
		private double _NumberBak2;
		
		private double _NumberBak3;
		
		private string _StringBak1;
		
		private string _StringBak2;
		
		private string _StringBak3;
		
		private string _BatchID;
		
		private string _TraceCode;
		
		private string _DeptNo;

		/// <summary>
		/// All fields keep their type defaults until set or loaded: strings are null, numbers are 0
		/// and dates are DateTime's default value.
		/// </summary>
		public Details()
		{
		}
		
		/// <summary>
		/// FlowNo is the only primary key column, so the DataContext uses it alone to match an
		/// object to its row for updates, deletes and identity lookups.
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
				// The string != operator compares text, not references, so assigning an equal
				// string raises no events and is not recorded as a change.
				if ((this._FlowNo != value))
				{
					// PropertyChanging must fire before the field is overwritten, because a
					// tracking DataContext uses it to capture the old values it later compares
					// against.
					this.SendPropertyChanging();
					this._FlowNo = value;
					// The name passed here must match the property name exactly, or listeners that
					// filter on PropertyName will miss the update.
					this.SendPropertyChanged("FlowNo");
				}
			}
		}
		
		/// <summary>
		/// NVarChar(100) NOT NULL with CanBeNull=false: the database rejects null and text longer
		/// than 100 characters when changes are submitted; the setter itself checks neither.
		/// </summary>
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
		/// Int NOT NULL maps directly to a 32-bit int, so any int value fits the column.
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
		/// DateTime equality compares only ticks and ignores Kind, so setting the same instant with
		/// a different Kind raises no events and is not recorded as a change.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PluNo", DbType="Int NOT NULL")]
		public int PluNo
		{
			get
			{
				return this._PluNo;
			}
			set
			{
				if ((this._PluNo != value))
				{
					this.SendPropertyChanging();
					this._PluNo = value;
					this.SendPropertyChanged("PluNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PluName", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string PluName
		{
			get
			{
				return this._PluName;
			}
			set
			{
				if ((this._PluName != value))
				{
					this.SendPropertyChanging();
					this._PluName = value;
					this.SendPropertyChanged("PluName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ArticleNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string ArticleNo
		{
			get
			{
				return this._ArticleNo;
			}
			set
			{
				if ((this._ArticleNo != value))
				{
					this.SendPropertyChanging();
					this._ArticleNo = value;
					this.SendPropertyChanged("ArticleNo");
				}
			}
		}
		
		/// <summary>
		/// SQL Float maps to double. With != on doubles, assigning NaN over NaN still counts as a
		/// change, because NaN != NaN is true.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OldPrice", DbType="Float NOT NULL")]
		public double OldPrice
		{
			get
			{
				return this._OldPrice;
			}
			set
			{
				// Equality here is exact: 1.1 and 1.1000000000000001 are different doubles, so
				// assigning one over the other raises both events.
				if ((this._OldPrice != value))
				{
					this.SendPropertyChanging();
					this._OldPrice = value;
					this.SendPropertyChanged("OldPrice");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UnitPrice", DbType="Float NOT NULL")]
		public double UnitPrice
		{
			get
			{
				return this._UnitPrice;
			}
			set
			{
				if ((this._UnitPrice != value))
				{
					this.SendPropertyChanging();
					this._UnitPrice = value;
					this.SendPropertyChanged("UnitPrice");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Quantity", DbType="Int NOT NULL")]
		public int Quantity
		{
			get
			{
				return this._Quantity;
			}
			set
			{
				if ((this._Quantity != value))
				{
					this.SendPropertyChanging();
					this._Quantity = value;
					this.SendPropertyChanged("Quantity");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Weight", DbType="Float NOT NULL")]
		public double Weight
		{
			get
			{
				return this._Weight;
			}
			set
			{
				if ((this._Weight != value))
				{
					this.SendPropertyChanging();
					this._Weight = value;
					this.SendPropertyChanged("Weight");
				}
			}
		}
		
		/// <summary>
		/// TotalPrice is stored as given; this class never derives it from UnitPrice, Quantity or
		/// Weight.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalPrice", DbType="Float NOT NULL")]
		public double TotalPrice
		{
			get
			{
				return this._TotalPrice;
			}
			set
			{
				if ((this._TotalPrice != value))
				{
					this.SendPropertyChanging();
					this._TotalPrice = value;
					this.SendPropertyChanged("TotalPrice");
				}
			}
		}
		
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_GrossWeight", DbType="Float NOT NULL")]
		public double GrossWeight
		{
			get
			{
				return this._GrossWeight;
			}
			set
			{
				if ((this._GrossWeight != value))
				{
					this.SendPropertyChanging();
					this._GrossWeight = value;
					this.SendPropertyChanged("GrossWeight");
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StoreType", DbType="Int NOT NULL")]
		public int StoreType
		{
			get
			{
				return this._StoreType;
			}
			set
			{
				if ((this._StoreType != value))
				{
					this.SendPropertyChanging();
					this._StoreType = value;
					this.SendPropertyChanged("StoreType");
				}
			}
		}
		
		/// <summary>
		/// Like the other string columns, SubShopNo is NOT NULL, so it must be set before an
		/// inserted row is submitted, because a new instance leaves it null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SubShopNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string SubShopNo
		{
			get
			{
				return this._SubShopNo;
			}
			set
			{
				if ((this._SubShopNo != value))
				{
					this.SendPropertyChanging();
					this._SubShopNo = value;
					this.SendPropertyChanged("SubShopNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Tare", DbType="Float NOT NULL")]
		public double Tare
		{
			get
			{
				return this._Tare;
			}
			set
			{
				if ((this._Tare != value))
				{
					this.SendPropertyChanging();
					this._Tare = value;
					this.SendPropertyChanged("Tare");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TareType", DbType="Int NOT NULL")]
		public int TareType
		{
			get
			{
				return this._TareType;
			}
			set
			{
				if ((this._TareType != value))
				{
					this.SendPropertyChanging();
					this._TareType = value;
					this.SendPropertyChanged("TareType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PriceFlag", DbType="Int NOT NULL")]
		public int PriceFlag
		{
			get
			{
				return this._PriceFlag;
			}
			set
			{
				if ((this._PriceFlag != value))
				{
					this.SendPropertyChanging();
					this._PriceFlag = value;
					this.SendPropertyChanged("PriceFlag");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StorageNo", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string StorageNo
		{
			get
			{
				return this._StorageNo;
			}
			set
			{
				if ((this._StorageNo != value))
				{
					this.SendPropertyChanging();
					this._StorageNo = value;
					this.SendPropertyChanged("StorageNo");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_PrintTime", DbType="DateTime NOT NULL")]
		public System.DateTime PrintTime
		{
			get
			{
				return this._PrintTime;
			}
			set
			{
				if ((this._PrintTime != value))
				{
					this.SendPropertyChanging();
					this._PrintTime = value;
					this.SendPropertyChanged("PrintTime");
				}
			}
		}
		
		/// <summary>
		/// The three DateBak columns, like every date column here, are DateTime NOT NULL and go
		/// through the same equality check and event order as TradeTime.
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
		/// NumberBak1 to NumberBak3 are Float columns; they follow the same exact-equality rule as
		/// the other doubles.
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
		/// The StringBak columns allow up to 1024 characters, wider than the 100-character text
		/// columns above.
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
		/// BatchID, TraceCode and DeptNo share an NVarChar(255) NOT NULL column type.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BatchID", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string BatchID
		{
			get
			{
				return this._BatchID;
			}
			set
			{
				if ((this._BatchID != value))
				{
					this.SendPropertyChanging();
					this._BatchID = value;
					this.SendPropertyChanged("BatchID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TraceCode", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string TraceCode
		{
			get
			{
				return this._TraceCode;
			}
			set
			{
				if ((this._TraceCode != value))
				{
					this.SendPropertyChanging();
					this._TraceCode = value;
					this.SendPropertyChanged("TraceCode");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DeptNo", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string DeptNo
		{
			get
			{
				return this._DeptNo;
			}
			set
			{
				if ((this._DeptNo != value))
				{
					this.SendPropertyChanging();
					this._DeptNo = value;
					this.SendPropertyChanged("DeptNo");
				}
			}
		}
		
		/// <summary>
		/// Raised by SendPropertyChanging before any column value changes; a DataContext subscribes
		/// to this when it starts tracking the object.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raised after a column value has changed, carrying that property's name.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Does nothing when no handler is attached, so objects created outside a DataContext pay
		/// only the null check. It is virtual, so a subclass can add behavior around every column
		/// change.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// Passes the shared empty-name args, so no new object is allocated per change.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Unlike SendPropertyChanging, this creates new event args on every call so each
		/// notification can name its property.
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
namespace MTCommonAgent.ReceiveTradeTask.SqlServer {
    using System;
    using System.ComponentModel.Composition;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using PRIRONOR.Common.AgentParams;
    using PRIRONOR.Common.Encrypt;
    using PRIRONOR.Framework.Configuration;
    using PRIRONOR.Framework.LogManager;
    using MTCommonAgent.ReceiveTradeTask.Interface.SettingComponent;
    using MTCommonAgent.ReceiveTradeTask.SqlServer.Properties;
    

    /// <summary>
    /// Exports the control to MEF as a ReceiveTradeSettings part. The three metadata entries give a
    /// module id, a menu position of 101 and a display name that an importer can read.
    /// </summary>
    [Export(typeof(ReceiveTradeSettings)),
                    ExportMetadata("ModuleID", "94814210-F76E-4E8B-9264-E00F7DC6B732"),
                    ExportMetadata("MenuOrder", 101),
                    ExportMetadata("ModuleName", "SqlServer Database Setting")]
    public class SqlServerSettingsControl : ReceiveTradeSettings {
        /// <summary>
        /// InitializeComponent must run first, because the later methods read and write the text
        /// boxes it creates. The menu captions come from the resource file.
        /// </summary>
        public SqlServerSettingsControl() {
            InitializeComponent();
            base.MenuName = Resources.SqlServerSettings;
            base.PreviousMenu = Resources.DatabaseSettings;
        }

        /// <summary>
        /// Builds a connection string from the trimmed text as typed, without saving anything. The
        /// connection always uses SQL login with user and password, never integrated security. The
        /// text boxes hold plain text, so no decryption is needed here. For example, a server box
        /// containing " db1 " yields DataSource "db1".
        /// </summary>
        private string GetConnectionString() {
            SqlServerSettings sqlSet = new SqlServerSettings();
            sqlSet.Name = "SqlServer Database Setting";
            sqlSet.Used = true;
            sqlSet.Database = this.txtSqlDatabase.Text.Trim();
            sqlSet.Server = this.txtSqlDataSource.Text.Trim();
            sqlSet.UserName = this.txtSqlUser.Text.Trim();
            sqlSet.Password = this.txtSqlPassword.Text.Trim();
            sqlSet.Enctypt = this.chkEncrypt.Checked;

            // SqlConnectionStringBuilder quotes values as needed, so a password containing a
            // semicolon cannot split into extra keywords.
            var builder = new SqlConnectionStringBuilder();
            builder.UserID = sqlSet.UserName;
            builder.Password = sqlSet.Password;
            builder.InitialCatalog = sqlSet.Database;
            builder.DataSource = sqlSet.Server;
            // Opening the connection fails after 15 seconds instead of the default 15 only by
            // coincidence of value; set explicitly so the test button's wait is bounded.
            builder.ConnectTimeout = 15;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Reads the saved settings and fills the form. The stored Enctypt flag decides whether the
        /// user name and password in the file are cipher text. Database and server are always
        /// stored as plain text.
        /// </summary>
        public override void LoadSettings() {
            SqlServerSettings sqlSettings = ConfigManager.ReadConfig<SqlServerSettings>(this.ConfigFile);
            this.txtSqlDatabase.Text = sqlSettings.Database;
            this.txtSqlDataSource.Text = sqlSettings.Server;
            this.chkEncrypt.Checked = sqlSettings.Enctypt;
            // Decrypts with the MD5Key carried by the loaded settings object, so the text boxes
            // always show plain credentials whatever the stored form.
            if (sqlSettings.Enctypt) {
                this.txtSqlUser.Text = EncryptManager.Decrypt(sqlSettings.UserName, sqlSettings.MD5Key);
                this.txtSqlPassword.Text = EncryptManager.Decrypt(sqlSettings.Password, sqlSettings.MD5Key);
            } else {
                this.txtSqlUser.Text = sqlSettings.UserName;
                this.txtSqlPassword.Text = sqlSettings.Password;
            }
        }
        /// <summary>
        /// Replaces the whole stored settings object with a fresh one built from the form, so any
        /// stored field not set here takes the SqlServerSettings default.
        /// </summary>
        public override void SaveSettings()
        {
            try
            {
                var sqlSettings = new SqlServerSettings();
                sqlSettings.Name = "SqlServer Database Setting";
                sqlSettings.Used = true;
                sqlSettings.Database = this.txtSqlDatabase.Text.Trim();
                sqlSettings.Server = this.txtSqlDataSource.Text.Trim();
                sqlSettings.UserName = this.txtSqlUser.Text.Trim();
                sqlSettings.Password = this.txtSqlPassword.Text.Trim();
                // The checkbox decides both whether the values are encrypted now and the flag
                // LoadSettings later reads to decide whether to decrypt.
                sqlSettings.Enctypt = this.chkEncrypt.Checked;
                if (sqlSettings.Enctypt)
                {
                    // The key comes from the new instance, not from the previously saved file, so
                    // LoadSettings can decrypt only if the key it reads back matches the one used
                    // here.
                    sqlSettings.UserName = EncryptManager.Encrypt(sqlSettings.UserName, sqlSettings.MD5Key);
                    sqlSettings.Password = EncryptManager.Encrypt(sqlSettings.Password, sqlSettings.MD5Key);
                }

                // Encryption happens before this write, so when the box is ticked, the plain user
                // name and password never reach the file.
                ConfigManager.WriteConfig(this.ConfigFile, sqlSettings);
            }
            catch (Exception ex)
            {
                // Any failure, whether encryption or file writing, is logged and swallowed, so the
                // caller gets no sign that nothing was saved.
                MTLogger.WriteLog(ex.Message, ex, LogLevel.Error);
            }
        }


        /// <summary>
        /// Tests the unsaved values in the form by opening and closing a real connection. Any
        /// exception shows the failure message, and the exception's details are not shown or
        /// logged.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            try {
                // The using block disposes the context, and with it the connection, even when Open
                // throws.
                using (var db = new TradeContext(this.GetConnectionString())) {
                    // Open forces a real login; creating the context alone would not contact the
                    // server.
                    db.Connection.Open();
                    db.Connection.Close();
                    MessageBox.Show(Resources.ConnectionOK,
                                    Resources.TestConnection,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            } catch (Exception) {
                MessageBox.Show(Resources.ConnectionFailed,
                                Resources.TestConnection,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Stays null unless the designer adds non-visual components; Dispose checks for that.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button btnTest;
        private TextBox txtSqlPassword;
        private Label label6;
        private TextBox txtSqlUser;
        private Label label7;
        private TextBox txtSqlDatabase;
        private Label label5;
        private TextBox txtSqlDataSource;
        private Label label4;
        private CheckBox chkEncrypt;

        /// <summary>
        /// Releases designer components only on an explicit dispose, not during finalization, then
        /// lets the base class release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies their text, positions and sizes from the form's
        /// resource file by name, so those values are set in the resources rather than here. Only
        /// the test button gets an event handler. Layout is suspended while the controls are added,
        /// and then resumed.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlServerSettingsControl));
            this.btnTest = new System.Windows.Forms.Button();
            this.txtSqlPassword = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtSqlUser = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtSqlDatabase = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtSqlDataSource = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chkEncrypt = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnTest
            // 
            resources.ApplyResources(this.btnTest, "btnTest");
            this.btnTest.Name = "btnTest";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // txtSqlPassword
            // 
            resources.ApplyResources(this.txtSqlPassword, "txtSqlPassword");
            this.txtSqlPassword.Name = "txtSqlPassword";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // txtSqlUser
            // 
            resources.ApplyResources(this.txtSqlUser, "txtSqlUser");
            this.txtSqlUser.Name = "txtSqlUser";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // txtSqlDatabase
            // 
            resources.ApplyResources(this.txtSqlDatabase, "txtSqlDatabase");
            this.txtSqlDatabase.Name = "txtSqlDatabase";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // txtSqlDataSource
            // 
            resources.ApplyResources(this.txtSqlDataSource, "txtSqlDataSource");
            this.txtSqlDataSource.Name = "txtSqlDataSource";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // chkEncrypt
            // 
            resources.ApplyResources(this.chkEncrypt, "chkEncrypt");
            this.chkEncrypt.Name = "chkEncrypt";
            this.chkEncrypt.UseVisualStyleBackColor = true;
            // 
            // SqlServerSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkEncrypt);
            this.Controls.Add(this.txtSqlPassword);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtSqlUser);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtSqlDatabase);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtSqlDataSource);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnTest);
            this.Name = "SqlServerSettingsControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
