/*
 * Buffers text lines and sends them to the owner's printer as remark lines in one call.
 */
using System.Collections.Generic;
using Hugin.POS.CompactPrinter.FP300;
using DalraTro;
namespace PelroRo
{
    public class HuginPrintHelper : EscPOSPrnString
    {
        public override int PrintText(string  Text)
        {
            // Only queues the line; nothing prints until PrintComplete.
            _Lines.Add(Text);
            return 0;
        }

        public override int PrintComplete()
        {
            // An empty buffer skips the printer call entirely.
            if (_Lines.Count > 0)
            {
                Owner.Printer.PrintRemarkLine(_Lines.ToArray());
            }
            _Lines.Clear();
            return 0;
        }
        public HuginBasic Owner;
        public List<string> _Lines = new List<string>();
    }

}
