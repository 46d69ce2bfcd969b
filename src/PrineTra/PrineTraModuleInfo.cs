using PrineTra.Base;

namespace PrineTra
{
    /// <summary>
    /// What a board said of itself in its INFO reply.
    /// </summary>
    public class PrineTraModuleInfo : IModuleInfo
    {
        public string Name { get; set; }
        public string Serial { get; set; }
        public string Version { get; set; }
    }
}
