/*
 * Interprets print text with embedded ESC | escape sequences and drives an IPOSPrinterHelper.
 * Plain text is split on line breaks into PrintText and FeedLines calls. Each sequence is parsed
 * as an optional '*', an optional '!', a number, a lowercase modifier and an uppercase command
 * letter that picks the action. Callers set the public Helper field. Print swaps in the internal
 * SavePrintText when Helper is null, and SimpleText forces that swap to capture text.
 * PrintComplete runs only when Print is called with Immediately or through Flush.
 */
using System;
using System.Runtime.InteropServices;

namespace DalraTro
{
	[Guid("B888D97E-0FFE-4375-9B01-941AF7126A72")]
	public class PosPrnString
	{
		/// <summary>
		/// A single instance lives for the whole object, so its SavedText keeps the value from
		/// earlier calls.
		/// </summary>
		private SavePrintText NoPrinting = new SavePrintText();

		public IPOSPrinterHelper Helper;

		/// <summary>
		/// Collects digits and sign characters from index onward and leaves index on the first
		/// other character, returning "" when there are none. For example, "12lF" from 0 gives "12"
		/// with index 2. Signs are accepted anywhere, so "1-2" is collected whole and later fails
		/// int.TryParse.
		/// </summary>
		public string GetNumber(string Message, ref int index)
		{
			string number = "";
			while (index < Message.Length)
			{
				char c = Message[index];
				if ((c >= '0' && c <= '9') || c == '+' || c == '-')
				{
					number += Message[index++];
					continue;
				}
				return number;
			}
			return number;
		}

		/// <summary>
		/// SavePrintText keeps only the last PrintText call, so the result is the last text
		/// segment, e.g. "a\r\nb" returns "b". When the message prints no text, the result is
		/// whatever an earlier call saved.
		/// </summary>
		public string SimpleText(string Message)
		{
			IPOSPrinterHelper savedHelper = Helper;
			try
			{
				Helper = NoPrinting;
				Print(Message);
				return NoPrinting.SavedText;
			}
			finally
			{
				// Restoring in finally keeps the caller's helper even if Print throws.
				Helper = savedHelper;
			}
		}

		/// <summary>
		/// Each line break becomes FeedLines(1), and a line with no text only feeds. Trailing text
		/// with no line break is printed without a feed. The first non-zero PrintText result is
		/// returned at once and the rest of the message is skipped.
		/// </summary>
		private int LocalPrintText(string Message)
		{
			int result = 0;
			string environmentNewLine = "\r\n";
			int start = 0;
			int lineEnd;
			while ((lineEnd = Message.IndexOf(environmentNewLine, start)) >= 0)
			{
				if (lineEnd > start)
				{
					if ((result = Helper.PrintText(Message.Substring(start, lineEnd - start))) != 0)
					{
						return result;
					}
				}
				Helper.FeedLines(1);
				// Adding 2 assumes the line break is two characters long, as "\r\n" is.
				start = lineEnd + 2;
			}
			if (Message.Length > start && Message.Substring(start) != "")
			{
				result = Helper.PrintText(Message.Substring(start));
			}
			return result;
		}

		public int Print(string Message, bool Immediately = false)
		{
			IPOSPrinterHelper savedHelper = Helper;
			try
			{
				// The caller's helper is restored in finally, so after the loop Helper is the
				// caller's value again, not NoPrinting.
				if (Helper == null)
				{
					Helper = NoPrinting;
				}
				int pos = 0;
				int end = 0;
				int result = 0;
				int number = 0;
				string modifier = "";
				bool skipData = false;
				bool negate = false;
				bool hasNumber = false;
				int symbology = 0;
				int barcodeHeight = 0;
				int barcodeWidth = 0;
				int alignment = 0;
				int textPosition = 0;
				string barcodeData = "";
				// A character differs from its uppercase form only when it is a lowercase letter,
				// which is how modifier characters are told apart below.
				string upperMessage = Message.ToUpper();
				while (pos >= 0 && pos < Message.Length)
				{
					if (Message[pos] != '\u001b')
					{
						// Text up to the next ESC is printed. If no ESC follows, the rest is
						// printed and pos becomes -1, which ends the loop. A helper error ends
						// Print with that error.
						end = Message.IndexOf('\u001b', pos);
						if (end > pos)
						{
							if ((result = LocalPrintText(Message.Substring(pos, end - pos))) != 0) return result;
						}
						else if (end < 0)
						{
							if ((result = LocalPrintText(Message.Substring(pos))) != 0) return result;
						}
						pos = end;
					}
					if (pos < 0)
					{
						break;
					}
					// A sequence must be ESC followed by '|'. Otherwise Print returns 0 at once,
					// drops the rest of the message and skips PrintComplete even when Immediately
					// is set.
					if (Message[pos + 1] != '|')
					{
						return 0;
					}
					pos += 2;
					number = 0;
					skipData = false;
					modifier = "";
					// Order matters: '*' is recognized only before '!'.
					if (Message[pos] == '*')
					{
						skipData = true;
						pos++;
					}
					if (Message[pos] == '!')
					{
						// negate is cleared only after a 'C' command, so a '!' in front of any
						// other command stays in effect for the next 'C'.
						negate = true;
						pos++;
					}
					if (int.TryParse(GetNumber(Message, ref pos), out number))
					{
						hasNumber = true;
					}
					else
					{
						number = 0;
					}
					// Every lowercase letter up to the command letter joins the modifier. For
					// example, ESC|2uC gives number 2, modifier "u" and command 'C'.
					for (; upperMessage[pos] != Message[pos]; pos++)
					{
						modifier += Message[pos];
					}
					switch (Message[pos])
					{
					// A missing or zero number means 100 percent. No modifier only cuts, "f" feeds
					// and cuts, "s" also stamps, and other modifiers do nothing.
					case 'P':
						if (number == 0)
						{
							number = 100;
						}
						switch (modifier)
						{
						case "":
							Helper.FeedCutStamp(number, false, false);
							break;
						case "f":
							Helper.FeedCutStamp(number, true, false);
							break;
						case "s":
							Helper.FeedCutStamp(number, true, true);
							break;
						}
						break;
					case 'L':
					{
						switch (modifier)
						{
						case "s":
							Helper.PrintStamp();
							break;
						case "t":
							Helper.PrintLogoTop();
							break;
						case "b":
							Helper.PrintLogoBottom();
							break;
						// The number counts the characters from the 'L' onward that hold
						// letter-number pairs: p gives position and an optional ',' length, then
						// d, w, s and c. Other characters are skipped, and int.Parse throws when a
						// letter has no digits.
						case "d":
						{
							end = pos + number;
							int position = 0;
							int length = 0;
							int direction = 0;
							int width = 0;
							int style = 0;
							int color = 0;
							while (pos < end)
							{
								switch (Message[pos])
								{
								case 'p':
									pos++;
									position = int.Parse(GetNumber(Message, ref pos));
									if (Message[pos] == ',')
									{
										pos++;
										length = int.Parse(GetNumber(Message, ref pos));
									}
									break;
								case 'd':
									pos++;
									direction = int.Parse(GetNumber(Message, ref pos));
									break;
								case 'w':
									pos++;
									width = int.Parse(GetNumber(Message, ref pos));
									break;
								case 's':
									pos++;
									style = int.Parse(GetNumber(Message, ref pos));
									break;
								case 'c':
									pos++;
									color = int.Parse(GetNumber(Message, ref pos));
									break;
								default:
									pos++;
									break;
								}
							}
							Helper.PrintRuledLine(position, length, direction, width, style, color);
							pos--;
							break;
						}
						}
						break;
					}
					case 'B':
						Helper.PrintBitmap(number);
						break;
					// "l" feeds number lines, "u" feeds units, and "r" passes the negated count to
					// FeedLines.
					case 'F':
						switch (modifier)
						{
						case "l":
							Helper.FeedLines(number);
							break;
						case "u":
							Helper.FeedUnits(number);
							break;
						case "r":
							Helper.FeedLines(-number);
							break;
						}
						break;
					// The number counts the characters after 'R' that hold the parameters. For
					// example, with "s2h80dABCe" and number 10, 'd' takes every character up to
					// the last one as data ("ABC"), and an 'e' there is stepped over. The result
					// is PrintBarcode(2, 80, 0, 0, 0, "ABC"). The barcode settings are declared
					// outside the loop, so they carry over to later R sequences in the same
					// message.
					case 'R':
						pos++;
						end = pos + number;
						while (pos < end)
						{
							switch (Message[pos])
							{
							case 's':
								pos++;
								int.TryParse(GetNumber(Message, ref pos), out symbology);
								break;
							case 'h':
								pos++;
								int.TryParse(GetNumber(Message, ref pos), out barcodeHeight);
								break;
							case 'w':
								pos++;
								int.TryParse(GetNumber(Message, ref pos), out barcodeWidth);
								break;
							case 'a':
								pos++;
								int.TryParse(GetNumber(Message, ref pos), out alignment);
								break;
							case 't':
								pos++;
								int.TryParse(GetNumber(Message, ref pos), out textPosition);
								break;
							case 'd':
								pos++;
								barcodeData = Message.Substring(pos, end - pos - 1);
								pos = end - 1;
								if (Message[pos] == 'e')
								{
									pos++;
								}
								break;
							default:
								pos++;
								break;
							}
						}
						Helper.PrintBarcode(symbology, barcodeHeight, barcodeWidth, alignment, textPosition, barcodeData);
						// The loop already left pos just past the block, so this undoes the pos++
						// at the end of the outer loop.
						pos--;
						break;
					// Justify codes are 1 for left, 2 for right and 3 for center.
					case 'A':
						switch (modifier)
						{
						case "l":
							Helper.Justify = 1;
							break;
						case "r":
							Helper.Justify = 2;
							break;
						case "c":
							Helper.Justify = 3;
							break;
						}
						break;
					case 'N':
						Helper.Reset();
						break;
					case 'T':
						if (modifier == "f")
						{
							Helper.FontType = number;
						}
						break;
					// The modifier holds all the lowercase letters, so "rv", "tb", "tp" and "st"
					// are separate cases from "r", "s" and "f". Note that "r" and "f" both set
					// Color, with defaults of 1 and 0.
					case 'C':
					{
						switch (modifier)
						{
						case "b":
							Helper.Bold = !negate;
							break;
						case "u":
							if (hasNumber)
							{
								Helper.UnderlineTickness = number;
							}
							Helper.Underline = !negate;
							break;
						case "i":
							Helper.Italic = !negate;
							break;
						case "r":
							if (hasNumber)
							{
								Helper.Color = number;
							}
							else
							{
								Helper.Color = 1;
							}
							break;
						case "rv":
							Helper.Reverse = !negate;
							break;
						case "s":
							if (hasNumber)
							{
								Helper.Shading = number;
							}
							else
							{
								// -1 is the shading used when no number is given.
								Helper.Shading = -1;
							}
							break;
						// A bare number sets the size: 1 resets to normal, 2 turns on double
						// width, 3 double height and 4 both. Codes 2 and 3 leave the other flag as
						// it was.
						case "":
							if (!hasNumber)
							{
								break;
							}
							switch (number)
							{
							case 1:
								Helper.DoubleHeight = false;
								Helper.DoubleWidth = false;
								break;
							case 2:
								Helper.DoubleWidth = true;
								break;
							case 3:
								Helper.DoubleHeight = true;
								break;
							case 4:
								Helper.DoubleWidth = true;
								Helper.DoubleHeight = true;
								break;
							}
							break;
						case "h":
							if (hasNumber)
							{
								Helper.ScaleHorizontally = number;
							}
							else
							{
								Helper.ScaleHorizontally = 0;
							}
							break;
						case "v":
							if (hasNumber)
							{
								Helper.ScaleVertically = number;
							}
							else
							{
								Helper.ScaleVertically = 0;
							}
							break;
						case "f":
							if (hasNumber)
							{
								Helper.Color = number;
							}
							else
							{
								Helper.Color = 0;
							}
							break;
						case "tb":
							Helper.SubScript = !negate;
							break;
						case "tp":
							Helper.SuperScript = !negate;
							break;
						case "st":
							if (hasNumber)
							{
								Helper.StrikeThroughTickness = number;
							}
							Helper.StrikeThrough = !negate;
							break;
						}
						negate = false;
						break;
					}
					case 'E':
						break;
					case 'D':
					case 'M':
					case 'O':
					case 'Q':
					case 'S':
					// These letters and any unknown command do nothing. With '*', the number of
					// characters that follow is skipped as data; for example, ESC|*5S jumps 5
					// characters plus the step below.
					default:
						if (skipData)
						{
							pos += number;
						}
						break;
					}
					// Steps past the command letter. number and skipData reset at the start of the
					// next sequence, and hasNumber and modifier reset here.
					pos++;
					hasNumber = false;
					modifier = "";
				}
			}
			finally
			{
				Helper = savedHelper;
			}
			if (Immediately)
			{
				return (Helper ?? NoPrinting).PrintComplete();
			}
			return 0;
		}

		/// <summary>
		/// Finishes output on the current Helper, which must be set, since Flush does not fall back
		/// to NoPrinting.
		/// </summary>
		public int Flush()
		{
			return Helper.PrintComplete();
		}
	}
}
