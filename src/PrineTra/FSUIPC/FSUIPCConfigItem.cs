/*
 * Plain holder for FSUIPC offset settings: offset, type, size, mask, multiplier, BCD mode and a
 * value, with the constructor creating a Transformation so Transform starts non-null.
 */
using CommunityOffsetModules;
using PrineTra.Base;
using PrineTra.Config;
using PrineTra.FSUIPC;

namespace PrineTra.FSUIPC
{
    internal class FSUIPCConfigItem : IFsuipcConfigItem
    {
        public FSUIPCConfigItem()
        {
            Transform = new Transformation();
        }

        public double FSUIPCMultiplier { get; set; }
        public int FSUIPCOffset { get; set; }
        public FSUIPCOffsetType FSUIPCOffsetType { get; set; }
        public byte FSUIPCSize { get; set; }
        public string Value { get; set; }
        public Transformation Transform { get; set; }
        public bool FSUIPCBcdMode { get; set; }
        public long FSUIPCMask { get; set; }
    }
}
