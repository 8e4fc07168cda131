/*
 * Printer helper that does nothing. Its formatting properties only store and return their values,
 * with no range checks. Every print, feed, cut and logo action has no effect: actions returning
 * bool report false, and those returning int report 0. PrintText and PrintComplete are virtual so
 * a subclass can capture text while keeping the rest silent.
 */
namespace DalraTro
{
	public class NoPrint : IPOSPrinterHelper
	{
		/// <summary>
		/// All backing fields start at 0 or false, and nothing here ever changes them except the
		/// matching setters.
		/// </summary>
		private int _Color;

		private bool _ColorSecond;

		private bool _DoubleHeight;

		private bool _DoubleWidth;

		private int _FontType;

		private bool _Italic;

		private int _Justify;

		private bool _Reverse;

		private int _ScaleHorizontally;

		private int _ScaleVertically;

		private int _Shading;

		private bool _StrikeThrough;

		private int _StrikeThroughTickness;

		private bool _SubScript;

		private bool _SuperScript;

		private bool _Underline;

		private int _UnderlineTickness;

		private bool _bold;

		public bool Bold
		{
			get
			{
				return _bold;
			}
			set
			{
				_bold = value;
			}
		}

		public int Color
		{
			get
			{
				return _Color;
			}
			set
			{
				_Color = value;
			}
		}

		public bool ColorSecond
		{
			get
			{
				return _ColorSecond;
			}
			set
			{
				_ColorSecond = value;
			}
		}

		public bool DoubleHeight
		{
			get
			{
				return _DoubleHeight;
			}
			set
			{
				_DoubleHeight = value;
			}
		}

		public bool DoubleWidth
		{
			get
			{
				return _DoubleWidth;
			}
			set
			{
				_DoubleWidth = value;
			}
		}

		public int FontType
		{
			get
			{
				return _FontType;
			}
			set
			{
				_FontType = value;
			}
		}

		public bool Italic
		{
			get
			{
				return _Italic;
			}
			set
			{
				_Italic = value;
			}
		}

		public int Justify
		{
			get
			{
				return _Justify;
			}
			set
			{
				_Justify = value;
			}
		}

		public bool Reverse
		{
			get
			{
				return _Reverse;
			}
			set
			{
				_Reverse = value;
			}
		}

		public int ScaleHorizontally
		{
			get
			{
				return _ScaleHorizontally;
			}
			set
			{
				_ScaleHorizontally = value;
			}
		}

		public int ScaleVertically
		{
			get
			{
				return _ScaleVertically;
			}
			set
			{
				_ScaleVertically = value;
			}
		}

		public int Shading
		{
			get
			{
				return _Shading;
			}
			set
			{
				_Shading = value;
			}
		}

		public bool StrikeThrough
		{
			get
			{
				return _StrikeThrough;
			}
			set
			{
				_StrikeThrough = value;
			}
		}

		public int StrikeThroughTickness
		{
			get
			{
				return _StrikeThroughTickness;
			}
			set
			{
				_StrikeThroughTickness = value;
			}
		}

		public bool SubScript
		{
			get
			{
				return _SubScript;
			}
			set
			{
				_SubScript = value;
			}
		}

		public bool SuperScript
		{
			get
			{
				return _SuperScript;
			}
			set
			{
				_SuperScript = value;
			}
		}

		public bool Underline
		{
			get
			{
				return _Underline;
			}
			set
			{
				_Underline = value;
			}
		}

		public int UnderlineTickness
		{
			get
			{
				return _UnderlineTickness;
			}
			set
			{
				_UnderlineTickness = value;
			}
		}

		/// <summary>
		/// Nothing is buffered, so there is nothing to clear.
		/// </summary>
		public void ClearBuffer()
		{
		}

		public void FeedCutStamp(int Percent, bool feedLine, bool Stamp)
		{
		}

		public void FeedLines(int Count)
		{
		}

		/// <summary>
		/// Returns false to show no units were fed.
		/// </summary>
		public bool FeedUnits(int Count)
		{
			return false;
		}

		public void PaperCut(int Percent)
		{
		}

		/// <summary>
		/// Ignores every argument and reports false, the same as the other drawing calls.
		/// </summary>
		public bool PrintBarcode(int Symbology, int Height, int Width, int Alignment, int TextPos, string data)
		{
			return false;
		}

		public bool PrintBitmap(int index)
		{
			return false;
		}

		/// <summary>
		/// 0 is the result PosPrnString treats as success; LocalPrintText stops at the first
		/// non-zero value.
		/// </summary>
		public virtual int PrintText(string Text)
		{
			return 0;
		}

		public virtual int PrintComplete()
		{
			return 0;
		}

		public bool PrintLogoBottom()
		{
			return false;
		}

		public bool PrintLogoTop()
		{
			return false;
		}

		public bool PrintRawData(byte[] bytes)
		{
			return false;
		}

		public bool PrintRuledLine(int Position, int Length, int Direction, int Width, int Style, int Color)
		{
			return false;
		}

		public bool PrintStamp()
		{
			return false;
		}

		/// <summary>
		/// Leaves the stored formatting properties unchanged.
		/// </summary>
		public void Reset()
		{
		}
	}
}
