/*
 * Event data for a button event: module serial, input name, device type and value.
 */
using System;

namespace PrineTra
{
    public class ButtonArgs : EventArgs
    {
        public string Serial { get; set; }
        public string ButtonName { get; set; }
        public DeviceType Type { get; set; }
        public int Value { get; set; }
    }
}
