/*
 * One line of a terminal database query result; ST_DATABASE_RESULT holds them.
 */
namespace BrireTix
{
    public class ST_DATABASE_LINE
    {
    }
}
