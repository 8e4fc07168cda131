/*
 * Plain record of two 16-bit fields with no behaviour or validation.
 */
namespace BrireTix
{
    public class ST_MULTIPLE_BANK_RESPONSE
    {
        public short bkmId;

        public short rescode;
    }
}
