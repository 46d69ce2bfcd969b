/*
 * Marker interface for what a board reports of itself; it declares no members.
 */
namespace PrineTra.Base
{
    public interface IModuleInfo
    {
    }
}
