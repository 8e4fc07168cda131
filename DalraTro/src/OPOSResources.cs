/*
 * Holds Turkish and some English message templates for OPOS driver and fiscal printer errors, as
 * public static strings meant to be filled by String.Format. Most take the device or driver name
 * as {0}, and a few take extra values such as totals, positions or codes. The fields are not
 * readonly, so any code can replace a message at runtime and every later caller sees the new text.
 */
using System;

namespace DalraTro
{
    /// <summary>
    /// Static class with fields only and no methods.
    /// </summary>
    public static class OPOSResources
    {
        /// <summary>
        /// Messages for opening a driver: already open, no registry field, missing or wrong
        /// registry entry, programs that cannot be run, programs missing some methods, versions
        /// lower than required, and a general open failure. All take the driver name as {0}.
        /// </summary>
        public static String SOPOS_OR_ALREADYOPEN = "Programcı hatası : {0} sürücüsü zaten açık";
        public static String SOPOS_OR_REGBADNAME = "SO:{0} sürücüsü için kayıt defterinde alan tanımlanmamış.";
        public static String SOPOS_OR_REGPROGID = "SO:{0} sürücüsünün  registry''deki tanımı yok yada yanlış";
        public static String SOPOS_OR_CREATE = "SO:{0} sürücüsüne ait program(lar) çalıştırılamıyor.";
        public static String SOPOS_OR_BADIF = "SO:{0} sürücüsüne ait program(lar) doğru hazırlanmamış. Metodlardan bazıları eksik.";
        public static String SOPOS_OR_BADVERSION = "SO:{0} sürücüsüne ait program(lar)ın versiyonları istenenden düşük.";
        public static String SOPOS_OR_FAILEDOPEN = "SO:{0} sürücüsünde hata oluştu.";

        /// <summary>
        /// Setup messages: no port, device not supported, settings missing. The specific-error form
        /// formats {1} with X after a literal 0x, so 255 prints as 0xFF.
        /// </summary>
        public static String SOPOS_ORS_NOPORT = "{0} sürücüsü için Port yok.";
        public static String SOPOS_ORS_NOTSUPPORTED = "{0} sürücüsü cihazı desteklemiyor.";
        public static String SOPOS_ORS_CONFIG = "{0} sürücüsü için ayarlar yapılmamış yada kullanılamıyor";
        public static String SOPOS_ORS_SPECIFIC = "{0} sürücüsü için özel hata : 0x{1:X}";

        /// <summary>
        /// General state messages: closed, claimed by another application, not claimed, no service,
        /// disabled, illegal call or parameter, no hardware, offline, not existing, already
        /// existing, failure, timeout and busy. {0} leads each text and is followed by a space.
        /// </summary>
        public static String SOPOS_E_CLOSED = "{0} Cihaz sürücüsü kapalı";
        public static String SOPOS_E_CLAIMED = "{0} Cihaz başka bir uygulama tarafından kullanılıyor.";
        public static String SOPOS_E_NOTCLAIMED = "{0} Uygulama cihazı sahiplenmeden kullanamaz.";
        public static String SOPOS_E_NOSERVICE = "{0} Service programı ile bağlantı yok, yanlış kurulmuş yada ayarlanmamış.";
        public static String SOPOS_E_DISABLED = "{0} Cihaz çalışabilir konumda değil.";
        public static String SOPOS_E_ILLEGAL = "{0} Geçersiz yada desteklenmeyen işlem ve(ya) hatalı parametre hatası.";
        public static String SOPOS_E_ILLEGAL_METHOD = "{0} Geçersiz yada desteklenmeyen işlem.";
        public static String SOPOS_E_ILLEGAL_PARAM = "{0} Hatalı parametre.";
        public static String SOPOS_E_ILLEGAL_RECEIPT_TYPE = "{0} Hatalı tip.";
        public static String SOPOS_E_NOHARDWARE = "{0} Cihazla bağlantı yok yada cihaz kapalı.";
        public static String SOPOS_E_OFFLINE = "{0} Cihaz çevrimdışı";
        public static String SOPOS_E_NOEXIST = "{0} mevcut değil";
        public static String SOPOS_E_EXISTS = "{0} zaten mevcut";
        public static String SOPOS_E_FAILURE = "{0} İstenen işlem gerçekleştirilemiyor";
        public static String SOPOS_E_TIMEOUT = "{0} işlem belirtilen zaman içinde tamamlanamadı";
        public static String SOPOS_E_BUSY = "{0} Cihaz şu anda yoğun, talebi yerine getiremiyor";
        /// <summary>
        /// The extended form ends after "Hata:" (Error:), so the caller must supply the detail
        /// after it.
        /// </summary>
        public static String SOPOS_E_EXTENDED = "{0} Hata:";
        public static String SOPOS_E_DEPRECATED = "{0} Artık kullanılmayan bir fonksiyon !!!";
		/// <summary>
		/// From here on, several messages have no placeholder; String.Format returns such text
		/// unchanged even if arguments are passed.
		/// </summary>
		public static String SOPOS_EX_NOTCAPABILITY = "{0} özelliği desteklenmiyor.";
        public static String SOPOS_EX_LICENSE = "Şu an için sadece Dorlaria programlarından çağırılabilir.";
        /// <summary>
        /// Statistics messages: a value could not be reset, or a dependent value must be reset
        /// along with it. The next message reports a bad firmware file.
        /// </summary>
        public static String SOPOS_ESTATS_ERROR = "İstatistik değerlerinden en az biri sıfırlanamadı.";
        public static String SOPOS_ESTATS_DEPENDENCY = "İstatistik değerini sıfırlamak için ilgili değerin de sıfırlanması gerekir.";
        public static String SOPOS_EFIRMWARE_BAD_FILE = "Donanım yazılımı dosyası hatalı";

        /// <summary>
        /// Totals mismatch message. {0} is the device, and {1} and {2} are the two totals shown
        /// with &lt;&gt; between them, e.g. 10 and 12 give "10 &lt;&gt; 12".
        /// </summary>
        public static String SFPTR_BAD_ITEM_AMOUNT = "{0} cihazının hesapladığı toplam ile programdan gelen bilgi denk değil. {1} <> {2}";
        /// <summary>
        /// Short form with no values, saying the document was cancelled because the subtotal was
        /// wrong.
        /// </summary>
        public static String SFPTR_BAD_ITEM_AMOUNT_SIMPLE = "Ara toplam doğru olmadığından belge iptal edildi.";

        /// <summary>
        /// Payment line data was malformed; no placeholder.
        /// </summary>
        public static String SFPTR_BAD_PAYMENT_DESCRIPTION = "Ödeme satırı için gönderilen bilgiler hatalı yapıda.";
        /// <summary>
        /// Messages for a numeric getter called on a string property or the reverse, for a Pidx of
        /// the wrong kind, and for a bad parameter. None has a placeholder.
        /// </summary>
        public static String SOPOSExNonNumericPropertyCalled = "CCO sıkıntılı, Numerik olmayan bir property için GetProperty Number çağırdı.";
        public static String SOPOSExNonStringPropertyCalled = "CCO sıkıntılı, String olmayan bir property için GetProperty String çağırdı.";
        public static String SOPOSExNonNumericPidx = "Pidx değeri nümerik alanda değil";
        public static String SOPOSExNonStringPidx = "Pidx değeri string alanda değil";
        public static String SOPOSExInvalidParameter = "Parametre hatalı";


        /// <summary>
        /// Fiscal printer hardware and state messages: cover open; journal, receipt or slip paper
        /// out or missing; insert slip form; wrong device; wrong stage; call technical service;
        /// clock error; fiscal memory full or disconnected; totals error. None has a placeholder.
        /// </summary>
        public static String SOPOS_EFPTR_COVER_OPEN					    = "Yazıcının kapağı açık";
		public static String SOPOS_EFPTR_JRN_EMPTY					    = "Günlük yazıcısında kağıt yok";
		public static String SOPOS_EFPTR_REC_EMPTY					    = "Fiş yazıcısında kağıt yok";
		public static String SOPOS_EFPTR_REC_NOT_PRESENT				= "Fiş yazıcısı yok";
		public static String SOPOS_EFPTR_SLP_EMPTY					    = "Slip yazıcısında kağıt yok";
		public static String SOPOS_EFPTR_SLP_NOT_PRESENT				= "Slip yazıcısı yok";
		public static String SOPOS_EFPTR_SLP_FORM					    = "Slip yazıcısına form yerleştirin";
		public static String SOPOS_EFPTR_MISSING_DEVICES				= "Yanlış cihaz";
		public static String SOPOS_EFPTR_WRONG_STATE					= "Bulunulan aşamada bu işlem yapılamaz";
		public static String SOPOS_EFPTR_TECHNICAL_ASSISTANCE			= "Teknik servis çağırın";
		public static String SOPOS_EFPTR_CLOCK_ERROR					= "Saat hatası";
		public static String SOPOS_EFPTR_FISCAL_MEMORY_FULL				= "Mali bellek dolu";
		public static String SOPOS_EFPTR_FISCAL_MEMORY_DISCONNECTED		= "Mali bellek bağlantı hatası";
		public static String SOPOS_EFPTR_FISCAL_TOTALS_ERROR			= "Toplam hatası";
		/// <summary>
		/// Item line messages: item not determined, bad quantity, bad amount, bad name or
		/// description.
		/// </summary>
		public static String SOPOS_EFPTR_BAD_ITEM						= "Ürün belirlenemedi";
		public static String SOPOS_EFPTR_BAD_ITEM_QUANTITY				= "Hatalı ürün miktarı";
		public static String SOPOS_EFPTR_BAD_ITEM_AMOUNT				= "Hatalı ürün toplamı";
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION			= "Hatalı ürün ismi/açıklaması";
		/// <summary>
		/// {0} is the maximum description length, shown after "&lt;".
		/// </summary>
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_LEN		= "İsim/Açıklama değeri çok uzun. ( <{0} )";
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_RESWORD	= "Yazı içerisinde kullanılmaması gereken özel kelime kullanılmış";
		/// <summary>
		/// Description rules: a new record is not expected when OutputID is given, and PLU and
		/// OutputID must be numbers.
		/// </summary>
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_NEWREC	= "OutputID gönderildiğinde yeni kayıt olması beklenemez";
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_PLU		= "PLU numarası bir sayı olmalıdır";
		public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_OUTPUTID	= "OutputID bir sayı olmalıdır";
        /// <summary>
        /// {0} is the faulty text and {1}-{2} is the position shown in parentheses before it, so
        /// the argument order differs from the display order.
        /// </summary>
        public static String SOPOS_EFPTR_BAD_ITEM_DESCRIPTION_PARSE		= "Tanım alanında yazım hatası ({1}-{2}): {0}";
        /// <summary>
        /// Receipt limit exceeded, bad VAT, price or date, negative total, forbidden words, bad
        /// text length, failed currency rate change, and end of day required first.
        /// </summary>
        public static String SOPOS_EFPTR_RECEIPT_TOTAL_OVERFLOW			= "Fiş limiti aşıldı";
		public static String SOPOS_EFPTR_BAD_VAT						= "Hatalı vergi";
		public static String SOPOS_EFPTR_BAD_PRICE						= "Hatalı fiyat";
		public static String SOPOS_EFPTR_BAD_DATE						= "Hatalı tarih";
		public static String SOPOS_EFPTR_NEGATIVE_TOTAL					= "Toplam negatif olamaz";
		public static String SOPOS_EFPTR_WORD_NOT_ALLOWED				= "Belli kelimeler kullanılamaz";
		public static String SOPOS_EFPTR_BAD_LENGTH						= "Yazının uzunluğunda hata var";
		public static String SOPOS_EFPTR_MISSING_SET_CURRENCY			= "Döviz kuru değiştirilemedi, değer hatalı";
		public static String SOPOS_EFPTR_DAY_END_REQUIRED				= "Bu işlemden önce gün sonu gerekli";
        /// <summary>
        /// English texts for adjustment checks: invalid adjustment type; unsupported fixed or
        /// percentage adjustments on items or subtotals; voiding allowed only in the right ticket
        /// state; positive adjustments rejected as discounts.
        /// </summary>
        public static String SOPOS_EFPTR_AdjustmentType = "The adjustmentType parameter is invalid";
        public static String SOPOS_EFPTR_CapAmountAdjustment = "The Fiscal Printer does not support fixed amount adjustments";
        public static String SOPOS_EFPTR_CapPercentAdjustment = "The Fiscal Printer does not support percentage discounts";
        public static String SOPOS_EFPTR_CapSubAmountAdjustment = "The Fiscal Printer does not support fixed subtotal amount adjustments";
        public static String SOPOS_EFPTR_CapSubPercentAdjustment = "The Fiscal Printer does not support subtotal percentage discounts";
        public static String SOPOS_EFPTR_CapOnlyVoidLastItem = "Cancelling is not allowed at this ticket state. May be because no item has been sold previously.";
        public static String SOPOS_EFPTR_CapPositiveSubtotalAdjustment = "Subtotal adjusment not allowed for discount";
        public static String SOPOS_EFPTR_CapPositiveAdjustment = "Adjusment not allowed for discount";
        /// <summary>
        /// Fiscal number checks: not set in the program settings, different from the number the
        /// device reports, or unreadable.
        /// </summary>
        public static String SOPOS_EFPTR_FISCAL_ID_NOT_DEFINED = "Program ayarında cihazın mali numarası verilmemiş.";
        public static String SOPOS_EFPTR_FISCAL_ID_INVALID = "Programda gösterilen mali numara ile cihazdan gelen rakam uyumsuz.";
        public static String SOPOS_EFPTR_FISCAL_ID_CANNOT_READ = "Cihazın mali numarası okunamıyor.";

        /// <summary>
        /// Document and cashier messages: bad document type, tax id missing or not a valid national
        /// id or tax number, cashier login required, password missing or wrong, cashier suspended.
        /// </summary>
        public static String SOPOS_EFPTR_INVALID_DOCUMENT_TYPE = "Hatalı evrak tipi";
        public static String SOPOS_EFPTR_INVALID_TAX_ID = "TaxID içinde TC Kimlik no yada VKN verilmemiş yada hatalı";
        public static String SOPOS_EFPTR_CASHIER_REQUIRED = "Kasiyer giriş yapmalı";
        public static String SOPOS_EFPTR_CASHIER_PASSWORD_REQUIRED = "Kasiyer şifresi girilmemiş";
        public static String SOPOS_EFPTR_CASHIER_PASSWORD_INVALID = "Kasiyer şifresi hatalı";
        public static String SOPOS_EFPTR_CASHIER_BLOCKED = "Kasiyer askıya alınmış.";
        /// <summary>
        /// Limit messages append the detail through {0}. The receipt and invoice forms put it right
        /// after the period; the payment form leaves a space.
        /// </summary>
        public static String SOPOS_EFPTR_RECEIPT_LIMIT_EXCEED = "Fiş limiti aşıldı.{0}";
        public static String SOPOS_EFPTR_INVOICE_LIMIT_EXCEED = "Fatura limiti aşıldı.{0}";
        public static String SOPOS_EFPTR_PAYMENT_LIMIT_EXCEED = "Ödeme limiti aşıldı. {0}";
        /// <summary>
        /// No customer given, and a bad parameter. The next message appends the program's payment
        /// detail as {0}.
        /// </summary>
        public static String SOPOS_EFPTR_CUSTOMER_REQUIRED = "Müşteri belirtilmemiş";
        public static String SOPOS_EFPTR_INVALID_PARAMETER = "Hatalı parametre";
        public static String SOPOS_EFPTR_BAD_PAYMENT_DESCRIPTION = "Programdan gelen ödeme tanımı hatalı. {0}";

        /// <summary>
        /// Bank application results: wrong PIN, card limit exceeded, not approved. The last message
        /// carries the bank application's own error text as {0}.
        /// </summary>
        public static String SOPOS_EFPTR_BANKAPP_INVALID_PIN = "Müşteri yanlış şifre girdi."; 
        public static String SOPOS_EFPTR_BANKAPP_CREDIT_LIMIT_EXCEED = "Kredi kartı limiti aşılmış."; 
        public static String SOPOS_EFPTR_BANKAPP_NOT_APPROVED = "Banka onay vermedi !!!"; 
        public static String SOPOS_EFPTR_BANKAPP_ERROR = "Banka uygulaması hata döndü : {0}"; 

        /// <summary>
        /// A receipt label (change due) rather than an error. The next message says the document
        /// was cancelled because the main program's total and the driver's total did not match.
        /// </summary>
        public static String SFPTR_ChangeDue = "Para üstü     {0}";
        public static String SFPTR_CheckTotalVoidStd = "Ana programdan gelen toplam ile cihazın OPOS sürücüsünün hesapladığı değerler tutmadığından iptal edildi.";

        /// <summary>
        /// The two values are shown as {0}({1}) to name a currency that is not defined on the
        /// fiscal printer.
        /// </summary>
        public static String SFPTR_CurrencyUndefined = "Belirtilen '{0}({1})' döviz cinsi mali yazıcı üzerinde tanımlı değil.";
        /// <summary>
        /// {0} is the rate text that could not be converted to a number.
        /// </summary>
        public static String SFPTR_CurrencyRateConvert = "Gönderilen döviz kuru sayıya çevrilemiyor {0}";

    }
}
