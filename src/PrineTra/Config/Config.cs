using System.Collections.Generic;

namespace PrineTra.Config
{
    /// <summary>
    /// The devices of one module.
    /// </summary>
    public class Config
    {
        public List<IConfigItem> Items = new List<IConfigItem>();
    }
}
