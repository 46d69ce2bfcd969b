namespace PrineTra
{
    /// <summary>
    /// Its number is field 0 of a device's config text.
    /// </summary>
    public enum DeviceType
    {
        Button,
        Encoder,
        AnalogInput,
        Output,
        Keypad,
        MCP23S17,
        CANNode
    }
}
