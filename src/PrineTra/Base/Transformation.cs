/*
 * Memberless type held as the Transform of an FSUIPC config item.
 */
namespace PrineTra.Base
{
    public class Transformation
    {
    }
}
