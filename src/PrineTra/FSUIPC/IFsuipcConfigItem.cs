/*
 * Settings of an item tied to a simulator offset: its address, size, value type, multiplier, mask,
 * BCD mode, value and transform, as properties only.
 */
using CommunityOffsetModules;
using PrineTra.Base;

namespace PrineTra.FSUIPC
{
    public interface IFsuipcConfigItem
    {
        double FSUIPCMultiplier { get; set; }
        int FSUIPCOffset { get; set; }
        FSUIPCOffsetType FSUIPCOffsetType { get; set; }
        byte FSUIPCSize { get; set; }
        string Value { get; set; }
        Transformation Transform { get; set; }
        bool FSUIPCBcdMode { get; set; }
        long FSUIPCMask { get; set; }
    }
}
