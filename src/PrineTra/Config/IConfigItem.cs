/*
 * A module config entry with a name, id and type, and conversion to and from internal text.
 */
namespace PrineTra.Config
{
    public interface IConfigItem
    {
        string Name { get; set; }
        int Id { get; set; }
        DeviceType Type { get; }
        string ToInternal();
        string ToInternalMethod();
        bool FromInternal(string value);
    }
}
