namespace EvlaRel
{
    /// <summary>
    /// Register spaces for DLL_GPLB32SetOptType: scalar 2 holds chip registers 0x10..0x37,
    /// scalar 1 the configuration registers 0..3.
    /// </summary>
    public enum eOptStruct
    {
        eScalInTer1 = 4,
        eScalInTer2 = 0x13,
    }
}
