/*
 * Builds a printer command string in _messagestr. ClearBuffer or Reset starts the buffer. Feed,
 * cut and barcode calls then append control characters, most computed as a fixed offset plus the
 * argument. Style setters only change the CurrValue record. PrintText compares CurrValue with
 * PrevValue, appends an ESC ! mode byte and an ESC - underline byte only when they differ, then
 * the text. The bitmap, logo, raw data, ruled line and stamp methods return false and
 * PrintComplete returns 0, leaving those outputs to subclasses that override them.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace DalraTro
{
    /// <summary>
    /// The fixed Guid lets the class be identified through COM interop. All output goes into one
    /// string field, so an instance builds one buffer at a time.
    /// </summary>
    [Guid("038BA576-62F8-4453-A9CD-1A2703BD1DF2")]
    public class EscPOSPrnString : IPOSPrinterHelper
    {
        /// <summary>
        /// Text mode record. In PrintMode, bit 0x80 is underline, 0x20 is double width and 0x10 is
        /// double height, as read and written by the properties below. Because this is a struct,
        /// assigning one record to another copies every field.
        /// </summary>
        public struct EscPOSModeRec
        {
            public byte PrintMode;
            public Boolean Bold;
            public int UnderlineTickness;
            public Boolean Italic;
            public int Color;
            public Boolean Reverse;
            public int Shading; // %0 -> 0 .. %100 -> 4 
            public int ScaleHorizontally;   // 0: x1, 1: x2, .... 7: x8
            public int ScaleVertically;     // idem
            public Boolean ColorSecond;
            public Boolean SubScript;
            public Boolean SuperScript;
            public int Justify;       // Left, Right, Center, Full
            public Boolean StrikeThrough;
            public int StrikeThroughTickness;
            public int FontType; // Fonttyp A & B special for epson only,

            /// <summary>
            /// Sets UnderlineTickness, StrikeThroughTickness, Justify and FontType to 1 and all
            /// other fields to zero or false. A default struct has all fields zero instead, so
            /// Justify and FontType stay 0 until Clear runs. Justify 1 is the same value as
            /// Constants.OPOS_TXT_LEFT.
            /// </summary>
            public void Clear()
            {
                PrintMode = 0x00;
                Bold = false;
                UnderlineTickness = 1;
                Italic = false;
                Color = 0;
                Reverse = false;
                Shading = 0;
                ScaleHorizontally = 0;
                ScaleVertically = 0;
                ColorSecond = false;
                SubScript = false;
                SuperScript = false;
                Justify = 1;
                StrikeThrough = false;
                StrikeThroughTickness = 1;
                FontType = 1; // FontA default
            }
        }

        /// <summary>
        /// CurrValue holds the settings requested through the properties. PrevValue is the record
        /// PrintText compares against to decide which mode commands to append.
        /// </summary>
        protected EscPOSModeRec CurrValue;
        protected EscPOSModeRec PrevValue;

        /// <summary>
        /// Null until ClearBuffer or Reset runs. C# string concatenation treats null as empty, so
        /// appending before either call still produces just the appended text.
        /// </summary>
        protected string _messagestr;

        ///properties
        public Boolean Bold
        {
            get { return CurrValue.Bold; }
            set { CurrValue.Bold = value; }
        }

        public Boolean Underline
        {
            get { return ((CurrValue.PrintMode & 0x80) != 0); }
            set
            {
                if (value)
                    CurrValue.PrintMode |= 0x80;
                else
                    CurrValue.PrintMode &= (0x80 ^ 0xFF);
            }
        }

        public int UnderlineTickness
        {
            get { return CurrValue.UnderlineTickness; }
            set { CurrValue.UnderlineTickness = value; }
        }

        public Boolean Italic
        {
            get { return CurrValue.Italic; }
            set { CurrValue.Italic = value; }
        }

        public int Color
        {
            get { return CurrValue.Color; }
            set { CurrValue.Color = value; }
        }

        public Boolean Reverse
        {
            get { return CurrValue.Reverse; }
            set { CurrValue.Reverse = value; }
        }

        public int Shading
        {
            get { return CurrValue.Shading; }
            set { CurrValue.Shading = value; }
        }

        public Boolean DoubleWidth
        {
            get { return ((CurrValue.PrintMode & 0x20) != 0); }
            set
            {
                if (value)
                    CurrValue.PrintMode |= 0x20;
                else
                    CurrValue.PrintMode &= (0x20 ^ 0xFF);
            }
        }

        public Boolean DoubleHeight
        {
            get { return ((CurrValue.PrintMode & 0x10) != 0); }
            set
            {
                if (value)
                    CurrValue.PrintMode |= 0x10;
                else
                    CurrValue.PrintMode &= (0x10 ^ 0xFF);
            }
        }

        public int ScaleHorizontally
        {
            get { return CurrValue.ScaleHorizontally; }
            set { CurrValue.ScaleHorizontally = value; }
        }

        public int ScaleVertically
        {
            get { return CurrValue.ScaleVertically; }
            set { CurrValue.ScaleVertically = value; }
        }

        public Boolean ColorSecond
        {
            get { return CurrValue.ColorSecond; }
            set { CurrValue.ColorSecond = value; }
        }

        public Boolean SubScript
        {
            get { return CurrValue.SubScript; }
            set { CurrValue.SubScript = value; }
        }

        public Boolean SuperScript
        {
            get { return CurrValue.SuperScript; }
            set { CurrValue.SuperScript = value; }
        }

        public int Justify
        {
            get { return CurrValue.Justify; }
            set { CurrValue.Justify = value; }
        }

        public Boolean StrikeThrough
        {
            get { return CurrValue.StrikeThrough; }
            set { CurrValue.StrikeThrough = value; }
        }

        public int StrikeThroughTickness
        {
            get { return CurrValue.StrikeThroughTickness; }
            set { CurrValue.StrikeThroughTickness = value; }
        }

        public int FontType
        {
            get { return CurrValue.FontType; }
            set { CurrValue.FontType = value; }
        }

        /// methods
        public void ClearBuffer()
        {
            // Starting with ESC @ discards anything built before. Reset instead empties the buffer
            // with no prefix.
            _messagestr = "\x1B@";
        }

        /// <summary>
        /// The cut is appended first, then at most one line feed.
        /// </summary>
        public void FeedCutStamp(int Percent, Boolean feedLine, Boolean Stamp)
        {
            PaperCut(Percent);
            if (feedLine)
                FeedLines(1);
        }

        public void FeedLines(int Count)
        {
            // Count 1 appends a line feed (0x0A). Any other count appends char 127 + Count, e.g. 3
            // gives char 130, and 0 gives char 127.
            if (Count == 1)
                _messagestr += '\x0A';
            else
                _messagestr += (char)(127 + Count);
        }

        public Boolean FeedUnits(int Count)
        {
            // Appends Count spaces and always returns true. A zero or negative Count appends
            // nothing.
            for (int i = 0; i < Count; i++)
                _messagestr += ' ';
            return true;
        }

        public void PaperCut(int Percent)
        {
            // Percent is added to 115, e.g. Percent 0 gives char 115 and Percent 1 gives char 116.
            _messagestr += (char)(115 + Percent);
        }

        /// <summary>
        /// Appends optional height and width selectors, an optional text position letter, the 0x88
        /// marker, then symbology-specific data. An unknown symbology returns false, but the
        /// characters already appended stay in the buffer. Every listed symbology reads data, so
        /// data must not be null.
        /// </summary>
        public virtual Boolean PrintBarcode(int Symbology, int Height, int Width, int Alignment, int TextPos, string data)
        {
            // A Height of 0 leaves the height out; otherwise char 133 + Height is appended, e.g. 2
            // gives char 135. Width works the same way from 148, so Width 1 gives char 149.
            if (Height != 0)
                _messagestr += (char)(133 + Height);

            if (Width != 0)
                _messagestr += (char)(148 + Width);

            // Only -11, -12 and -13 add a letter ('e', 'g' and 'f' in that order of TextPos value
            // as listed); any other TextPos adds nothing.
            switch (TextPos)
            {
                case -12: _messagestr += 'f'; break;
                case -13: _messagestr += 'g'; break;
                case -11: _messagestr += 'e'; break;
            }

            _messagestr += '\x88';

            switch (Symbology)
            {
                // Symbologies 101 and 102 accept up to 12 characters, framed by a selector byte
                // and a trailing NUL. Longer data throws InvalidDataException after the earlier
                // selectors and the marker are already in the buffer.
                case 101:
                    if (data.Length <= 12)
                        _messagestr += "\x00" + data + "\x00";
                    else
                        throw new InvalidDataException();
                    break;

                case 102:
                    if (data.Length <= 12)
                        _messagestr += "\x01" + data + "\x00";
                    else
                        throw new InvalidDataException();
                    break;

                // Symbology 103 allows 8 characters and 104 allows 13, with the same framing and
                // the same exception.
                case 103:
                    if (data.Length <= 8)
                        _messagestr += "\x03" + data + "\x00";
                    else
                        throw new InvalidDataException();
                    break;

                case 104:
                    if (data.Length <= 13)
                        _messagestr += "\x02" + data + "\x00";
                    else
                        throw new InvalidDataException();
                    break;

                // These cases write a length character instead of a terminator, computed as a
                // fixed offset plus data.Length. For example, 106 with 5 characters gives char 10,
                // and 109 with 5 characters gives char 77. No length limit is checked.
                case 106:
                    _messagestr += (char)(5 + data.Length) + data;
                    break;

                case 107:
                    _messagestr += (char)(6 + data.Length) + data;
                    break;

                case 108:
                    _messagestr += (char)(4 + data.Length) + data;
                    break;

                case 109:
                    _messagestr += (char)(72 + data.Length) + data;
                    break;

                case 110:
                    _messagestr += (char)(73 + data.Length) + data;
                    break;

                case 120:
                    _messagestr += (char)(74 + data.Length) + data;
                    break;

                // A char plus a string concatenates, so this appends "X" followed by data, with no
                // length or terminator.
                case 131:
                    _messagestr += 'X' + data;
                    break;

                case 132:
                    _messagestr += (char)(78 + data.Length) + data;
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The base implementation reports no support; subclasses override it.
        /// </summary>
        public virtual Boolean PrintBitmap(int index)
        {
            return false;
        }

        public virtual int PrintComplete()
        {
            return 0;
        }

        public virtual Boolean PrintLogoBottom()
        {
            return false;
        }

        public virtual Boolean PrintLogoTop()
        {
            return false;
        }

        public virtual Boolean PrintRawData(byte[] bytes)
        {
            return false;
        }

        public virtual Boolean PrintRuledLine(
                        int Position,
                        int Length,
                        int Direction,
                        int Width,
                        int Style,
                        int Color)
        {
            return false;
        }

        public virtual Boolean PrintStamp()
        {
            return false;
        }

        public void Reset()
        {
            _messagestr = "";
        }

        /// <summary>
        /// Of the whole record, only PrintMode and UnderlineTickness reach the output here, ahead of
        /// the text. Always returns 0.
        /// </summary>
        public virtual int PrintText(string Text)
        {
            // Appends ESC ! followed by the full PrintMode byte, e.g. underline plus double width
            // gives 0xA0.
            if (PrevValue.PrintMode != CurrValue.PrintMode)
            {
                _messagestr += "\x1B" + "!" + (char)(CurrValue.PrintMode);
            }

            // The XOR is nonzero only when the underline bit differs between the two records. The
            // thickness then goes out as ESC - plus the value, and only if the thickness changed
            // as well.
            if (((PrevValue.PrintMode & 0x80) ^ (CurrValue.PrintMode & 0x80)) != 0)
            {
                if (PrevValue.UnderlineTickness != CurrValue.UnderlineTickness)
                {
                    _messagestr += "\x1B" + "-" + (char)(CurrValue.UnderlineTickness);
                }
            }
            _messagestr += Text;
            PrevValue = CurrValue;
            return (0);
        }
    }
}
