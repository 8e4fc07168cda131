/*
 * Collects the numeric and character codes that fiscal printer drivers built on this class use for
 * printer properties, capabilities, stations, states, reports, errors, barcodes, bitmaps, paper
 * handling, invoices and payments. It also declares the per-driver state they share. Many groups
 * restart their numbering at 1, so one number means different things in different groups, and a
 * code must always be read against the property or call it belongs to. The Guid attribute gives
 * the type a fixed identity when it is exposed through COM. Every concrete driver must implement
 * OpenConnection and CloseConnection, and the protected fields stay at 0 or false until a subclass
 * sets them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Newtonsoft.Json;


namespace DalraTro
{
    [Guid("9996DFC3-4DEC-44A9-90CF-5B1FC2C36436")]

    public abstract partial class FiscalPrinterBase : CommonBase
    {        
        #region PID
        // FiscalPrinter POS for .NET PIDX
        protected const int PIDXFptr_AmountDecimalPlaces = 16001;
        /// <summary>
        /// Property ids run from 16001 to 16036 in steps of one with no gaps, so each name maps to
        /// exactly one id. A subclass answering property queries can switch on all of them without
        /// duplicate case labels.
        /// </summary>
        protected const int PIDXFptr_AsyncMode = 16002;
        protected const int PIDXFptr_CheckTotal = 16003;
        protected const int PIDXFptr_CountryCode = 16004;
        protected const int PIDXFptr_CoverOpen = 16005;
        protected const int PIDXFptr_DayOpened = 16006;
        protected const int PIDXFptr_DescriptionLength = 16007;
        protected const int PIDXFptr_DuplicateReceipt = 16008;
        protected const int PIDXFptr_ErrorLevel = 16009;
        protected const int PIDXFptr_ErrorOutID = 16010;
        protected const int PIDXFptr_ErrorState = 16011;
        protected const int PIDXFptr_ErrorStation = 16012;
        protected const int PIDXFptr_FlagWhenIdle = 16013;
        protected const int PIDXFptr_JrnEmpty = 16014;
        protected const int PIDXFptr_JrnNearEnd = 16015;
        protected const int PIDXFptr_MessageLength = 16016;
        protected const int PIDXFptr_NumHeaderLines = 16017;
        protected const int PIDXFptr_NumTrailerLines = 16018;
        protected const int PIDXFptr_NumVatRates = 16019;
        protected const int PIDXFptr_PrinterState = 16020;
        protected const int PIDXFptr_QuantityDecimalPlaces = 16021;
        protected const int PIDXFptr_QuantityLength = 16022;
        protected const int PIDXFptr_RecEmpty = 16023;
        protected const int PIDXFptr_RecNearEnd = 16024;
        protected const int PIDXFptr_RemainingFiscalMemory = 16025;
        protected const int PIDXFptr_SlpEmpty = 16026;
        protected const int PIDXFptr_SlpNearEnd = 16027;
        protected const int PIDXFptr_SlipSelection = 16028;
        protected const int PIDXFptr_TrainingModeActive = 16029;
        protected const int PIDXFptr_ActualCurrency = 16030;
        protected const int PIDXFptr_ContractorId = 16031;
        /// <summary>
        /// DateType through TotalizerType (16032 to 16036) extend the same run, so a range test of
        /// id &gt;= 16001 &amp;&amp; id &lt;= 16036 covers every property id in this block and
        /// nothing else declared here.
        /// </summary>
        protected const int PIDXFptr_DateType = 16032;
        protected const int PIDXFptr_FiscalReceiptStation = 16033;
        protected const int PIDXFptr_FiscalReceiptType = 16034;
        protected const int PIDXFptr_MessageType = 16035;
        protected const int PIDXFptr_TotalizerType = 16036;

        // CAP's
        protected const int PIDXFptr_CapAdditionalLines = 16501;
        /// <summary>
        /// Capability ids start at 16501, exactly 500 above the property ids, so the two blocks
        /// never overlap. For example, CapCheckTotal is 16504 while CheckTotal is 16003, and
        /// CapRecPresent is 16524 while RecNearEnd is 16024.
        /// </summary>
        protected const int PIDXFptr_CapAmountAdjustment = 16502;
        protected const int PIDXFptr_CapAmountNotPaid = 16503;
        protected const int PIDXFptr_CapCheckTotal = 16504;
        protected const int PIDXFptr_CapCoverSensor = 16505;
        protected const int PIDXFptr_CapDoubleWidth = 16506;
        protected const int PIDXFptr_CapDuplicateReceipt = 16507;
        protected const int PIDXFptr_CapFixedOutput = 16508;
        protected const int PIDXFptr_CapHasVatTable = 16509;
        protected const int PIDXFptr_CapIndependentHeader = 16510;
        protected const int PIDXFptr_CapItemList = 16511;
        protected const int PIDXFptr_CapJrnEmptySensor = 16512;
        protected const int PIDXFptr_CapJrnNearEndSensor = 16513;
        protected const int PIDXFptr_CapJrnPresent = 16514;
        protected const int PIDXFptr_CapNonFiscalMode = 16515;
        protected const int PIDXFptr_CapOrderAdjustmentFirst = 16516;
        protected const int PIDXFptr_CapPercentAdjustment = 16517;
        protected const int PIDXFptr_CapPositiveAdjustment = 16518;
        protected const int PIDXFptr_CapPowerLossReport = 16519;
        protected const int PIDXFptr_CapPredefinedPaymentLines = 16520;
        protected const int PIDXFptr_CapReceiptNotPaid = 16521;
        protected const int PIDXFptr_CapRecEmptySensor = 16522;
        protected const int PIDXFptr_CapRecNearEndSensor = 16523;
        protected const int PIDXFptr_CapRecPresent = 16524;
        protected const int PIDXFptr_CapRemainingFiscalMemory = 16525;
        protected const int PIDXFptr_CapReservedWord = 16526;
        protected const int PIDXFptr_CapSetHeader = 16527;
        protected const int PIDXFptr_CapSetPOSID = 16528;
        protected const int PIDXFptr_CapSetStoreFiscalID = 16529;
        protected const int PIDXFptr_CapSetTrailer = 16530;
        protected const int PIDXFptr_CapSetVatTable = 16531;
        protected const int PIDXFptr_CapSlpEmptySensor = 16532;
        protected const int PIDXFptr_CapSlpFiscalDocument = 16533;
        protected const int PIDXFptr_CapSlpFullSlip = 16534;
        protected const int PIDXFptr_CapSlpNearEndSensor = 16535;
        protected const int PIDXFptr_CapSlpPresent = 16536;
        protected const int PIDXFptr_CapSlpValidation = 16537;
        protected const int PIDXFptr_CapSubAmountAdjustment = 16538;
        protected const int PIDXFptr_CapSubPercentAdjustment = 16539;
        protected const int PIDXFptr_CapSubtotal = 16540;
        protected const int PIDXFptr_CapTrainingMode = 16541;
        protected const int PIDXFptr_CapValidateJournal = 16542;
        protected const int PIDXFptr_CapXReport = 16543;
        /// <summary>
        /// The later capabilities, from 16544 to 16556, continue straight on after CapXReport at
        /// 16543, so the capability block also has no gaps and ends at
        /// CapPositiveSubtotalAdjustment, 16556.
        /// </summary>
        protected const int PIDXFptr_CapAdditionalHeader = 16544;
        protected const int PIDXFptr_CapAdditionalTrailer = 16545;
        protected const int PIDXFptr_CapChangeDue = 16546;
        protected const int PIDXFptr_CapEmptyReceiptIsVoidable = 16547;
        protected const int PIDXFptr_CapFiscalReceiptStation = 16548;
        protected const int PIDXFptr_CapFiscalReceiptType = 16549;
        protected const int PIDXFptr_CapMultiContractor = 16550;
        protected const int PIDXFptr_CapOnlyVoidLastItem = 16551;
        protected const int PIDXFptr_CapPackageAdjustment = 16552;
        protected const int PIDXFptr_CapPostPreLine = 16553;
        protected const int PIDXFptr_CapSetCurrency = 16554;
        protected const int PIDXFptr_CapTotalizerType = 16555;
        protected const int PIDXFptr_CapPositiveSubtotalAdjustment = 16556;

        // capabilities
        protected const int PIDXPtr_RecLinesToPaperCut = 8019;
        /// <summary>
        /// These printer ids sit in the 8000 range, apart from both fiscal blocks:
        /// RecLinesToPaperCut at 8019 is a property id, while the capability ids start at 8526.
        /// </summary>
        protected const int PIDXPtr_CapRecPapercut = 8526;
        /// <summary>
        /// PIDXPtr_CapRecPresent (8527) and PIDXFptr_CapRecPresent (16524) differ only in Ptr
        /// versus Fptr in the name but carry different ids, so the prefix decides which value is
        /// passed.
        /// </summary>
        protected const int PIDXPtr_CapRecPresent = 8527;
        protected const int PIDXPtr_CapRecStamp = 8530;

        // Fptr POS for .NET PIDXFptr
        protected const int PIDXFptr_ErrorString = 1016001;
        /// <summary>
        /// Each id in this group is a fiscal property id plus 1000000. ErrorString is 1016001,
        /// which is 16001 plus 1000000, the same base as AmountDecimalPlaces. The offset keeps
        /// these apart from the 16001 block, so one switch can hold both groups.
        /// </summary>
        protected const int PIDXFptr_PredefinedPaymentLines = 1016002;
        protected const int PIDXFptr_ReservedWord = 1016003;
        protected const int PIDXFptr_AdditionalHeader = 1016004;
        protected const int PIDXFptr_AdditionalTrailer = 1016005;
        protected const int PIDXFptr_ChangeDue = 1016006;
        protected const int PIDXFptr_PostLine = 1016007;
        protected const int PIDXFptr_PreLine = 1016008;
        #endregion

        #region Const
        // Station
        protected const int FPTR_S_JOURNAL = 1;
        protected const int FPTR_S_RECEIPT = 2;
        protected const int FPTR_S_SLIP = 4;
        /// <summary>
        /// Stations are bit flags: journal 1, receipt 2, slip 4. FPTR_S_JOURNAL_RECEIPT is 3, the
        /// OR of journal and receipt. A test such as (station &amp; FPTR_S_RECEIPT) != 0 is
        /// therefore true for both 2 and 3, while station == FPTR_S_RECEIPT is true only for 2.
        /// </summary>
        protected const int FPTR_S_JOURNAL_RECEIPT = 3;

        // ActualCurrency
        protected const int FPTR_AC_BRC = 1; // Brazil                  
        protected const int FPTR_AC_BGL = 2; // Bulgaria                   
        protected const int FPTR_AC_EUR = 3; // Euro                        
        protected const int FPTR_AC_GRD = 4; // Greece                      
        protected const int FPTR_AC_HUF = 5; // Hungary                   
        protected const int FPTR_AC_ITL = 6; // Italy                    
        protected const int FPTR_AC_PLZ = 7; // Poland                      
        protected const int FPTR_AC_ROL = 8; // Romania (obsolete)              
        protected const int FPTR_AC_RUR = 9; // Russia 
        protected const int FPTR_AC_TRL = 10; // Turkey (obsolete)      
        protected const int FPTR_AC_CZK = 11; // Czech Republic      
        protected const int FPTR_AC_UAH = 12; // Ukraine       
        protected const int FPTR_AC_SEK = 13; // Sweden    
        /// <summary>
        /// Currency codes run from 1 to 13 without gaps, and FPTR_AC_OTHER jumps to 200. A range
        /// check of 1 to 13 on its own would therefore reject the Other code.
        /// </summary>
        protected const int FPTR_AC_OTHER = 200; // Other                            

        // CheckID
        protected const int FPTR_CID_FIRST = 1;
        protected const int FPTR_CID_SECOND = 2;
        protected const int FPTR_CID_SINGLE = 3;

        // CountryCode
        protected const int FPTR_CC_BRAZIL = 1;  // Brazil               
        protected const int FPTR_CC_GREECE = 2;  // Greece                      
        protected const int FPTR_CC_HUNGARY = 4;  // Hungary                   
        protected const int FPTR_CC_ITALY = 8;  // Italy                       
        protected const int FPTR_CC_POLAND = 0x10;  // Poland                     
        /// <summary>
        /// Unlike the currency codes, country codes are single bits (1, 2, 4 up to 0x800), so
        /// several can be held in one int. Turkey 0x20 OR Greece 0x2 gives 0x22, and (code &amp;
        /// FPTR_CC_TURKEY) != 0 still picks Turkey out. Note that 2 means Greece here but Bulgaria
        /// among the currency codes.
        /// </summary>
        protected const int FPTR_CC_TURKEY = 0x20;  // Turkey                     
        protected const int FPTR_CC_RUSSIA = 0x40;  // Russia                     
        protected const int FPTR_CC_BULGARIA = 0x80;  // Bulgaria                   
        protected const int FPTR_CC_ROMANIA = 0x100; // Romania                    
        protected const int FPTR_CC_CZECH_REPUBLIC = 0x200; // Czech Republic             
        protected const int FPTR_CC_UKRAINE = 0x400; // Ukraine 
        protected const int FPTR_CC_SWEDEN = 0x800; // Sweden                     
        /// <summary>
        /// FPTR_CC_OTHER is bit 30 (0x40000000), the highest bit that keeps an int positive. It
        /// lies far above Sweden's bit 11 (0x800), so bits 12 to 29 carry no country in this class.
        /// </summary>
        protected const int FPTR_CC_OTHER = 0x40000000; // Other                      

        // DateType
        protected const int FPTR_DT_CONF = 1;
        protected const int FPTR_DT_EOD = 2;
        protected const int FPTR_DT_RESET = 3;
        protected const int FPTR_DT_RTC = 4;
        protected const int FPTR_DT_VAT = 5;
        protected const int FPTR_DT_START = 6;

        // ErrorLevel
        protected const int FPTR_EL_NONE = 1;
        /// <summary>
        /// Error levels start at 1, so 0 matches none of them.
        /// </summary>
        protected const int FPTR_EL_RECOVERABLE = 2;
        protected const int FPTR_EL_FATAL = 3;
        protected const int FPTR_EL_BLOCKED = 4;

        // PrinterState
        protected const int FPTR_PS_MONITOR = 1;
        /// <summary>
        /// Printer states are plain sequential values, not flags. FPTR_PS_FISCAL_RECEIPT_TOTAL is
        /// 3, which equals FISCAL_RECEIPT (2) OR MONITOR (1), so a state must be compared with ==
        /// rather than tested with a mask.
        /// </summary>
        protected const int FPTR_PS_FISCAL_RECEIPT = 2;
        protected const int FPTR_PS_FISCAL_RECEIPT_TOTAL = 3;
        protected const int FPTR_PS_FISCAL_RECEIPT_ENDING = 4;
        protected const int FPTR_PS_FISCAL_DOCUMENT = 5;
        protected const int FPTR_PS_FIXED_OUTPUT = 6;
        protected const int FPTR_PS_ITEM_LIST = 7;
        protected const int FPTR_PS_LOCKED = 8;
        protected const int FPTR_PS_NONFISCAL = 9;
        protected const int FPTR_PS_REPORT = 10;

        // SlipSelection
        protected const int FPTR_RS_RECEIPT = 1;
        /// <summary>
        /// FPTR_RS_SLIP is 2, and FPTR_SS_VALIDATION below is also 2. The RS and SS codes share the
        /// SlipSelection heading but are separate sets, so each must be compared only within the
        /// setting it belongs to.
        /// </summary>
        protected const int FPTR_RS_SLIP = 2;

        // MessageType
        protected const int FPTR_MT_ADVANCE = 1;
        protected const int FPTR_MT_ADVANCE_PAID = 2;
        protected const int FPTR_MT_AMOUNT_TO_BE_PAID = 3;
        protected const int FPTR_MT_AMOUNT_TO_BE_PAID_BACK = 4;
        protected const int FPTR_MT_CARD = 5;
        protected const int FPTR_MT_CARD_NUMBER = 6;
        protected const int FPTR_MT_CARD_TYPE = 7;
        protected const int FPTR_MT_CASH = 8;
        protected const int FPTR_MT_CASHIER = 9;
        protected const int FPTR_MT_CASH_REGISTER_NUMBER = 10;
        protected const int FPTR_MT_CHANGE = 11;
        protected const int FPTR_MT_CHEQUE = 12;
        protected const int FPTR_MT_CLIENT_NUMBER = 13;
        protected const int FPTR_MT_CLIENT_SIGNATURE = 14;
        protected const int FPTR_MT_COUNTER_STATE = 15;
        protected const int FPTR_MT_CREDIT_CARD = 16;
        protected const int FPTR_MT_CURRENCY = 17;
        protected const int FPTR_MT_CURRENCY_VALUE = 18;
        protected const int FPTR_MT_DEPOSIT = 19;
        protected const int FPTR_MT_DEPOSIT_RETURNED = 20;
        protected const int FPTR_MT_DOT_LINE = 21;
        protected const int FPTR_MT_DRIVER_NUMB = 22;
        protected const int FPTR_MT_EMPTY_LINE = 23;
        protected const int FPTR_MT_FREE_TEXT = 24;
        protected const int FPTR_MT_FREE_TEXT_WITH_DAY_LIMIT = 25;
        protected const int FPTR_MT_GIVEN_DISCOUNT = 26;
        protected const int FPTR_MT_LOCAL_CREDIT = 27;
        protected const int FPTR_MT_MILEAGE_KM = 28;
        protected const int FPTR_MT_NOTE = 29;
        protected const int FPTR_MT_PAID = 30;
        protected const int FPTR_MT_PAY_IN = 31;
        protected const int FPTR_MT_POINT_GRANTED = 32;
        protected const int FPTR_MT_POINTS_BONUS = 33;
        protected const int FPTR_MT_POINTS_RECEIPT = 34;
        protected const int FPTR_MT_POINTS_TOTAL = 35;
        protected const int FPTR_MT_PROFITED = 36;
        protected const int FPTR_MT_RATE = 37;
        protected const int FPTR_MT_REGISTER_NUMB = 38;
        protected const int FPTR_MT_SHIFT_NUMBER = 39;
        protected const int FPTR_MT_STATE_OF_AN_ACCOUNT = 40;
        protected const int FPTR_MT_SUBSCRIPTION = 41;
        protected const int FPTR_MT_TABLE = 42;
        protected const int FPTR_MT_THANK_YOU_FOR_LOYALTY = 43;
        protected const int FPTR_MT_TRANSACTION_NUMB = 44;
        protected const int FPTR_MT_VALID_TO = 45;
        protected const int FPTR_MT_VOUCHER = 46;
        protected const int FPTR_MT_VOUCHER_PAID = 47;
        protected const int FPTR_MT_VOUCHER_VALUE = 48;
        protected const int FPTR_MT_WITH_DISCOUNT = 49;
        protected const int FPTR_MT_WITHOUT_UPLIFT = 50;
        /// <summary>
        /// Message types run from 1 to 50 without gaps, and FPTR_MT_CLIENT_VATINFO stands alone at
        /// 200, outside that run.
        /// </summary>
        protected const int FPTR_MT_CLIENT_VATINFO = 200;

        // SlipSelection
        protected const int FPTR_SS_FULL_LENGTH = 1;
        protected const int FPTR_SS_VALIDATION = 2;

        // TotalizerType
        protected const int FPTR_TT_DOCUMENT = 1;
        /// <summary>
        /// Totalizer types run from 1 to 4 and share their numbers with other groups. For example,
        /// FPTR_TT_DAY and FPTR_GD_DAILY_TOTAL are both 2, so the group is known only from the call
        /// that receives the value.
        /// </summary>
        protected const int FPTR_TT_DAY = 2;
        protected const int FPTR_TT_RECEIPT = 3;
        protected const int FPTR_TT_GRAND = 4;

        // GetData
        protected const int FPTR_GD_FIRMWARE = 10;
        /// <summary>
        /// GetData codes are declared out of numeric order but cover every number from 1 to 28
        /// exactly once. For example, FPTR_GD_CURRENT_TOTAL is 1, FPTR_GD_Z_REPORT is 7,
        /// FPTR_GD_FIRMWARE is 10 and FPTR_GD_DESCRIPTION_LENGTH is 28. A new code must take a
        /// number outside that range, or it would collide with an existing one.
        /// </summary>
        protected const int FPTR_GD_PRINTER_ID = 9;
        protected const int FPTR_GD_CURRENT_TOTAL = 1;
        protected const int FPTR_GD_DAILY_TOTAL = 2;
        protected const int FPTR_GD_GRAND_TOTAL = 8;
        protected const int FPTR_GD_MID_VOID = 6;
        protected const int FPTR_GD_NOT_PAID = 5;
        protected const int FPTR_GD_RECEIPT_NUMBER = 3;
        protected const int FPTR_GD_REFUND = 4;
        protected const int FPTR_GD_REFUND_VOID = 12;
        protected const int FPTR_GD_NUMB_CONFIG_BLOCK = 13;
        protected const int FPTR_GD_NUMB_CURRENCY_BLOCK = 14;
        protected const int FPTR_GD_NUMB_HDR_BLOCK = 15;
        protected const int FPTR_GD_NUMB_RESET_BLOCK = 16;
        protected const int FPTR_GD_NUMB_VAT_BLOCK = 17;
        protected const int FPTR_GD_FISCAL_DOC = 18;
        protected const int FPTR_GD_FISCAL_DOC_VOID = 19;
        protected const int FPTR_GD_FISCAL_REC = 20;
        protected const int FPTR_GD_FISCAL_REC_VOID = 21;
        protected const int FPTR_GD_NONFISCAL_DOC = 22;
        protected const int FPTR_GD_NONFISCAL_DOC_VOID = 23;
        protected const int FPTR_GD_NONFISCAL_REC = 24;
        protected const int FPTR_GD_RESTART = 11;
        protected const int FPTR_GD_SIMP_INVOICE = 25;
        protected const int FPTR_GD_Z_REPORT = 7;
        protected const int FPTR_GD_TENDER = 26;
        protected const int FPTR_GD_LINECOUNT = 27;
        protected const int FPTR_GD_DESCRIPTION_LENGTH = 28;

        // PredefinedPaymentLines
        protected const int FPTR_PDL_CASH = 1;
        /// <summary>
        /// Predefined payment line codes are ints from 1 to 22 without gaps. They are a separate
        /// scheme from the one-letter FPTR_PT payment codes further down, which are chars.
        /// </summary>
        protected const int FPTR_PDL_CHEQUE = 2;
        protected const int FPTR_PDL_CHITTY = 3;
        protected const int FPTR_PDL_COUPON = 4;
        protected const int FPTR_PDL_CURRENCY = 5;
        protected const int FPTR_PDL_DRIVEN_OFF = 6;
        protected const int FPTR_PDL_EFT_IMPRINTER = 7;
        protected const int FPTR_PDL_EFT_TERMINAL = 8;
        protected const int FPTR_PDL_TERMINAL_IMPRINTER = 9;
        protected const int FPTR_PDL_FREE_GIFT = 10;
        protected const int FPTR_PDL_GIRO = 11;
        protected const int FPTR_PDL_HOME = 12;
        protected const int FPTR_PDL_IMPRINTER_WITH_ISSUER = 13;
        protected const int FPTR_PDL_LOCAL_ACCOUNT = 14;
        protected const int FPTR_PDL_LOCAL_ACCOUNT_CARD = 15;
        protected const int FPTR_PDL_PAY_CARD = 16;
        protected const int FPTR_PDL_PAY_CARD_MANUAL = 17;
        protected const int FPTR_PDL_PREPAY = 18;
        protected const int FPTR_PDL_PUMP_TEST = 19;
        protected const int FPTR_PDL_SHORT_CREDIT = 20;
        protected const int FPTR_PDL_STAFF = 21;
        protected const int FPTR_PDL_VOUCHER = 22;

        // PrintRecordItem Constants
        protected const int FPTR_LC_ITEM = 1;
        /// <summary>
        /// Line codes run from 1 to 15, and each void code is one more than the code it undoes.
        /// FPTR_LC_ITEM 1 pairs with ITEM_VOID 2, DISCOUNT 3 with 4, SURCHARGE 5 with 6, REFUND 7
        /// with 8, SUBTOTAL_DISCOUNT 9 with 10 and SUBTOTAL_SURCHARGE 11 with 12. COMMENT, SUBTOTAL
        /// and TOTAL follow as 13 to 15.
        /// </summary>
        protected const int FPTR_LC_ITEM_VOID = 2;
        protected const int FPTR_LC_DISCOUNT = 3;
        protected const int FPTR_LC_DISCOUNT_VOID = 4;
        protected const int FPTR_LC_SURCHARGE = 5;
        protected const int FPTR_LC_SURCHARGE_VOID = 6;
        protected const int FPTR_LC_REFUND = 7;
        protected const int FPTR_LC_REFUND_VOID = 8;
        protected const int FPTR_LC_SUBTOTAL_DISCOUNT = 9;
        protected const int FPTR_LC_SUBTOTAL_DISCOUNT_VOID = 10;
        protected const int FPTR_LC_SUBTOTAL_SURCHARGE = 11;
        protected const int FPTR_LC_SUBTOTAL_SURCHARGE_VOID = 12;
        protected const int FPTR_LC_COMMENT = 13;
        protected const int FPTR_LC_SUBTOTAL = 14;
        protected const int FPTR_LC_TOTAL = 15;

        // PrintRecordItem Constants
        protected const int FPTR_DL_ITEM = 1;
        /// <summary>
        /// The DL codes reuse the numbers 1 to 12 under the same heading as the LC codes, but they
        /// do not line up. FPTR_DL_REFUND and FPTR_LC_REFUND are both 7, yet FPTR_DL_TOTAL is 10
        /// while FPTR_LC_TOTAL is 15, so one set cannot stand in for the other.
        /// </summary>
        protected const int FPTR_DL_ITEM_ADJUSTMENT = 2;
        protected const int FPTR_DL_ITEM_FUEL = 3;
        protected const int FPTR_DL_ITEM_FUEL_VOID = 4;
        protected const int FPTR_DL_NOT_PAID = 5;
        protected const int FPTR_DL_PACKAGE_ADJUSTMENT = 6;
        protected const int FPTR_DL_REFUND = 7;
        protected const int FPTR_DL_REFUND_VOID = 8;
        protected const int FPTR_DL_SUBTOTAL_ADJUSTMENT = 9;
        protected const int FPTR_DL_TOTAL = 10;
        protected const int FPTR_DL_VOID = 11;
        protected const int FPTR_DL_VOID_ITEM = 12;

        // PrintRecordTotal
        protected const int FPTR_GT_GROSS = 1;
        /// <summary>
        /// Total codes run from 1 to 17, and each void again sits one above its base:
        /// FPTR_GT_DISCOUNT 3 and its void 4, ITEM 5 and 6, REFUND 8 and 9, SURCHARGE 14 and 15.
        /// VAT and VAT_CATEGORY close the run at 16 and 17.
        /// </summary>
        protected const int FPTR_GT_NET = 2;
        protected const int FPTR_GT_DISCOUNT = 3;
        protected const int FPTR_GT_DISCOUNT_VOID = 4;
        protected const int FPTR_GT_ITEM = 5;
        protected const int FPTR_GT_ITEM_VOID = 6;
        protected const int FPTR_GT_NOT_PAID = 7;
        protected const int FPTR_GT_REFUND = 8;
        protected const int FPTR_GT_REFUND_VOID = 9;
        protected const int FPTR_GT_SUBTOTAL_DISCOUNT = 10;
        protected const int FPTR_GT_SUBTOTAL_DISCOUNT_VOID = 11;
        protected const int FPTR_GT_SUBTOTAL_SURCHARGES = 12;
        protected const int FPTR_GT_SUBTOTAL_SURCHARGES_VOID = 13;
        protected const int FPTR_GT_SURCHARGE = 14;
        protected const int FPTR_GT_SURCHARGE_VOID = 15;
        protected const int FPTR_GT_VAT = 16;
        protected const int FPTR_GT_VAT_CATEGORY = 17;

        // PrintRecordAdjustment
        protected const int FPTR_AT_AMOUNT_DISCOUNT = 1;
        /// <summary>
        /// Amount and percentage adjustments alternate: 1 and 2 are amount discount and surcharge,
        /// 3 and 4 are the percentage forms, and the coupon variants 5 and 6 repeat amount before
        /// percentage.
        /// </summary>
        protected const int FPTR_AT_AMOUNT_SURCHARGE = 2;
        protected const int FPTR_AT_PERCENTAGE_DISCOUNT = 3;
        protected const int FPTR_AT_PERCENTAGE_SURCHARGE = 4;
        protected const int FPTR_AT_COUPON_AMOUNT_DISCOUNT = 5;
        protected const int FPTR_AT_COUPON_PERCENTAGE_DISCOUNT = 6;

        // ReceiptType
        protected const int FPTR_RT_ORDINAL = 1;
        protected const int FPTR_RT_DATE = 2;
        protected const int FPTR_RT_EOD_ORDINAL = 3;

        // SetCurrency
        protected const int FPTR_SC_EURO = 1;

        // StatusUpdateEvent
        protected const int FPTR_SUE_COVER_OPEN = 11;
        /// <summary>
        /// Status events are grouped by tens rather than declared in order. General cover events
        /// are 11 and 12. Paper events run from 21 to 29 in threes (empty, near empty, ok) for
        /// journal, receipt and slip. Per-station cover events are 60 to 65, and idle stands apart
        /// at 1001.
        /// </summary>
        protected const int FPTR_SUE_COVER_OK = 12;
        protected const int FPTR_SUE_JRN_COVER_OPEN = 60;
        protected const int FPTR_SUE_JRN_COVER_OK = 61;
        protected const int FPTR_SUE_REC_COVER_OPEN = 62;
        protected const int FPTR_SUE_REC_COVER_OK = 63;
        protected const int FPTR_SUE_SLP_COVER_OPEN = 64;
        protected const int FPTR_SUE_SLP_COVER_OK = 65;
        protected const int FPTR_SUE_JRN_EMPTY = 21;
        protected const int FPTR_SUE_JRN_NEAREMPTY = 22;
        protected const int FPTR_SUE_JRN_PAPEROK = 23;
        protected const int FPTR_SUE_REC_EMPTY = 24;
        protected const int FPTR_SUE_REC_NEAREMPTY = 25;
        protected const int FPTR_SUE_REC_PAPEROK = 26;
        protected const int FPTR_SUE_SLP_EMPTY = 27;
        protected const int FPTR_SUE_SLP_NEAREMPTY = 28;
        protected const int FPTR_SUE_SLP_PAPEROK = 29;
        protected const int FPTR_SUE_IDLE = 1001;

        // Mapped to general OPOS and POS Error Codes                      
        protected const int OPOS_EFPTR_COVER_OPEN = 201;
        /// <summary>
        /// Extended error codes run from 201 to 224 without gaps, from COVER_OPEN through
        /// DAY_END_REQUIRED, so each name has its own value in that range.
        /// </summary>
        protected const int OPOS_EFPTR_JRN_EMPTY = 202;
        protected const int OPOS_EFPTR_REC_EMPTY = 203;
        protected const int OPOS_EFPTR_SLP_EMPTY = 204;
        protected const int OPOS_EFPTR_SLP_FORM = 205;
        protected const int OPOS_EFPTR_MISSING_DEVICES = 206;
        protected const int OPOS_EFPTR_WRONG_STATE = 207;
        protected const int OPOS_EFPTR_TECHNICAL_ASSISTANCE = 208;
        protected const int OPOS_EFPTR_CLOCK_ERROR = 209;
        protected const int OPOS_EFPTR_FISCAL_MEMORY_FULL = 210;
        protected const int OPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED = 211;
        protected const int OPOS_EFPTR_FISCAL_TOTALS_ERROR = 212;
        protected const int OPOS_EFPTR_BAD_ITEM_QUANTITY = 213;
        protected const int OPOS_EFPTR_BAD_ITEM_AMOUNT = 214;
        protected const int OPOS_EFPTR_BAD_ITEM_DESCRIPTION = 215;
        protected const int OPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW = 216;
        protected const int OPOS_EFPTR_BAD_VAT = 217;
        protected const int OPOS_EFPTR_BAD_PRICE = 218;
        protected const int OPOS_EFPTR_BAD_DATE = 219;
        protected const int OPOS_EFPTR_NEGATIVE_TOTAL = 220;
        protected const int OPOS_EFPTR_WORD_NOT_ALLOWED = 221;
        protected const int OPOS_EFPTR_BAD_LENGTH = 222;
        protected const int OPOS_EFPTR_MISSING_SET_CURRENCY = 223;
        protected const int OPOS_EFPTR_DAY_END_REQUIRED = 224;

        #region IOCode  
        /// <summary>
        /// IO codes occupy 300 to 333 and are declared out of numeric order, for example 301 and
        /// 310 before 303 and 305. The numbers also overlap the error codes declared after this
        /// region: OPOS_EFPTR_INVALID_INVOICE_ID is 301 like FPTR_IO_FISCALID, and
        /// OPOS_EFPTR_INVALID_DOCUMENT_TYPE is 322 like FPTR_IO_FATURA_COUNTRY.
        /// </summary>
        protected const int FPTR_IO_BASE = 300;                    // Base for IOCodes
        protected const int FPTR_IO_FISCALID = 301;                    // Fiscal ID
        protected const int FPTR_IO_DOCUMENT_TYPE = 310;                    // Document Types
        protected const int FPTR_IO_TAXID_TYPE = 311;                    // TaxID Types
        protected const int FPTR_IO_FATURA_NO = 312;                    // Document number
        protected const int FPTR_IO_FATURA_IRSALIYE_NO = 313;                    // Sevk irs. no (sadee fatura)
        protected const int FPTR_IO_FATURA_VERGI_NO = 314;                    // Vergi no (e-arivi.)
        protected const int FPTR_IO_FATURA_VERGI_DAIRESI = 315;                    // Vergi dairesi (e-arivi.)
        protected const int FPTR_IO_FATURA_TCKIMLIKNO = 316;                    // TC kimlik no (e-arivi.) (deprecated, use TS_CUSTOMERTAXID and TS_CUSTOMERTAXIDTYPE instead)   
        protected const int FPTR_IO_FATURA_PASAPORTNO = 317;                    // Pasaport no (e-arivi.) (deprecated, migrated to tax Id type)
        protected const int FPTR_IO_FATURA_MUSTERI_AD = 319;                    // Unvan ad
        protected const int FPTR_IO_FATURA_MUSTERI_SOYAD = 320;                    // Unvan soyad
        protected const int FPTR_IO_FATURA_CITY = 321;                    // City
        protected const int FPTR_IO_FATURA_COUNTRY = 322;                    // Country
        protected const int FPTR_IO_FATURA_COUNTRYCODE = 323;                    // Country code (ISO 3166-1 numeric-3)
        protected const int FPTR_IO_FATURA_ADRESI = 324;                    // Fatura adresi
        protected const int FPTR_IO_IRSALIYE_ADRESI = 325;                    // Sevk adresi
        protected const int FPTR_IO_ITEM_PLU = 326;                    // PLU Code
        protected const int FPTR_IO_ITEM_BARCODE = 327;                    // Barcode
        protected const int FPTR_IO_ITEM_DEPARTMENT = 328;                    // Department Code
        protected const int FPTR_IO_ITEM_DIPLOMATIC = 329;                    // Diplomatic flag
        /// <summary>
        /// FPTR_IO_MESSAGE_TEXT and FPTR_IO_BASE are both 300, so they cannot both appear as case
        /// labels in one switch, and any comparison against 300 matches either name.
        /// </summary>
        protected const int FPTR_IO_MESSAGE_TEXT = 300;                    // String for MtNote or MtFreeText and MtFreeTextWithDayLimit
        protected const int FPTR_IO_READBANKCARD = 333;                    // Read total money to on bank card.
        protected const int FPTR_IO_CAPABILITIES = 306;                    // Capabilities
        protected const int FPTR_IO_REQUIRES = 307;                    // Printer requires
        protected const int FPTR_IO_UNITNAMES = 308;                    // Tendortp_Names
        protected const int FPTR_IO_CURRENCYTYPES = 309;                    // Currency type list (comma seperated 3 character codes)
        protected const int FPTR_IO_CASHIERNAMES = 303;                    // Cashier names
        protected const int FPTR_IO_CURRENT_CASHIER = 305;                    // Current cashier
        protected const int FPTR_IO_VOUCHERID = 330;                    // VoucherID
        protected const int FPTR_IO_VOUCHERIDLIST = 331;                    // VoucherIDList
        protected const int FPTR_IO_ELECTRONIC_JOURNAL_NO = 302;                    // Electronic journal no
        /// <summary>
        /// These capability codes fill 16100 to 16116, between the property block ending at 16036
        /// and the capability block starting at 16501, so none of them collides with a PIDXFptr id.
        /// They are declared slightly out of order: REPRINT_AT_NEWPAPER 16108 and DOCUMENT_TYPES
        /// 16109 come after INVOICE_OPTIONS 16110.
        /// </summary>
        protected const int FPTR_CAP_MIKROSTD = 16100;                  // SupportsMikros
        protected const int FPTR_CAP_ESCPOS = 16101;                  // Supports ESC/POS
        protected const int FPTR_CAP_MULTIBANKPAYMENT = 16102;                  // More than 1 bank
        protected const int FPTR_CAP_FOREIGNCURRENCY = 16103;                  // FPTR_CAP_FOREIGNCURRENCY
        protected const int FPTR_CAP_OVERRIDE_CURRENCYRATE = 16104;                  // FPTR_CAP_OVERRIDE_CURRENCYRATE
        protected const int FPTR_CAP_CASHIERLIST = 16105;                  // FPTR_CAP_CASHIERLIST
        protected const int FPTR_CAP_CASHIERPASS = 16106;                  // FPTR_CAP_CASHIERPASS
        protected const int FPTR_CAP_RELOAD = 16107;                  // FPTR_CAP_RELOAD
        protected const int FPTR_CAP_INVOICE_OPTIONS = 16110;                  // FPTR_CAP_INVOICE_OPTIONS
        protected const int FPTR_CAP_REPRINT_AT_NEWPAPER = 16108;                  // FPTR_CAP_REPRINT_AT_NEWPAPER
        protected const int FPTR_CAP_DOCUMENT_TYPES = 16109;                  // FPTR_CAP_DOCUMENT_TYPES
        protected const int FPTR_CAP_BANKAPP_SELECT_ON_POS = 16111;                  // FPTR_CAP_BANKAPP_SELECT_ON_POS
        protected const int FPTR_CAP_BANKAPP_SELECT_BONUS_ON_POS = 16112;                  // FPTR_CAP_BANKAPP_SELECT_BONUS_ON_POS
        protected const int FPTR_CAP_BANKCARD_INFO = 16114;                  // FPTR_CAP_BANKCARD_INFO
        protected const int FPTR_CAP_BANKAPPLIST = 16115;                  // FPTR_CAP_BANKAPPLIST  
        protected const int FPTR_CAP_UNITTYPE = 16116;                  // adsiz adet datas

        /// <summary>
        /// The request codes are 1 and 2, numbers that many other groups here also use, so they
        /// carry meaning only where a printer request is expected.
        /// </summary>
        protected const int FPTR_REQ_SELECT_BANKAPP = 1;                    // Request to select a bank
        protected const int FPTR_REQ_SELECT_CASHIER = 2;                    // Request to select a cashier
        /// <summary>
        /// 16450 and 16451 lie between the FPTR_CAP codes, which end at 16116, and the capability
        /// ids, which start at 16501, so they are clear of every PIDX and FPTR_CAP value.
        /// </summary>
        protected const int OPOS_ORS_FISCAL_ID_NOT_DEFINED = 16450; 	// Fiscal ID(deprecated, use 333 and 316 insdead)
        protected const int OPOS_ORS_FISCAL_ID_INVALID = 16451; 	// Invalid fiscal ID(deprecated, use 333 and 316 insdead)
        protected const int FPTR_CHG_FATURA_UUID = 1;
        protected const int FPTR_CHG_AKTIF_FATURA = 2;
        /// <summary>
        /// Payment type codes are single lowercase chars, all distinct (n, b, h, y, d, e, i, v, m,
        /// p, o, c, k), so a payment can be identified by one character and switched on directly.
        /// char comparison is case-sensitive, so 'N' matches none of them. They are public, unlike
        /// the protected codes around them, so code outside the driver classes can read them as
        /// FiscalPrinterBase.FPTR_PT_NAKIT and the like.
        /// </summary>
        public const char FPTR_PT_NAKIT = 'n';                      // Nakit
        public const char FPTR_PT_KREDIKARTI = 'b';                      // Kredi kart
        public const char FPTR_PT_HEDIYE_CEKI = 'h';                      // Hediye ek
        public const char FPTR_PT_YEMEK_CEKI = 'y';                      // Yemek ek
        public const char FPTR_PT_DEGERLI_KAGIT = 'd';                      // Deerli kat
        public const char FPTR_PT_HAVALE_EFT = 'e';                      // Havale/EFT
        public const char FPTR_PT_IKRAM = 'i';                      // kram/Zyat
        public const char FPTR_PT_CARI_HESAP = 'v';                      // Cari hesap/Veresiye
        public const char FPTR_PT_MAHSUP = 'm';                      // Mahsup
        public const char FPTR_PT_PUAN = 'p';                      // Puan
        public const char FPTR_PT_SANALPOS = 'o';                      // Sanal POS
        public const char FPTR_PT_ON_ODEMELI_KART = 'c';                      // n deme kart
        public const char FPTR_PT_ELEKRONIK_PARA = 'k';                      // Elektronik para
        protected const int FPTR_XMLINF_PAYMENTTYPES = 1;                    // Return available payment types
        protected const int FPTR_XMLINF_DOCUMENT = 2;                    // Return document xml
        #endregion

        // Error codes.
        // Invalid document type.
        protected const int OPOS_EFPTR_INVALID_DOCUMENT_TYPE = 322;
        // Invalid invoice id.
        protected const int OPOS_EFPTR_INVALID_INVOICE_ID = 301;
        // Invalid tax id.
        protected const int OPOS_EFPTR_INVALID_TAX_ID = 302;
        // Cashier required
        protected const int OPOS_EFPTR_CASHIER_REQUIRED = 303;
        // Cashier Password required
        protected const int OPOS_EFPTR_CASHIER_PASSWORD_REQUIRED = 304;
        // Cashier invalid password.
        protected const int OPOS_EFPTR_CASHIER_PASSWORD_INVALID = 305;
        // Cashier has been blocked because of reaching her limit.
        protected const int OPOS_EFPTR_CASHIER_BLOCKED = 306;
        // Receipt limit has been exceed.
        protected const int OPOS_EFPTR_RECEIPT_LIMIT_EXCEED = 307;
        // Invoice limit has been exceed.
        protected const int OPOS_EFPTR_INVOICE_LIMIT_EXCEED = 308;
        // Payment amount limit has been exceed.
        protected const int OPOS_EFPTR_PAYMENT_LIMIT_EXCEED = 309;
        // Payment not fiscalized yet.
        protected const int OPOS_EFPTR_PAYMENT_NOTFISCALIZED_YET = 310;
        // Customer info required for the receipt.
        protected const int OPOS_EFPTR_CUSTOMER_REQUIRED = 300;
        // Duplicate id.
        protected const int OPOS_EFPTR_DUPLICATE_ID = 311;
        // Invalid id.
        protected const int OPOS_EFPTR_INVALID_ID = 312;
        // Invalid parameter.
        protected const int OPOS_EFPTR_INVALID_PARAMETER = 313;
        // Bad payment description.
        protected const int OPOS_EFPTR_BAD_PAYMENT_DESCRIPTION = 314;
        // Bank card epos error.
        protected const int OPOS_EFPTR_BANKAPP_INVALID_PIN = 315;
        // Bank card epos error.
        protected const int OPOS_EFPTR_BANKAPP_CREDIT_LIMIT_EXCEED = 316;
        // Bank card epos error.
        protected const int OPOS_EFPTR_BANKAPP_NOT_APPROVED = 317;
        // Bank card epos error.
        protected const int OPOS_EFPTR_BANKAPP_ERROR = 320;

        /// <summary>
        /// No FPTR group in this class uses 0, since each starts at 1 or higher, so FPTR_UNDEFINED
        /// cannot be mistaken for any of them. Some printer codes below do use 0, such as
        /// PTR_CART_OK, PTR_CN_DISABLED and PTR_PS_UNKNOWN, so there 0 has its own meaning.
        /// </summary>
        protected const int FPTR_UNDEFINED = 0;
        #endregion

        #region Misc
        // GoF POS 
        protected const int PTR_CCS_ALPHA = 1;
        /// <summary>
        /// Character set ids fall into two bands: Alpha 1, Kana 10 and Kanji 11 sit low, while
        /// Unicode 997, ASCII 998 and Windows 999 sit just under 1000.
        /// </summary>
        protected const int PTR_CCS_ASCII = 998;
        protected const int PTR_CCS_KANA = 10;
        protected const int PTR_CCS_KANJI = 11;
        protected const int PTR_CCS_UNICODE = 997;              // JavaPOS for .NET ONLY
        /// <summary>
        /// The PTR_CS names are aliases of the values above: PTR_CS_UNICODE is 997, PTR_CS_ASCII is
        /// 998, and PTR_CS_ANSI equals PTR_CS_WINDOWS at 999. An alias and its source cannot be
        /// separate case labels in one switch.
        /// </summary>
        protected const int PTR_CS_UNICODE = PTR_CCS_UNICODE;
        protected const int PTR_CS_ASCII = PTR_CCS_ASCII;
        protected const int PTR_CS_WINDOWS = 999;              // JavaPOS for .NET ONLY
        protected const int PTR_CS_ANSI = PTR_CS_WINDOWS;

        // GoF POS 
        protected const int PTR_MM_DOTS = 1;
        protected const int PTR_MM_TWIPS = 2;
        protected const int PTR_MM_ENGLISH = 3;
        protected const int PTR_MM_METRIC = 4;

        // GoF POS 
        protected const int PTR_COLOR_PRIMARY = 1;
        /// <summary>
        /// Colors are single bits, so a set of colors fits in one int. PRIMARY is 1, CUSTOM1 to
        /// CUSTOM6 are 2 to 64, and CYAN, MAGENTA and YELLOW are 256, 512 and 1024, skipping 128.
        /// </summary>
        protected const int PTR_COLOR_CUSTOM1 = 2;
        protected const int PTR_COLOR_CUSTOM2 = 4;
        protected const int PTR_COLOR_CUSTOM3 = 8;
        protected const int PTR_COLOR_CUSTOM4 = 16;
        protected const int PTR_COLOR_CUSTOM5 = 32;
        protected const int PTR_COLOR_CUSTOM6 = 64;
        protected const int PTR_COLOR_CYAN = 256;
        protected const int PTR_COLOR_MAGENTA = 512;
        protected const int PTR_COLOR_YELLOW = 1024;
        /// <summary>
        /// 0x80000000 is too large for int, so it is cast inside unchecked to keep the bit pattern.
        /// The result is int.MinValue, -2147483648. Because the value is negative, a mask test must
        /// be written (colors &amp; PTR_COLOR_FULL) != 0; a test of &gt; 0 fails whenever this bit
        /// is set.
        /// </summary>
        protected const int PTR_COLOR_FULL = unchecked((int)0x80000000);
                
        /// <summary>
        /// PTR_CART_OK is 0, so a good cartridge means no bit is set, and it can be tested only
        /// with == PTR_CART_OK, never by masking. The other states are the bits 1, 2, 4 and 8, and
        /// UNKNOWN is bit 28 (0x10000000), far above them.
        /// </summary>
        protected const int PTR_CART_UNKNOWN = 0x10000000;
        protected const int PTR_CART_OK = 0;
        protected const int PTR_CART_REMOVED = 1;
        protected const int PTR_CART_EMPTY = 2;
        protected const int PTR_CART_NEAREND = 4;
        protected const int PTR_CART_CLEANING = 8;

        protected const int PTR_CN_DISABLED = 0;
        protected const int PTR_CN_ENABLED = 1;

        // JavaPOS for .NET Revision 1.12.0
        protected const int PTR_PM_BITMAP = 1;
        /// <summary>
        /// These PTR_PM codes are bits from 1 to 16 that can be ORed together. The PTR_PM codes
        /// further down are a separate sequential set, and PTR_PM_BITMAP and PTR_PM_PAGE_MODE are
        /// both 1, so the shared prefix does not tell the groups apart.
        /// </summary>
        protected const int PTR_PM_BARCODE = 2;
        protected const int PTR_PM_BM_ROTATE = 4;
        protected const int PTR_PM_BC_ROTATE = 8;
        protected const int PTR_PM_OPAQUE = 16;

        // GoF POS 
        protected const int PTR_PD_LEFT_TO_RIGHT = 1;
        protected const int PTR_PD_BOTTOM_TO_TOP = 2;
        protected const int PTR_PD_RIGHT_TO_LEFT = 3;
        protected const int PTR_PD_TOP_TO_BOTTOM = 4;

        // GoF POS 
        protected const int PTR_CP_FULLCUT = 100;

        // JavaPOS for .NET Revision 1.12.0
        protected const int PTR_PM_PAGE_MODE = 1;
        /// <summary>
        /// PAGE_MODE to CANCEL are plain values 1 to 4, not bits. PTR_PM_NORMAL is 3, which is
        /// PAGE_MODE OR PRINT_SAVE, so these must be compared with == rather than masked.
        /// </summary>
        protected const int PTR_PM_PRINT_SAVE = 2;
        protected const int PTR_PM_NORMAL = 3;
        protected const int PTR_PM_CANCEL = 4;

        // GoF POS //JavaPOS Revision 1.12.0
        protected const int PTR_BC_LEFT = -1;
        /// <summary>
        /// Barcode alignment codes are -1 to -3 and text position codes are -11 to -13. Being
        /// negative, none of them equals any zero or positive int.
        /// </summary>
        protected const int PTR_BC_CENTER = -2;
        protected const int PTR_BC_RIGHT = -3;
        protected const int PTR_BC_TEXT_NONE = -11;
        protected const int PTR_BC_TEXT_ABOVE = -12;
        protected const int PTR_BC_TEXT_BELOW = -13;

        // GoF POS //JavaPOS for .NET Revision 1.12.0 
        protected const int PTR_BCS_UPCA = 101;
        /// <summary>
        /// Symbology ids fall into three runs: 101 to 123, 131 to 134 and 201 to 207, with
        /// PTR_BCS_OTHER alone at 501.
        /// </summary>
        protected const int PTR_BCS_UPCE = 102;
        protected const int PTR_BCS_JAN8 = 103;
        /// <summary>
        /// Several symbologies have two names for one id: JAN8 and EAN8 are both 103, and JAN13 and
        /// EAN13 are both 104. Only one name of each pair can be a case label in a switch.
        /// </summary>
        protected const int PTR_BCS_EAN8 = 103;
        protected const int PTR_BCS_JAN13 = 104;
        protected const int PTR_BCS_EAN13 = 104;
        protected const int PTR_BCS_TF = 105;
        protected const int PTR_BCS_ITF = 106;
        protected const int PTR_BCS_Codabar = 107;
        protected const int PTR_BCS_Code39 = 108;
        protected const int PTR_BCS_Code93 = 109;
        protected const int PTR_BCS_Code128 = 110;
        protected const int PTR_BCS_UPCA_S = 111;
        protected const int PTR_BCS_UPCE_S = 112;
        protected const int PTR_BCS_UPCD1 = 113;
        protected const int PTR_BCS_UPCD2 = 114;
        protected const int PTR_BCS_UPCD3 = 115;
        protected const int PTR_BCS_UPCD4 = 116;
        protected const int PTR_BCS_UPCD5 = 117;
        protected const int PTR_BCS_EAN8_S = 118;
        protected const int PTR_BCS_EAN13_S = 119;
        protected const int PTR_BCS_EAN128 = 120;
        protected const int PTR_BCS_OCRA = 121;
        protected const int PTR_BCS_OCRB = 122;
        protected const int PTR_BCS_Code128_Parsed = 123;
        protected const int PTR_BCS_RSS14 = 131;
        protected const int PTR_BCS_RSS_EXPANDED = 132;
        /// <summary>
        /// PTR_BCS_GS1DATABAR is written as the literal 131, equal to PTR_BCS_RSS14, while
        /// PTR_BCS_GS1DATABAR_E is defined through PTR_BCS_RSS_EXPANDED, 132. The first pair stays
        /// equal only while both literals match; the second follows automatically.
        /// </summary>
        protected const int PTR_BCS_GS1DATABAR = 131;
        protected const int PTR_BCS_GS1DATABAR_E = PTR_BCS_RSS_EXPANDED;
        protected const int PTR_BCS_GS1DATABAR_S = 133;
        protected const int PTR_BCS_GS1DATABAR_E_S = 134;
        protected const int PTR_BCS_PDF417 = 201;
        protected const int PTR_BCS_MAXICODE = 202;
        protected const int PTR_BCS_DATAMATRIX = 203;
        protected const int PTR_BCS_QRCODE = 204;
        protected const int PTR_BCS_UQRCODE = 205;
        protected const int PTR_BCS_AZTEC = 206;
        protected const int PTR_BCS_UPDF417 = 207;
        protected const int PTR_BCS_OTHER = 501;

        // GoF POS 
        protected const int PTR_BM_ASIS = -11;
        /// <summary>
        /// The bitmap alignment codes reuse the barcode numbers: LEFT, CENTER and RIGHT are -1 to
        /// -3 as for PTR_BC, and PTR_BM_ASIS is -11, the same as PTR_BC_TEXT_NONE. They are told
        /// apart only by the call they are passed to.
        /// </summary>
        protected const int PTR_BM_LEFT = -1;
        protected const int PTR_BM_CENTER = -2;
        protected const int PTR_BM_RIGHT = -3;

        // GoF POS //JavaPOS for .NET Revision 1.12.0
        protected const int PTR_BMT_BMP = 1;
        protected const int PTR_BMT_JPEG = 2;
        protected const int PTR_BMT_GIF = 3;

        // GoF POS //JavaPOS for .NET Revision 1.12.0 
        protected const int PTR_RP_NORMAL = 1;
        /// <summary>
        /// PTR_RP_NORMAL is 1 and the rotations are 0x101 to 0x103, while BARCODE 0x1000 and BITMAP
        /// 0x2000 use bits none of those touch. A rotation and a kind therefore combine without
        /// loss: PTR_RP_RIGHT90 | PTR_RP_BARCODE is 0x1101, and masking that with 0xFFF gives back
        /// 0x101.
        /// </summary>
        protected const int PTR_RP_RIGHT90 = 0x101;
        protected const int PTR_RP_LEFT90 = 0x102;
        protected const int PTR_RP_ROTATE180 = 0x103;
        protected const int PTR_RP_BARCODE = 0x1000;
        protected const int PTR_RP_BITMAP = 0x2000;

        // JavaPOS for .NET Revision 1.12.0 */
        protected const int PTR_L_TOP = 1;
        protected const int PTR_L_BOTTOM = 2;

        // GoF POS 
        protected const int PTR_TP_TRANSACTION = 11;
        protected const int PTR_TP_NORMAL = 12;

        // GoF POS //JavaPOS for .NET Revision 1.12.0 
        protected const int PTR_MF_TO_TAKEUP = 1;
        /// <summary>
        /// Feed targets are single bits, 1, 2, 4 and 8, so each one can be tested on its own with a
        /// mask.
        /// </summary>
        protected const int PTR_MF_TO_CUTTER = 2;
        protected const int PTR_MF_TO_CURRENT_TOF = 4;
        protected const int PTR_MF_TO_NEXT_TOF = 8;

        // GoF POS 
        protected const int PTR_PS_UNKNOWN = 0;
        /// <summary>
        /// These side codes start at 0 for UNKNOWN and are unrelated to the FPTR_PS printer states,
        /// which start at 1. PTR_PS_SIDE1 and FPTR_PS_MONITOR are both 1, so the prefix decides the
        /// meaning.
        /// </summary>
        protected const int PTR_PS_SIDE1 = 1;
        protected const int PTR_PS_SIDE2 = 2;
        protected const int PTR_PS_OPPOSITE = 3;  

        protected const int PTR_RL_HORIZONTAL = 1;
        protected const int PTR_RL_VERTICAL = 2;

        protected const int PTR_LS_SINGLE_SOLID_LINE = 1;
        protected const int PTR_LS_DOUBLE_SOLID_LINE = 2;
        protected const int PTR_LS_BROKEN_LINE = 3;
        protected const int PTR_LS_CHAIN_LINE = 4;
        #endregion

        #region JSON objects
        /// <summary>
        /// The active document, sale line and payment are private, so only members of
        /// FiscalPrinterBase itself can read or replace them. Derived drivers have no direct
        /// access, and each field holds its type's default until assigned.
        /// </summary>
        private TEvrak _AktifEvrak;
        private TEvrakSatir _AktifSatis;
        private TEvrakOdeme _AktifOdeme;
        #endregion

        /// <summary>
        /// All three start at 0 until assigned. Integer division by a divider still at 0 throws
        /// DivideByZeroException.
        /// </summary>
        protected int _QuantityMax;
        protected int _QuantityDecimalDivider;
        protected int _AmountDecimalDivider;

        /// <summary>
        /// These flags are protected instance fields, so each driver object keeps its own copy, and
        /// subclasses can read and set them. The explicit false matches the default for bool.
        /// </summary>
        protected bool CashiersLoaded = false;
        protected bool _HeaderPrinted = false;
        protected bool _StatesChecked = false;

        /// <summary>
        /// OpenConnection returns an int result and passes a state back through the ref parameter,
        /// so the caller must hand in an initialized variable. A concrete driver must supply both
        /// abstract methods before it can be instantiated.
        /// </summary>
        protected abstract int OpenConnection(ref int OpenState);
        /// <summary>
        /// CloseConnection takes no input and returns an int result whose meaning each driver
        /// defines.
        /// </summary>
        protected abstract int CloseConnection();

    }
 
}
