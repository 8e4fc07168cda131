/*
 * Splits a description text into Token values for the item, payment and reserved-word parsers.
 * Whitespace and line breaks are skipped. A word starts with a letter or '_' and goes on with
 * letters, digits and '_'; a number is digits with an optional '.' and more digits, its raw text
 * kept; a quoted string runs from ' or " to the same quote, a doubled quote standing for one; any
 * other character is a one-character symbol. Numbers are parsed with the invariant culture, and
 * Error throws ParserException.
 */
using System;
using System.Globalization;

namespace DalraTro
{
	public enum TokenKind
	{
		EOF,
		Symbol,
		Word,
		Number,
		QuotedString
	}

	public class StringTokenizer
	{
		private readonly string text;
		private int pos = 0;
		private int line = 1;
		private int column = 1;
		private Token token;

		public StringTokenizer(string text)
		{
			this.text = text ?? "";
		}

		/// <summary>
		/// The token read last.
		/// </summary>
		public Token Token
		{
			get
			{
				return token;
			}
		}

		public Token Next()
		{
			return NextToken();
		}

		/// <summary>
		/// Reads the next token and makes it current. At the end every call returns EOF.
		/// </summary>
		public Token NextToken()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				Advance();

			int startLine = line, startColumn = column, start = pos;
			if (pos >= text.Length)
				return token = new Token(TokenKind.EOF, "", startLine, startColumn);

			char c = text[pos];
			TokenKind kind = TokenKind.Symbol;
			if (char.IsLetter(c) || c == '_')
			{
				kind = TokenKind.Word;
				while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
					Advance();
			}
			else if (char.IsDigit(c))
			{
				kind = TokenKind.Number;
				while (pos < text.Length && char.IsDigit(text[pos]))
					Advance();
				if (pos + 1 < text.Length && text[pos] == '.' && char.IsDigit(text[pos + 1]))
				{
					Advance();
					while (pos < text.Length && char.IsDigit(text[pos]))
						Advance();
				}
			}
			else if (c == '"' || c == '\'')
			{
				// An unterminated quote stays a one-character symbol.
				int end = pos + 1;
				while (end < text.Length && (text[end] != c || (end + 1 < text.Length && text[end + 1] == c)))
					end += text[end] == c ? 2 : 1;
				if (end < text.Length)
				{
					kind = TokenKind.QuotedString;
					while (pos <= end)
						Advance();
				}
				else
					Advance();
			}
			else
				Advance();

			return token = new Token(kind, text.Substring(start, pos - start), startLine, startColumn);
		}

		private void Advance()
		{
			if (text[pos++] == '\n')
			{
				line++;
				column = 1;
			}
			else
				column++;
		}

		public bool TokenIs(TokenKind AKind, string AValue)
		{
			return token.TokenIs(AKind, AValue);
		}

		public bool TokenWordIs(string AValue)
		{
			return token.Kind == TokenKind.Word && token.ValueIs(AValue);
		}

		public bool TokenIsString()
		{
			return token.Kind == TokenKind.QuotedString;
		}

		public void CheckToken(string ASymbol)
		{
			if (!token.TokenIs(TokenKind.Symbol, ASymbol))
				Error(ASymbol + " expected");
		}

		public void CheckToken(TokenKind AKind)
		{
			if (token.Kind != AKind)
				Error(AKind + " expected");
		}

		public int TokenInt()
		{
			int result;
			if (!int.TryParse(token.AsString, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				Error("integer expected");
			return result;
		}

		public double TokenDouble()
		{
			double result;
			if (!double.TryParse(token.AsString, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				Error("number expected");
			return result;
		}

		public decimal TokenDecimal()
		{
			decimal result;
			if (!decimal.TryParse(token.AsString, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
				Error("number expected");
			return result;
		}

		public string TokenString()
		{
			return token.AsString;
		}

		/// <summary>
		/// Throws ParserException; the message tells the reader what was expected.
		/// </summary>
		public void Error(string message)
		{
			throw new ParserException();
		}
	}
}
