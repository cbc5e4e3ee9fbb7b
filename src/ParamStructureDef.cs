/*
 * Defines the value structs that group the chip's parameters, one per settings area, and the class
 * that keeps one field of each. A group read into a local, passed as an argument or stored
 * elsewhere is a copy, so only assignments through the instance's own fields change what the
 * window holds. S_OnOffTestRecordCfg is the one struct with no field here, and each record is a
 * separate value.
 */
using System;

namespace EvlaRel
{
    /// <summary>
    /// The chip's whole parameter set as the tool edits it: motor, FOC, align, start, run, wind,
    /// protection, user, special register and on/off test settings. Each group is a struct field,
    /// so the handlers change its members in place through the one instance the window holds.
    /// </summary>
    public class ParamStructureDef
    {
        public struct S_MotorParamHwCfg
        {
            /// <summary>
            /// Byte members, here and in the other groups, hold 0 to 255. Casting a wider value to
            /// byte in unchecked code keeps only its low 8 bits.
            /// </summary>
            public byte byJiDuiShu;
            public float fDianZu;
            public float fDianGan;
            public float fFanDianDongShi;
            public float fCaiYangDDianZu;
            public byte byFanDaBeiShu;
        }

        public struct S_FocParamCfg
        {
            public byte byFreqBase;
            public byte bySvpwm;
            public byte byDeadtimeEn;
            public byte byEbwMode;
            public ushort wEbw;
            public byte byEkNum;
            public float fAtoBw;
            public byte bySpdBw;
            public byte bySampleTime;
            public byte byLeadAngleSet;
        }

        public struct S_IpdAlignCfg
        {
            public byte byIPDEn;
            public byte byIPDCurrentSet;
            public byte byIPDTestEn;
            public ushort wIPDAlignAngle;
            public byte byAlignEn;
            public byte byAlignDuty;
            public byte byAlignTime;
        }

        public struct S_StartCfg
        {
            /// <summary>
            /// Current settings in this group and the run group are floats, while integral settings
            /// use byte or ushort.
            /// </summary>
            public float fStartCurrent;
            public byte byFocEfreqAccx;
            public byte byFocEfreqMinx;
            public byte byFocEfreqHoldx;
            public byte byCloSpeed;
            public byte byStartDuty;
            public byte byStartDutyInc;
        }

        public struct S_RunCfg
        {
            public byte byControlMode;
            public float fDqKp;
            public float fDqKi;
            public byte byRamInc;
            public float fWKp;
            public float fWKi;
            public byte byWoutMax;
            /// <summary>
            /// The ushort duty and speed limits each take values from 0 to 65535.
            /// </summary>
            public ushort wMinDuty;
            public ushort wMaxDuty;
            public float fMinCurrent;
            public float fMaxCurrent;
            public ushort wMinSpeed;
            public ushort wMaxSpeed;
            public float fMinWindCurrent;
            public float fMaxWindCurrent;
            public ushort wLimitSpeed;
        }

        public struct S_WindHandleCfg
        {
            public byte byIsdEn;
            public byte byIsdBrakeEn;
            public byte byIsdBrakeMode;
            public byte byIsdStaTime;
            public byte byRevBrakeSpeed;
            public byte byBrakeTime;
        }

        public struct S_OtherCfg
        {
            public byte bySpdCtrlMd;
            public byte byPwmOffMode;
            public byte byPwmOffThr;
            public byte byFgRd;
            public byte byFgSet;
            public byte byFgMul;
            public byte byFgDiv;
            public byte byPwmOnMax;
            public byte byPwmRevEn;
        }

        public struct S_ProtectCfg
        {
            public byte byFaultRecovTimes;
            public byte byLock0;
            public byte byLock1;
            public byte byLock2;
            public byte byLock3;
            public byte byLossPhaseEn;
            public byte byLockSetMode;
            public ushort wLockFlux;
            public ushort wLockMinSpeed;
            public ushort wLocMaxSpeed;
            public byte byLockCoeffSet;
            public float fLpLowCurrent;
            public float fLpNorhCurrent;
            public byte byVolatageRevTime;
        }

        public struct S_UserStatusInfoCfg
        {
            public byte bySlpEn;
            public byte byPullUpEn;
            public byte bySlaveId;
            public byte UID1;
            public byte bySpdCtrl;
            public byte bySpiDebug;
            public byte byMotorDir;
            public byte byFDS0;
            public byte byFDS1;
        }

        public struct S_SpecialRegCfg
        {
            public byte byAdcRefVoltage;
            public byte byPiSatEn;
            public byte byCpCkSel;
            public byte byIsdDrvM;
            public byte byCloseLoopDis;
            public byte byOutpuFixed;
            public byte byOmegaFixed;
            public byte byOpenLoopDis;
            public byte byCuovDis;
            public byte byUvolDis;
            public byte byOvolDis;
            public byte byTsdDis;
            public byte byWkBtEn;
        }

        public struct S_OnOffTestCfg
        {
            public byte byOnOffTestEn;
            public byte byStartDuty;
            public byte byStartDuration;
            public byte byStopDuty;
            public byte byStopDuration;
            /// <summary>
            /// The ushort counters hold 0 to 65535. Incrementing one past 65535 in unchecked code
            /// wraps it to 0.
            /// </summary>
            public ushort wTotalSetCnt;
            public ushort wExecutedCnt;
            public ushort wFailCnt;
            public ushort wPassCnt;
            /// <summary>
            /// The detect time limits and the target speed are doubles, so unlike the counters
            /// above they can take fractional values.
            /// </summary>
            public double dMaxDetectTime;
            public double dMinDetectTime;
            public double dTgtSpeed;
        }

        /// <summary>
        /// One on/off cycle as it goes into the grid, the chart lists and the Excel log.
        /// </summary>
        public struct S_OnOffTestRecordCfg
        {
            /// <summary>
            /// The default value of this struct has both times at DateTime.MinValue and strStatus
            /// null.
            /// </summary>
            public DateTime dtBeginTime;
            public DateTime dtEndTime;
            public double dCurSpeed;
            public double dTimeInterval;
            /// <summary>
            /// Copying a record copies this reference, not the text. Strings can't change, so the
            /// copies stay independent.
            /// </summary>
            public string strStatus;
            public byte byPassStatus;
        }

        /// <summary>
        /// The class declares no constructor, so a new instance starts every group with all members
        /// at zero.
        /// </summary>
        public S_MotorParamHwCfg m_sMotorParamHwCfg;
        public S_FocParamCfg m_sFocParamCfg;
        public S_IpdAlignCfg m_sIpdAlignCfg;
        public S_StartCfg m_sStartCfg;
        public S_RunCfg m_sRunCfg;
        public S_WindHandleCfg m_sWindHandleCfg;
        /// <summary>
        /// The S_OtherCfg group is reached only through this spelling, m_sOhterCfg.
        /// </summary>
        public S_OtherCfg m_sOhterCfg;
        public S_ProtectCfg m_sProtectCfg;
        public S_UserStatusInfoCfg m_sUserStatusInfoCfg;
        /// <summary>
        /// PassValuesEventArgs.SpecialParamCfg returns a copy of this struct type, so that value
        /// changes this field only when it is assigned to the field as a whole.
        /// </summary>
        public S_SpecialRegCfg m_eSpecialRegCfg;
        /// <summary>
        /// Counters such as m_sOnOffTestCfg.wExecutedCnt can be incremented in place here, because
        /// a class field of struct type is a variable, not a copy.
        /// </summary>
        public S_OnOffTestCfg m_sOnOffTestCfg;
    }
}
