/*
 * eRead is 0x13, the same value that both E_UsbCommand names hold.
 */
namespace EvlaRel
{
    public enum eCmdDescript
    {
        eRead = 0x13,
    }
}
