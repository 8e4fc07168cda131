/*
 * Drives StringTokenizer as a caller does: Next() reads the first token, NextToken() reads each
 * following one, and the Token readers work on the current token. Split writes each token as the
 * first letter of its kind, its value in brackets, and its line and column, so one string checks
 * all of them. The typed readers are run under the tr-TR culture, and failed checks must throw
 * ParserException.
 */
using System.Globalization;
using System.Threading;
using DalraTro;
using Xunit;

namespace DalraTro.Tests
{
	public class TokenizerTests
	{
		static string Split(string text)
		{
			var st = new StringTokenizer(text);
			string result = "";
			for (var t = st.Next(); t.Kind != TokenKind.EOF; t = st.NextToken())
				result += t.Kind.ToString()[0] + "[" + t.Value + "]" + t.Line + ":" + t.Column + " ";
			return result.TrimEnd();
		}

		[Fact]
		public void DescriptionsSplitIntoWordsNumbersStringsAndSymbols()
		{
			// Columns count from 1 and start again at 1 on the line after \r\n.
			Assert.Equal("W[Süt]1:1 S[%]1:5 N[3]1:6 W[yağlı]1:8 W[ikinci]2:1", Split("Süt %3 yağlı\r\nikinci"));
			// A quoted token keeps its quotes and its doubled apostrophe, so the nine characters
			// from column 3 put r at column 11.
			Assert.Equal("W[n]1:1 S[=]1:2 Q['it''s']1:3 W[r]1:11 S[=]1:12 N[1.5]1:13 W[FPTR_MET_UNKNOWN]1:17", Split("n='it''s' r=1.5 FPTR_MET_UNKNOWN"));
			// An unterminated quote is a symbol, and the text after it goes on.
			Assert.Equal("W[n]1:1 S[=]1:2 S[\"]1:3 W[Kart]1:4", Split("n=\"Kart"));
			// Null input gives an empty first token and then EOF.
			var st = new StringTokenizer(null);
			Assert.Equal("", st.Next().Value);
			Assert.Equal(TokenKind.EOF, st.NextToken().Kind);
		}

		[Fact]
		public void ValuesAreReadWithTheInvariantCulture()
		{
			var saved = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
			try
			{
				var st = new StringTokenizer("a=007 r=1.5 p:Bonus=25.50 n=\"Kart\"");
				// Next plus two NextToken calls land on 007, which reads as 7. Under tr-TR the dot
				// in 1.5 and 25.50 would not be a decimal point, so these checks show the parsing
				// uses the invariant culture.
				st.Next(); st.NextToken(); st.NextToken();
				Assert.Equal(7, st.TokenInt());
				st.NextToken(); st.NextToken(); st.NextToken();
				Assert.Equal(1.5, st.TokenDouble());
				for (int i = 0; i < 5; i++) st.NextToken();
				Assert.Equal(25.50m, st.TokenDecimal());
				st.NextToken(); st.NextToken(); st.NextToken();
				Assert.True(st.TokenIsString());
				Assert.Equal("Kart", st.TokenString());
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void ChecksThrowParserException()
		{
			var st = new StringTokenizer("pid:4");
			// TokenWordIs matches "pid" to "PID" whatever the case.
			Assert.True(st.Next().Kind == TokenKind.Word && st.TokenWordIs("PID"));
			st.NextToken();
			// The current token is now ":", so each check fails by throwing.
			Assert.Throws<ParserException>(() => st.CheckToken("="));
			Assert.Throws<ParserException>(() => st.CheckToken(TokenKind.Number));
			Assert.Throws<ParserException>(() => st.TokenInt());
		}
	}
}
