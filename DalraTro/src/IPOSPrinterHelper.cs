/*
 * Printer helper that PosPrnString drives while it decodes OPOS escape sequences: text, feeds,
 * cuts, logos, barcodes and the print mode properties. NoPrint and EscPOSPrnString implement it;
 * FiscalPrinterBase.PrnHelper looks it up by this name.
 */
namespace DalraTro
{
	public interface IPOSPrinterHelper
	{
		int PrintText(string Text);
		int PrintComplete();
		void FeedLines(int Count);
		bool FeedUnits(int Count);
		void FeedCutStamp(int Percent, bool feedLine, bool Stamp);
		bool PrintStamp();
		bool PrintLogoTop();
		bool PrintLogoBottom();
		bool PrintRuledLine(int Position, int Length, int Direction, int Width, int Style, int Color);
		bool PrintBitmap(int index);
		bool PrintBarcode(int Symbology, int Height, int Width, int Alignment, int TextPos, string data);
		void Reset();
		void ClearBuffer();
		int Justify { get; set; }
		int FontType { get; set; }
		bool Bold { get; set; }
		bool Underline { get; set; }
		int UnderlineTickness { get; set; }
		bool Italic { get; set; }
		int Color { get; set; }
		bool Reverse { get; set; }
		int Shading { get; set; }
		bool DoubleHeight { get; set; }
		bool DoubleWidth { get; set; }
		int ScaleHorizontally { get; set; }
		int ScaleVertically { get; set; }
		bool SubScript { get; set; }
		bool SuperScript { get; set; }
		bool StrikeThrough { get; set; }
		int StrikeThroughTickness { get; set; }
	}
}
