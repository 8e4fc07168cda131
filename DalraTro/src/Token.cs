/*
 * Immutable token holding its kind, raw text and line and column position, with case-insensitive
 * comparison helpers and AsString to unquote quoted strings.
 */
using System;

namespace DalraTro
{
	public class Token
	{
		public Token(TokenKind kind, string value, int line, int column)
		{
			this.kind = kind;
			this.value = value;
			this.line = line;
			this.column = column;
		}

		private int line;
		private int column;

		/// <summary>
        /// Returns the column Number of the token
		/// </summary>
		public int Column
		{
			get
			{
				return column;
			}
		}

		private TokenKind kind;

		/// <summary>
		/// Returns the kind of the token
		/// </summary>
		public TokenKind Kind
		{
			get
			{
				return kind;
			}
		}

		/// <summary>
        /// Returns the Line Number that the token is on
		/// </summary>
		public int Line
		{
			get
			{
				return line;
			}
		}

		private string value;

		/// <summary>
		/// Returns the unparsed text value of the token
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// Uses invariant culture and ignores case, so "abc" matches "ABC". A null Value throws.
		/// </summary>
		public bool ValueIs(string AValue)
		{
			return Value.Equals(AValue, StringComparison.InvariantCultureIgnoreCase);
		}

		public bool TokenIs(TokenKind AKind, string AValue)
		{
			return (AKind == Kind) && ValueIs(AValue);
		}

		/// <summary>
		/// Returns the parsed value of the token
		/// </summary>
		/// <returns>Handles quoted string tokens</returns>
		public string AsString
		{
			get
			{
				// For a quoted string, the first character is taken as the quote. The outer quotes
				// are stripped and doubled quotes are collapsed, e.g. 'it''s' becomes it's. A
				// value shorter than two characters throws.
				var result = Value;
				if (Kind == TokenKind.QuotedString)
				{
					//remove quotes
					var quote = result[0];
					var doubleQuote = new String(quote, 2);
					var singleQuote = new String(quote, 1);

					result = result.Substring(1, result.Length - 2);

					//un-double any double quotes
					result = result.Replace(doubleQuote, singleQuote);
				}

				return result;
			}
		}
	}
}
