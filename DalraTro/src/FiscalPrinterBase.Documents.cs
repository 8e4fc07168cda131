/*
 * Models the documents a fiscal printer driver works with. A TEvrak receipt owns its TEvrakSatir
 * lines in Items and its TEvrakOdeme payments in Payments. Each of these, and the receipt itself,
 * takes a fresh OutputID from the device's OutputID counter when it is built with an owner or
 * device. Line amounts are signed by void and discount kind, and then added up either backward
 * through Prev or through the Matrah chain. Object links between lines are ignored by
 * XmlSerializer, so Update_ref_Fields turns them into OutputID numbers and FindItem maps a number
 * back to its element. TDeviceSettings holds the tax, unit, payment and cashier tables, and
 * receipts pick their currency from its cash payment type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
namespace DalraTro
{
	public abstract partial class FiscalPrinterBase : CommonBase
	{
		public partial struct TFiscalPrnFiscalInfo
		{
			/// <summary>
			/// Resets every counter and total to zero and drops the active cashier. Time is set to
			/// the current moment rather than cleared, so a cleared record still carries a valid
			/// timestamp.
			/// </summary>
			internal void Clear()
			{
				this.ZNo = 0;
				this.EkuNo = 0;
				this.FisNo = 0;
				this.Time = DateTime.Now;
				this.DocCount = 0;
				this.Total = 0;
				this.SalesCount = 0;
				this.SalesTotal = 0;
				this.VoidCount = 0;
				this.VoidTotal = 0;
				this.ActiveCashier = null;
			}
		}

		/// <summary>
		/// One row of the device tax table. The fields are stored as given, and nothing in this
		/// code interprets taxRate or taxOptArgs.
		/// </summary>
		public class TaxType
		{
			public string taxName;
			public int taxID;
			public int taxOptArgs;
			public int taxRate;
		}
		/// <summary>
		/// One row of the unit table. Decimally flags a unit that can be sold in fractional
		/// amounts, and Data is left for the device implementation.
		/// </summary>
		public class UnitType
		{
			public string UnitName;
			public string Description;
			public bool Decimally;
			public object Data;
		}
		public class DepartmanType
		{
		}
		/// <summary>
		/// Common part of every payment detail. AcceptFor is a flag set that DefaultCash tests with
		/// a bitwise AND against the current transaction type.
		/// </summary>
		public class PaymentBase
		{
			/// <summary> Implementasyonların kendi tipine göre PaymentName boş ise bu alan doldurulmalı.
			/// </summary>
			[XmlAttribute]
			public string Name;
			[XmlAttribute]
			public string Description;
			/// <summary> fiscalIn, fiscalOut, nonFiscalIn, nonFiscalOut, fiscalVoid, nonFiscalVoid, voidAll
			/// </summary>
			[XmlAttribute]
			public FiscalTransactionType AcceptFor;
			[XmlAttribute]
			public bool Available;
			[XmlIgnore]
			public object Data;

			/// <summary>
			/// A blank Name matches only a blank CompText (null, empty or whitespace). Otherwise
			/// the match is culture-aware and ignores case, so "nakit" equals "Nakit".
			/// </summary>
			public bool NameIs(string CompText)
			{
				if (string.IsNullOrWhiteSpace(Name)) return string.IsNullOrWhiteSpace(CompText);
				return Name.Equals(CompText, StringComparison.CurrentCultureIgnoreCase);
			}
		}
		/// <summary>
		/// Cash currency detail. SaleRate and BuyRate are conversion rates, and the fallback detail
		/// built in DefaultCash uses 1 for both.
		/// </summary>
		public class PaymentNakit : PaymentBase
		{
			public string Code;
			public string Countries;
			public string CurrencySign;
			public string CurrencySymbol;
			public string CurrencyDecimalSign;
			public string CurrencyDecimalSymbol;
			public string CurrencyDecimalName;
			public int CurrencyDecimalDigits;
			public string ThousandSeparator;
			public string DecimalSeparator;
			public double SaleRate;
			public double BuyRate;
			public string LocalSymbol;
			public bool Default;
		}
		public class PaymentBankaBonus : PaymentBase
		{
		}
		public class PaymentBankaInstallment : PaymentBase
		{
			[XmlAttribute]
			public int Installment;
		}
		public class PaymentBankaKampanya : PaymentBase
		{
		}
		/// <summary>
		/// Card detail with its own bonus, installment and promotion choices. PaymentOnline
		/// inherits all of these lists.
		/// </summary>
		public class PaymentBankaKarti : PaymentBase
		{
			public string BKMId;
			public string AppId;
			public string CardMask;
			public List<PaymentBankaBonus> BonusList = new List<PaymentBankaBonus>();
			public List<PaymentBankaInstallment> InstallmentList = new List<PaymentBankaInstallment>();
			public List<PaymentBankaKampanya> PromoList = new List<PaymentBankaKampanya>();
		}
		public class PaymentHediyeCeki : PaymentBase
		{
		}
		public class PaymentYemekCeki : PaymentBase
		{
			public List<String> FirmaList = new List<string>();
		}
		public class PaymentDegerliKagit : PaymentBase
		{
			public DegerliKagitType BelgeTipi;
		}
		public class PaymentHavaleEft : PaymentBase
		{
			public BankTransferType TransferTipi;
			public string BKMId;
		}
		public class PaymentIkram : PaymentBase
		{
		}
		public class PaymentCariHesap : PaymentBase
		{
			public string HesapMask;
		}
		public class PaymentOnline : PaymentBankaKarti
		{
		}
		public class PaymentMahsupFisi : PaymentBase
		{
			public MahsupEvrakType EvrakTipi;
		}
		public class PaymentPuan : PaymentBase
		{
		}

		/// <summary>
		/// The XmlInclude attributes let XmlSerializer write and read the concrete subclasses
		/// stored in Details, which is declared as a List of PaymentBase.
		/// </summary>
		[XmlInclude(typeof(PaymentNakit))]
		[XmlInclude(typeof(PaymentBankaKarti))]
		[XmlInclude(typeof(PaymentHediyeCeki))]
		[XmlInclude(typeof(PaymentCariHesap))]
		[XmlInclude(typeof(PaymentDegerliKagit))]
		[XmlInclude(typeof(PaymentHavaleEft))]
		[XmlInclude(typeof(PaymentIkram))]
		[XmlInclude(typeof(PaymentMahsupFisi))]
		[XmlInclude(typeof(PaymentOnline))]
		[XmlInclude(typeof(PaymentPuan))]
		[XmlInclude(typeof(PaymentYemekCeki))]
		public class PaymentType
		{
			/// <summary>
			/// One-letter code for the payment kind. The constructor below uses it to pick a
			/// default name, and code elsewhere in this file looks up the cash entry by 'n'.
			/// </summary>
			public char Type;
			/// <summary> Eğer PaymentTypeNames'ten başka ismi desteklenmiyorsa bu alan boş kalabilir. Yoksa set edilmeli.
			/// </summary>
			public string TypeName;
			/// <summary> Bir PaymentType tarif edilirken en az bir tane bu listeye detay girilmiş olmalı
			/// </summary>
			public List<PaymentBase> Details = new List<PaymentBase>();

			/// <summary>
			/// Parameterless constructor, needed by XmlSerializer to rebuild the list from XML.
			/// </summary>
			public PaymentType()
			{

			}

			public PaymentType(char AType, string ATypeName)
			{
				TypeName = ATypeName;

				Type = AType;
				// Evrak ödeme tiplerine göre isimleri genelde aynı. E-Fatura evrak oluştururken, getFaturaData'nın PaymentTypeNames'ten başka ödeme tipleri doldurduruyor.
				if (TypeName.Trim() == "")
					switch (AType)
					{
						case 'b': TypeName = "Kredi kartı"; break;
						case 'd': TypeName = "Değerli kağıt"; break;
						case 'e': TypeName = "Havale-eft"; break;
						case 'h': TypeName = "Hediye çeki"; break;
						case 'i': TypeName = "İkram"; break;
						case 'k': TypeName = "Elektronik para"; break;
						case 'm': TypeName = "Mahsup"; break;
						case 'n': TypeName = "Nakit"; break;
						case 'o': TypeName = "Sanal pos"; break;
						case 'p': TypeName = "Puan"; break;
						case 'v': TypeName = "Cari hesap"; break;
						case 'y': TypeName = "Yemek çeki"; break;
						case 'c': TypeName = "Ön ödemeli kart"; break;
					}
			}
			/// <summary>
			/// True when at least one detail is marked Available. A type with no details is never
			/// available.
			/// </summary>
			public bool IsAvailable()
			{
				return Details.Find(x => x.Available) != null;
			}

			/// <summary>
			/// Detail'de default işaretli, eğer Type'da Nakit harici başka bir şey varsa null döner.
			/// </summary>
			public PaymentNakit DefaultCash(FiscalTransactionType SaleOrRefund)
			{
				// Only the cash type ('n') has a default currency; every other type returns null
				// at once.
				if (Type != 'n') return null;
				// The Find predicate casts each detail to PaymentNakit and writes its Default flag
				// as it goes. The flag becomes true when the detail's AcceptFor shares a bit with
				// SaleOrRefund. The search stops at the first such detail, so details after it
				// keep their earlier flag.
				PaymentNakit res = (PaymentNakit)Details.Find(x => (((PaymentNakit)x).Default = (((PaymentNakit)x).AcceptFor & SaleOrRefund) != 0));
				if (res == null)
				{
					// When no cash detail accepts the transaction type, a lira detail that accepts
					// sale, refund and that type is appended and returned. Later calls then find
					// this detail instead of adding another.
					Details.Add(res = new PaymentNakit()
					{
						Code = "949",
						CurrencySymbol = "TRY",
						LocalSymbol = "TL",
						Name = "Türk Lirası",
						CurrencyDecimalName = "Kuruş",
						CurrencyDecimalDigits = 2,
						CurrencyDecimalSymbol = "Kr",
						SaleRate = 1,
						BuyRate = 1,
						DecimalSeparator = ".",
						ThousandSeparator = ",",
						Available = true,
						AcceptFor = FiscalTransactionType.FPTR_TT_SALE | FiscalTransactionType.FPTR_TT_REFUND | SaleOrRefund,
						Default = true
					});
				}
				return res;
			}
		}
		//==========================================================
		/// <summary> Config.xml->Users'dan okunan kullanıcı tanımlamaları
		/// </summary>
		public class TCashierInfo
		{
			public string ID;
			public string Name;
			public string Password; // Şifrenin konulabilmesi için

			///	FPTR_CP_ALL, FPTR_CP_OPEN_DRAWER, FPTR_CP_SET_HEADER, FPTR_CP_SET_TRAILER
			public CashierPermissionFlags Permissions;

			/// <summary> Device-specific data, reserved.
			/// </summary>
			public object Data;
		}

		/// <summary>
		/// Customer data for a receipt. Because this is a struct, assigning it to TEvrak.ClientInfo
		/// copies it.
		/// </summary>
		public struct TClientInfo
		{
			public string ID;
			public string FirstName;
			public string SurName;
			public string PassportID;
			public string PersonelID;
			public string City;
			public string Country;
			public string CountryCode;
			public string LicensePlate;
			public FiscalTaxIDType TaxIDType;
			public string VergiDairesi;
			public string VergiKimlikNo;
			public string TCKimlikNo;

			/// <summary> FirstName + ' ' + SurName
			/// </summary>
			public string FullName
			{
				// Example: FirstName "Ali", SurName "Can" gives "Ali Can". An empty or unset
				// FirstName gives just "Can" with no leading space.
				get { return FirstName + (string.IsNullOrEmpty(FirstName) ? "" : " ") + SurName; }
				set
				{
					// The split is at the last space, so "Ali Veli Can" sets FirstName "Ali Veli"
					// and SurName "Can". A single word, or a value whose only space is at position
					// 0, becomes the surname with an empty first name.
					if (value.IndexOf(' ') > 0)
					{
						SurName = value.Substring(value.LastIndexOf(' ') + 1);
						FirstName = value.Remove(value.LastIndexOf(' '));
					}
					else
					{
						FirstName = "";
						SurName = value;
					}
				}
			}
		}

		/// <summary>
		/// Document number made of a series part (Seri) and a sequence part (Sira). Its full text
		/// form is 7 series characters followed by 9 digits.
		/// </summary>
		public class TEvrakID
		{
			public string Seri;
			public long Sira;

			public const int SizeOfSeri = 7;
			public const int SizeOfSira = 9;
			public override string ToString()
			{
				// An empty series gives a bracketed marker text instead of a number.
				if (Seri == null || Seri == "") return "[Invalid EvrakID:" + Seri + "-" + Sira.ToString() + "]";
				// A 3-character series is extended in place with the four-digit current year, so
				// it reaches SizeOfSeri and stays extended for later calls.
				if (Seri.Length == 3) Seri += DateTime.Today.Year.ToString();
				// Example: Seri "AB12345" and Sira 42 give "AB12345000000042", 16 characters that
				// Parse splits back at position 7.
				return Seri + Sira.ToString().PadLeft(SizeOfSira, '0');
			}

			/// <summary> ToString ile serialize edilmiş string'i parse eder.
			/// </summary>
			public void Parse(string ID)
			{
				// Dash form: "A-12" gives Seri "A" and Sira 12. A non-numeric part after the dash
				// falls back to Sira 1, and two or more dashes throw error 313.
				if (ID.Contains('-'))
				{
					string[] parts = ID.Split('-');
					if (parts.Count() > 2)
						throw new OPOSException(313, "EvrakID:" + ID);
					Seri = parts[0];
					if (!Int64.TryParse(parts[1], out Sira))
						Sira = 1;
				}
				else
					if (ID.Length == SizeOfSeri + SizeOfSira)
					{
						Seri = ID.Substring(0, SizeOfSeri);
						if (!Int64.TryParse(ID.Substring(SizeOfSeri), out Sira))
							throw new OPOSException(313, "EvrakID:" + ID);
					}
					else
					{
						if (string.IsNullOrWhiteSpace(ID))
							throw new OPOSException(313, "EvrakID boş olamaz");
						Seri = ID;
						int si = 0;
						// Free form: characters are dropped from the front until the rest parses
						// as Int64. For "AB123" the loop tries "AB123", then "B123", then "123",
						// ending with si = 2, so Seri is "AB" and Sira is 123.
						while (Seri != "" && !Int64.TryParse(Seri, out Sira))
							Seri = ID.Substring(++si);
						Seri = ID.Substring(0, si);
						// An all-digit ID leaves an empty series. An ID with no digits runs the
						// loop to the end with Sira 0. Both cases throw error 313.
						if (string.IsNullOrWhiteSpace(Seri) || Sira <= 0)
							throw new OPOSException(313, "EvrakID:" + ID);
					}
			}
		}
		public class TFiscalID
		{
			public int ReceiptNo;
			public int ZReportNo;
			public int FiscalMemoryNo;
		}
		/// <summary>
		/// Per-tax totals held in two fixed 20-slot arrays, one for tax bases and one for tax
		/// amounts.
		/// </summary>
		public class TEvrakTaxInfo
		{
			public decimal[] TaxBases = new decimal[20];
			public decimal[] Taxes = new decimal[20];
		}
		public class TEvrakElement
		{

			/// <summary>
			/// Owning document. It is set only by the owner constructor and is null for
			/// deserialized elements until they are tied back to a document.
			/// </summary>
			protected TEvrak _Owner;
			private int _outputID;

			/// <summary> Device-implementation tarafından Data ilişkilendirilirse UI tarafından üzerine oturtulamaz.
			/// </summary>
			private object _data;
			/// <summary>
			/// Set after the first device lookup, so a null result is not asked for again.
			/// </summary>
			private bool _data_checked;

			public TEvrakElementState State;
			[XmlIgnore]
			public object Data
			{
				get
				{
					// The device is asked once for its helper object for this element; later reads
					// return the cached result, null included.
					if (_data == null && !_data_checked && _Owner != null)
					{
						_data = _Owner.DeviceObj.GetDeviceSpecificEvrakHelperObject(this);
						_data_checked = true;
					}
					return _data;
				}
			}
			public int OutputID
			{
				get { return _outputID; }
				set { _outputID = value; }
			}
			public TEvrak Owner
			{
				get { return _Owner; }
			}

			/// <summary>
			/// Parameterless constructor for XmlSerializer. No OutputID is assigned here; the value
			/// comes from the XML instead.
			/// </summary>
			public TEvrakElement()
			{

			}
			public TEvrakElement(TEvrak AOwner)
			{
				_Owner = AOwner;
				if (_Owner != null)
				{
					// Reads the device's OutputID counter, adds one and stores it back.
					// TEvrak.Init uses the same counter, so documents and their elements draw from
					// one shared sequence.
					_outputID = _Owner.DeviceObj.__GetPropertyInt(PIDX_OutputID) + 1;
					_Owner.DeviceObj.__SetProperty(PIDX_OutputID, _outputID, false);
				}
			}
		}
		/// <summary>
		/// One receipt line: a sale, a void, an adjustment or another TEvrakSatirType kind. Its
		/// amounts are signed by OperationSign and summed by subtotal, total and TEvrak.SubTotal.
		/// </summary>
		public class TEvrakSatir : TEvrakElement
		{
			private TEvrakSatir _prev;

			public TEvrakSatirType Type;
			public string barcode;
			public string department; // Department Group'ıdır
			public string description;
			public int plu;
			/// <summary> KDV Dahil Fiyat
			/// </summary>
			public decimal price;
			/// <summary> Iptal, ara toplam düzeltme gibi elementlerde alanlar anlamlı olan elementler için dikkat edilmelidir.
			/// </summary>
			public int quantity;
			public int vatInfo;
			public decimal vatAmount;
			/// <summary> KDV düşülmüş fiyat.
			/// </summary>
			public decimal unitPrice;
			public UnitType unitType;
			/// <summary> Basılan fişin diplomatik olduğunu gösterir.
			/// </summary>
			public bool diplomatic;
			/// <summary> FPTR_AT_AMOUNT_DISCOUNT = 1
			///	FPTR_AT_AMOUNT_SURCHARGE = 2
			///	FPTR_AT_PERCENTAGE_DISCOUNT = 3
			///	FPTR_AT_PERCENTAGE_SURCHARGE = 4
			/// </summary>
			public int adjustmentType;
			public decimal amount;

			/// <summary>
			/// Unsigned amount of the line; SignedCalculated applies the sign before any summing.
			/// </summary>
			public decimal calculated;
			/// <summary> Merge edilmiş (unique olan) vatInfo'ların Matrah değeri
			/// </summary>
			public decimal matrahtoplam;


			[XmlIgnore]
			public TEvrakElement Related;
			[XmlIgnore]
			public TEvrakElement Matrah;
			/// <summary> Adjustment'da olur.
			/// </summary>
			[XmlIgnore]
			public List<TEvrakSatir> VoidWith = new List<TEvrakSatir>();

			#region Xml Serialization Ref fields [OutputID]
			/// <summary> Serialize ederken kullanılıyor. Related elemanın OutputID'i
			/// </summary>
			[XmlElement(ElementName = "Related")]
			public int ref_Related = 0;
			/// <summary> Serialize ederken kullanılıyor. Matrah elemanın OutputID'i
			/// </summary>
			[XmlElement(ElementName = "Matrah")]
			public int ref_Matrah = 0;
			/// <summary> Serialize ederken kullanılıyor. VoidWith elemanların OutputID'i
			/// </summary>
			[XmlElement(ElementName = "VoidWith")]
			public List<int> ref_VoidWith = new List<int>();
			#endregion

			/// <summary>
			/// Voids of sales and voids of adjustments. These flip the sign in OperationSign.
			/// </summary>
			public bool IsVoidElement()
			{
				return Type == TEvrakSatirType.RecItemVoid
							|| Type == TEvrakSatirType.RecItem_FuelVoid
							|| Type == TEvrakSatirType.RecItem_PackageVoid
							|| Type == TEvrakSatirType.RecItemAdjustmentVoid
							|| Type == TEvrakSatirType.SubtotalAdjustmentVoid;
			}
			/// <summary>
			/// Sale lines together with their voids. RelatedRoot and TEvrak.SubTotal rely on voids
			/// being counted here.
			/// </summary>
			public bool IsSaleElement()
			{
				return Type == TEvrakSatirType.RecItem
						|| Type == TEvrakSatirType.RecItem_Fuel
						|| Type == TEvrakSatirType.RecItem_Package
						|| Type == TEvrakSatirType.RecItemVoid
						|| Type == TEvrakSatirType.RecItem_FuelVoid
						|| Type == TEvrakSatirType.RecItem_PackageVoid;
			}

			public bool IsAdjustmentElement()
			{
				return
						Type == TEvrakSatirType.RecItemAdjustment
						|| Type == TEvrakSatirType.SubtotalAdjustment
						|| Type == TEvrakSatirType.RecItemAdjustmentVoid
						|| Type == TEvrakSatirType.SubtotalAdjustmentVoid;
			}

			/// <summary>
			/// Percentage kinds are 3, 4 and 6; 1, 2 and 5 are amount kinds. Lines that are not
			/// adjustments always return false.
			/// </summary>
			public bool IsPercentageElement()
			{
				if (!IsAdjustmentElement()) return false;
				switch (adjustmentType)
				{
					case 3:
					case 4:
					case 6:
						return true;
					case 1:
					case 2:
					case 5: return false;
					default:
						return false;
				}
			}

			/// <summary>
			/// Discount kinds are 1, 3, 5 and 6, and surcharges are 2 and 4. The line's Type is not
			/// checked, and the default 0 counts as no discount.
			/// </summary>
			public bool IsDiscount()
			{
				switch (adjustmentType)
				{
					case 1:
					case 3:
					case 5:
					case 6: return true;
					case 2:
					case 4: return false;
					default:
						return false;
				}
			}

			/// <summary> Zaten evrak hazırlanırken _ownerEvrak non-null set edilmiş oluyor.
			/// </summary>
			public TEvrakSatir Prev
			{
				get
				{
					// The previous line is looked up by position in the owner's Items and cached
					// on the first non-null result, so lines inserted later in front of it are not
					// seen. A first line gives null and is looked up again on each read. An owner
					// is required.
					if (_prev == null)
					{
						int si = _Owner.Items.IndexOf(this);
						if (si > 0)
							_prev = _Owner.Items[si - 1];
						else
							_prev = null;
					}
					return _prev;
				}
			}

			public decimal subtotal
			{
				get
				{
					// Running sum from the first line up to this one, built by recursion through
					// Prev. Example: a sale of 10 and then an amount discount of 2 give 8 at the
					// discount line.
					TEvrakSatir prev = Prev;
					if (prev != null)
						return prev.subtotal + SignedCalculated;
					else
						return SignedCalculated;
				}
			}
			public decimal total
			{
				// Sums along the Matrah chain instead of along line order, so an adjustment's
				// total is its base line's total plus its own signed amount.
				get { return Matrah != null && Matrah is TEvrakSatir ? ((TEvrakSatir)Matrah).total + SignedCalculated : SignedCalculated; }
			}
			/// <summary> Hesaplamalarda eklenip çıkarılır.
			/// </summary>
			public int OperationSign()
			{
				// A void gives -1 and a discount flips the sign again. A discount void therefore
				// gives +1, which adds back what the discount took off.
				int res = 0;
				if (IsVoidElement())
					res = -1;
				else
					res = 1;
				if (IsDiscount())
					res *= -1;
				return res;
			}
			/// <summary> Hesaplamalarda eklenip çıkarılır.
			/// </summary>
			public decimal SignedCalculated
			{
				get { return calculated * OperationSign(); }
			}
			public TEvrakSatir RelatedRoot
			{
				get
				{
					// An adjustment with a Matrah takes that line's root; a Matrah that is not a
					// TEvrakSatir yields null. Without a Matrah, the search walks back from the
					// line before to the nearest sale or sale-void line.
					if (IsAdjustmentElement())
					{
						if (Matrah != null)
						{
							if (Matrah is TEvrakSatir) return ((TEvrakSatir)Matrah).RelatedRoot;
							else
								return null;
						}
						TEvrakSatir res = Prev;
						while (res != null && !res.IsSaleElement())
							res = res.Prev;
						return res;
					}
					else
					{
						// A sale line is its own root; any other non-adjustment line walks back to
						// the nearest earlier sale line, or null if there is none.
						TEvrakSatir res = this;
						while (res != null && !res.IsSaleElement())
							res = res.Prev;
						return res;
					}
				}
			}
			/// <summary> Iki element birbirine refer ediyor mu demek. WithThis'in VoidWith listesiyle ve kendi Related'ına kadar kontrol edilir.
			/// </summary>
			public bool IsRelated(TEvrakSatir WithThis)
			{
				// Walks WithThis and then each Related link in turn. The result is true when the
				// walk reaches this line, or when any line on the way lists this line in VoidWith.
				// Equality is by reference.
				TEvrakSatir Root = WithThis;
				while (Root != null)
				{
					if ((object)Root == (object)this) return true;
					if (Root.VoidWith.IndexOf(this) >= 0) return true;
					Root = (TEvrakSatir)Root.Related;
				}
				return false;
			}
			/// <summary> -1 if not included in owner. It's calculated in getter
			/// </summary>
			public int LineNumber
			{
				get
				{
					// Zero-based position in Items, found by search on each read. Without an owner
					// the result is 0, the same as for the first line.
					if (_Owner != null)
						return _Owner.Items.IndexOf(this);
					else
						return 0;
				}
			}

			public TEvrakSatir()
			{
			}

			public TEvrakSatir(TEvrak AOwner)
				: base(AOwner)
			{
				// The base constructor has already taken the OutputID. The line is appended to
				// Items only if that exact instance is not there yet.
				if (_Owner != null && _Owner.Items.Find(x => (object)x == (object)this) == null)
					_Owner.Items.Add(this);
			}
		}
		public class TEvrakOdemeBonus
		{
			public PaymentBankaBonus Type;
			public decimal ActualAmount;
		}
		public class PaymentCardList
		{
			public StringBuilder CardList;
			/// <summary> true ise sıfırdan farklı kabul et
			/// </summary>
			public bool CardListNot;
		}

		/// <summary>
		/// One payment of a document, kept in the owner's Payments. ActualAmount is the value that
		/// PaymentTotal adds up.
		/// </summary>
		public class TEvrakOdeme : TEvrakElement
		{
			/// <summary> Evrak sonu odeme tipi (kredi kartı, hediye çeki gibi)
			/// </summary>
			public PaymentType Type;
			public PaymentBase Sub;
			public bool Void;
			/// <summary> Evrak'ın currency'si ile ödeme birimi arasındaki oran.
			/// </summary>
			public double CurrencyRate;
			public PaymentNakit CurrencyType;
			/// <summary> ActualAmount ile amount farklı currencies'te olabilir
			/// </summary>
			public decimal OriginalAmount;
			public decimal ActualAmount;
			public PaymentBankaInstallment InstallmentType;
			/// <summary> Kredi kartlı taksit sayısını belirtir
			/// </summary>
			public int Installment;
			public PaymentBankaKampanya Kampanya;
			public int ErrorCode;
			public string ErrorText;
			/// <summary> Kart numarası
			/// </summary>
			public string CardNumber;
			/// <summary> Bankadan alınan onay numarası
			/// </summary>
			public string ProvisionID;
			public string TerminalID;
			public string BatchNumber;
			public string SysTraceNumber;
			public string Code;
			public string SerialNumber;

			/// <summary> Ödeme yapılan kredi kartının son kullanım tarihi.
			/// </summary>
			public DateTime ValidTo;

			public DateTime RefEvrTarih;
			public int RefEvrFisNo;
			public int RefEvrZNo;
			public string RefEvrTerminal;

			/// <summary> Implementasyon kendi payment detaylarını buraya diser.
			/// </summary>
			public string Description;

			public string EvrakBilgileri;
			public string ReferansNo;

			/// <summary> Yemek Çeki Şirketlerinin adlarını bu alana yazabilirler.
			/// </summary>
			public string YemekCekiFirmasi;
			/// <summary>
			/// Letter code of the payment type; Type must be set before this is read.
			/// </summary>
			public char PredefinedIndex
			{
				get { return Type.Type; }
			}
			public List<TEvrakOdemeBonus> BonusList = new List<TEvrakOdemeBonus>();
			[XmlIgnore]
			public List<object> SelectOnPos = new List<object>();

			public TEvrakOdeme()
			{
			}

			public TEvrakOdeme(TEvrak AOwner, PaymentType AType)
				: base(AOwner)
			{
				// Registered in Payments once by reference before Type is stored, with an OutputID
				// from the same counter as lines.
				if (_Owner != null && _Owner.Payments.Find(x => (object)x == (object)this) == null)
					_Owner.Payments.Add(this);
				Type = AType;
			}
		}
		public class TEvrakReferans
		{
			public string Kurum;
			public DateTime Tarih;
			/// <summary> Kurumun belirlediği EvrakNo
			/// </summary>
			public TEvrakID EvrakNo;
			/// <summary> Abone Numarası
			/// </summary>
			public string AboneNo;
			public float Amount;
			public float Komisyon;
		}
		/// <summary>
		/// A receipt or other fiscal document with its lines, payments, identifiers and currency.
		/// It is tied to a device and, optionally, to a container list that it adds itself to.
		/// </summary>
		public class TEvrak
		{
			private int _outputID;
			private string _FaturaUUID;
			private FiscalTransactionType _TransactionType;
			/// <summary> Device-implementation tarafından Data ilişkilendirilirse UI tarafından üzerine oturtulamaz.
			/// </summary>
			private object _data;
			private bool _data_checked;
			public FiscalReceiptType ReceiptType;
			public FiscalDocumentType DocumentType;
			public FiscalReportType ReportType;
			public TEvrakID EvrakID;
			public DateTime EvrakTarihi;
			public TEvrakID IrsaliyeID;
			public TFiscalID FiscalID;
			public TClientInfo ClientInfo;
			public float Amount;
			public DateTime ParkingTime;
			public TEvrakReferans Referans;
			public int LastResultCode;
			public int LastResultExtended;
			public string LastErrorMessage;
			public PaymentNakit EvrakDovizi;
			public Byte DuzeltmeEklendi;

			private FiscalPrinterBase _DeviceObj;
			private IList<TEvrak> _Container;

			public List<TEvrakSatir> Items;
			public List<TEvrakOdeme> Payments;

			public string FaturaUUID
			{
				get { return _FaturaUUID; }
				set
				{
					// Assigning a new value, or any value while the current one is empty, stores
					// it and sends DirectIO 206 with the old value to the device. Init runs this
					// with a fresh GUID, so a document built with a device reports it at once with
					// a null old value.
					if (String.IsNullOrEmpty(_FaturaUUID) || !_FaturaUUID.Equals(value)) 
					{ 
						String oldVal = _FaturaUUID;
						_FaturaUUID = value; 
						if (_DeviceObj != null) 
							_DeviceObj._SODirectIO(206, 1, oldVal);
					}
				}
			}
			public FiscalTransactionType TransactionType
			{
				get { return _TransactionType; }
				set
				{
					// Only a real change does anything. The device's cash payment type then
					// chooses the default currency for the new transaction type, so settings must
					// hold a payment type with code 'n'.
					if (_TransactionType != value)
					{
						_TransactionType = value;
						if (_DeviceObj != null)
						{
							PaymentType nPaymentType = _DeviceObj.DeviceSettings.PaymentTypes.Find(x => x.Type == 'n');
							EvrakDovizi = nPaymentType.DefaultCash(_TransactionType);
						}
					}
				}
			}
			/// <summary> Device-implementation tarafından Data ilişkilendirilirse UI tarafından üzerine oturtulamaz.
			/// </summary>
			[XmlIgnore]
			public object Data
			{
				get
				{
					// The device is asked once for its helper object for this document; a null
					// result is cached as well.
					if (_data == null && !_data_checked && _DeviceObj != null)
					{
						_data = DeviceObj.GetDeviceSpecificEvrakHelperObject(this);
						_data_checked = true;
					}
					return _data;
				}
			}
			public IList<TEvrak> Container
			{
				get { return _Container; }
			}

			public TEvrak(IList<TEvrak> AContainer, FiscalPrinterBase ADeviceObj)
			{
				// The fields are set before Init so that the FaturaUUID setter in Init can already
				// reach the device. The second Init call, with Loaded false, then registers the
				// document in the container and takes an OutputID.
				_Container = AContainer;
				_DeviceObj = ADeviceObj;
				Init();

				Init(AContainer, ADeviceObj, false);
			}
			public TEvrak()
			{
				Init();
			}

			/// <summary>
			/// Resets the document to an empty generic receipt: new identifiers, a new GUID, the
			/// current time, and empty Items and Payments.
			/// </summary>
			public void Init()
			{
				ReceiptType = FiscalReceiptType.FPTR_RT_GENERIC;
				FiscalID = new TFiscalID();
				FaturaUUID = System.Guid.NewGuid().ToString();
				EvrakID = new TEvrakID();
				EvrakTarihi = DateTime.Now;
				IrsaliyeID = new TEvrakID();
				Items = new List<TEvrakSatir>();
				Payments = new List<TEvrakOdeme>();
			}

			/// <summary> DeSerialization sonuanda aktif edilirken çalışır never call explicitly - Execute this code after deserialize a TEvrak instance
			/// </summary>
			public void Init(IList<TEvrak> AContainer, FiscalPrinterBase AOwner, bool Loaded)
			{
				// Loaded is true only after deserialization, when container and device are not yet
				// set. The constructor passes false because it has already stored both.
				if (Loaded)
				{
					_Container = AContainer;
					_DeviceObj = AOwner;
				}
				// Adds the document to the container at most once.
				if (Container != null && Container.IndexOf(this) < 0)
					Container.Add(this);
				if (_DeviceObj != null)
				{
					_outputID = _DeviceObj.__GetPropertyInt(PIDX_OutputID) + 1;
					_DeviceObj.__SetProperty(PIDX_OutputID, _outputID, false);

					PaymentType nPaymentType = _DeviceObj.DeviceSettings.PaymentTypes.Find(x => x.Type == 'n');
					EvrakDovizi = nPaymentType.DefaultCash(TransactionType == 0 ? FiscalTransactionType.FPTR_TT_SALE : TransactionType);
				}
			}
			~TEvrak()
			{
				// Removes the document from its container and releases the device reference.
				if (Container != null) Container.Remove(this);
				_DeviceObj = null;
			}
			public FiscalPrinterBase DeviceObj
			{
				get { return _DeviceObj; }
			}
			public int OutputID
			{
				get { return _outputID; }
			}

			/// <summary>
			/// Reverse of Update_ref_Fields: lines are searched first and then payments. The result
			/// is null when no element has that OutputID.
			/// </summary>
			public object FindItem(int OutputID)
			{
				object res = null;
				res = Items.Find(x => x.OutputID == OutputID);
				if (res != null) return res;
				return Payments.Find(x => x.OutputID == OutputID);
			}
			#region Xml Serialization Ref fields [OutputID]
			/// <summary>
			/// A missing element maps to 0, which FindItem will not match as long as assigned
			/// OutputIDs start above the counter's initial value.
			/// </summary>
			private int OutputIDFrom(TEvrakElement Element)
			{
				if (Element != null) return Element.OutputID;
				return 0;
			}
			#endregion
			/// <summary>
			/// Sale lines (voids included) and adjustment lines are summed with their signs, and
			/// all other lines are left out. The device correction value is added only when
			/// DuzeltmeEklendi is 1. Example: sale 10, its void, sale 5 and an amount discount of 1
			/// give 10 - 10 + 5 - 1 = 4.
			/// </summary>
			public decimal SubTotal()
			{
				return Items.Sum(x => x.IsSaleElement() ? x.SignedCalculated : 0)
					 + Items.Sum(x => x.IsAdjustmentElement() ? x.SignedCalculated : 0)
					 + (DuzeltmeEklendi == 1 ? DeviceObj._DuzeltmeDegeri : 0);
			}
			public decimal PaymentTotal()
			{
				// Adds ActualAmount over all payments; an empty list gives 0.
				return Payments.Sum(x => x.ActualAmount);
			}

			/// <summary> Xml Serialization için kullanılıyor
			/// </summary>
			public void Update_ref_Fields()
			{
				// Related, Matrah and VoidWith are not serialized, so they must be copied into the
				// ref_ fields as OutputIDs before writing XML, and any change to the links after
				// this call needs another call. A null link becomes 0. ref_VoidWith is cleared
				// first so that repeated calls do not add duplicates.
				for (int i = 0; i < Items.Count; i++)
				{
					Items[i].ref_Matrah = OutputIDFrom(Items[i].Matrah);
					Items[i].ref_Related = OutputIDFrom(Items[i].Related);
					Items[i].ref_VoidWith.Clear();
					for (int j = 0; j < Items[i].VoidWith.Count; j++)
						Items[i].ref_VoidWith.Add(OutputIDFrom(Items[i].VoidWith[j]));
				}

			}
		}
		/// <summary>
		/// Device-wide tables and counters. TEvrak looks up the 'n' entry in PaymentTypes to pick
		/// its currency.
		/// </summary>
		public class TDeviceSettings
		{
			public TFiscalPrnFiscalInfo FiscalInfo;
			public TFiscalPrnDeviceInfo DeviceInfo;
			public List<TaxType> TaxTypes = new List<TaxType>();
			/// <summary> FSCP_UNIT*
			/// </summary>
			public List<UnitType> UnitTypes = new List<UnitType>();
			public List<PaymentType> PaymentTypes = new List<PaymentType>();
			public List<TCashierInfo> Cashiers = new List<TCashierInfo>();
		}
	}
}
