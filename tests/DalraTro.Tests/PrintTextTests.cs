using System.Collections.Generic;
using DalraTro;
using Xunit;

namespace DalraTro.Tests
{
	public class PrintTextTests
	{
		const string ESC = "\u001b|";

		/// <summary>Command bytes of EscPOSPrnString with the texts handed to PrintText.</summary>
		class Recorder : EscPOSPrnString
		{
			public readonly List<string> Texts = new List<string>();
			public string Bytes { get { return _messagestr; } }
			public override int PrintText(string Text) { Texts.Add(Text); return base.PrintText(Text); }
		}

		static Recorder Print(string message)
		{
			var rec = new Recorder();
			rec.ClearBuffer();
			new PosPrnString { Helper = rec }.Print(message);
			return rec;
		}

		[Fact]
		public void LinesGoOutWholeWithAFeedPerBreak()
		{
			var rec = Print("abc\r\ndef\r\n\r\nghi");
			Assert.Equal(new[] { "abc", "def", "ghi" }, rec.Texts);
			Assert.Equal("\x1B@abc\ndef\n\nghi", rec.Bytes);
			Assert.Equal("def", new PosPrnString().SimpleText("abc\r\ndef"));
			// With no helper, an immediate print completes on the one that printed nothing.
			Assert.Equal(0, new PosPrnString().Print("abc", true));
		}

		[Fact]
		public void EscapeSequencesReachTheHelper()
		{
			Assert.Equal("\x1B@" + (char)130 + "  " + (char)215 + "\n" + (char)215, Print(ESC + "3lF" + ESC + "2uF" + ESC + "fP" + ESC + "P").Bytes);
			// A ruled line consumes exactly its parameter characters.
			Assert.Equal(new[] { "TEXT" }, Print(ESC + "8dLp10,5w2TEXT").Texts);
			// A barcode: symbology 110, height 2, text below, data ABC.
			var rec = Print(ESC + "15Rs110h2t-13dABCeX");
			Assert.Equal("\x1B@" + (char)135 + "g\x88" + (char)76 + "ABCX", rec.Bytes);
			Assert.Equal(new[] { "X" }, rec.Texts);
			// ESC without '|' ends the print.
			Assert.Equal(new[] { "A" }, Print("A\u001bB" + ESC + "2lF").Texts);
		}

		[Fact]
		public void PrintModeFollowsTheStyleOfEachSegment()
		{
			var rec = Print(ESC + "2CWIDE" + ESC + "1Cnormal" + ESC + "uCline" + ESC + "!uCplain");
			Assert.Equal("\x1B@" + "\x1B!\x20WIDE" + "\x1B!\x00normal" + "\x1B!\x80line" + "\x1B!\x00plain", rec.Bytes);
			Assert.Equal(new[] { "WIDE", "normal", "line", "plain" }, rec.Texts);
		}

		[Fact]
		public void SimpleTextKeepsTheLastSegment()
		{
			Assert.Equal("total", new PosPrnString().SimpleText(ESC + "bC" + "Sum" + ESC + "N" + "total"));
		}
	}
}
