/*
 * Keeps only the latest text passed to PrintText, overwriting earlier calls, and prints nothing.
 */
namespace DalraTro
{
	public class SavePrintText : NoPrint
	{
		public string SavedText;

		public override int PrintText(string Text)
		{
			SavedText = Text;
			return 0;
		}

		public override int PrintComplete()
		{
			return 0;
		}
	}
}
