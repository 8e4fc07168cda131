/*
 * Alignment codes are left 1, right 2 and center 3. EscPOSModeRec.Clear sets Justify to 1, the
 * left value.
 */
namespace DalraTro
{
	//copied constants straight out of OPOS
	//so such things as "justification.right" aren't easily written and have reduced readability due to that, but makes it so its perfectly the same

    public class Constants
    {
        public const int OPOS_TXT_RIGHT = 2;
        public const int OPOS_TXT_LEFT = 1;
        public const int OPOS_TXT_CENTER = 3;

        public Constants()
        {
        }
    }
}
