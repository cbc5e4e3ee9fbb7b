namespace EvlaRel
{
    /// <summary>
    /// The motor status codes that count as not running, the same three that btn_WriteID_Click
    /// accepts: 0, 7 and 8.
    /// </summary>
    public enum E_MotorStatus
    {
        eStop = 0,
        eInitailing = 7,
        eStopByI2c = 8,
    }
}
