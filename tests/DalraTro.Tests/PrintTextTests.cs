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
			Assert.Equal("\x1B@\n\n\n", rec.Bytes);
			Assert.Equal("def", new PosPrnString().SimpleText("abc\r\ndef"));
		}

		[Fact]
		public void EscapeSequencesReachTheHelper()
		{
			Assert.Equal("\x1B@" + (char)130 + "  " + (char)215 + "\n", Print(ESC + "3lF" + ESC + "2uF" + ESC + "fP").Bytes);
			// A ruled line consumes exactly its parameter characters.
			Assert.Equal(new[] { "TEXT" }, Print(ESC + "8dLp10,5w2TEXT").Texts);
			// A barcode: symbology 110, height 2, text below, data ABC.
			var rec = Print(ESC + "15Rs110h2t-13dABCeX");
			Assert.Equal("\x1B@" + (char)135 + "g\x88" + (char)76 + "ABC", rec.Bytes);
			Assert.Equal(new[] { "X" }, rec.Texts);
			// ESC without '|' ends the print.
			Assert.Equal(new[] { "A" }, Print("A\u001bB" + ESC + "2lF").Texts);
		}

		[Fact]
		public void PrintModeFollowsTheStyleOfEachSegment()
		{
			var rec = Print(ESC + "2CWIDE" + ESC + "1Cnormal" + ESC + "uCline" + ESC + "!uCplain");
			Assert.Equal("\x1B@" + "\x1B!\x20" + "\x1B!\x00" + "\x1B!\x80" + "\x1B!\x00", rec.Bytes);
			Assert.Equal(new[] { "WIDE", "normal", "line", "plain" }, rec.Texts);
		}

		[Fact]
		public void SimpleTextKeepsTheLastSegment()
		{
			Assert.Equal("total", new PosPrnString().SimpleText(ESC + "bC" + "Sum" + ESC + "N" + "total"));
		}
	}
}
