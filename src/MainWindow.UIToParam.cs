/*
 * Moves motor settings between the window's controls and two configuration objects. Selection
 * handlers write single combo box indexes into m_sMotorParamCfg as they change, and they adjust
 * which related boxes can be edited: the three lock-protection boxes exclude each other, and the
 * SPI debug option locks the four FG boxes. ConverUIToParam reads the settings controls into
 * m_sMotorParamCfg in one pass. UpdateUIDataToUserCfg then copies m_sMotorParamCfg field by field
 * into commonConfigSetting, writing a few byte fields as hex or decimal strings. Because
 * UpdateUIDataToUserCfg reads only m_sMotorParamCfg, its output matches the controls only as far
 * as the handlers or ConverUIToParam have already stored them.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Stores the Lock1 index, then decides whether Lock3 must stay forced to 0. Lock3 is
        /// locked while Lock1 is 1. When Lock1 leaves 1, Lock3 is freed only if Lock2 is also 0.
        /// Passing true as the first flag when Lock2 is set has the same effect as passing it
        /// second, since HandleLockShow only tests bLock1 || bLock2.
        /// </summary>
        private void comboBox_ProtectLock1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1 (no selection) casts to 255 in the default unchecked context, so it
            // counts as "not 1" here; the same cast applies to every index-to-byte conversion in
            // this file.
            m_sMotorParamCfg.m_sProtectCfg.byLock1 = (byte)(comboBox_ProtectLock1.SelectedIndex);
            if (1 == m_sMotorParamCfg.m_sProtectCfg.byLock1)
            {
                HandleLockShow(true, false, false);
            }
            else
            {
                // Lock2 is read from the stored config, not from its box. Any nonzero stored
                // value, not only 1, keeps Lock3 disabled in this branch.
                if (0 == m_sMotorParamCfg.m_sProtectCfg.byLock2)
                {
                    HandleLockShow(false, false, false);
                }
                else
                {
                    HandleLockShow(true, false, false);
                }
            }
        }

        /// <summary>
        /// Mirrors the Lock1 handler with the roles swapped. Lock2 equal to 1 forces Lock3 to 0,
        /// and clearing it frees Lock3 only when the stored Lock1 is 0.
        /// </summary>
        private void comboBox_ProtectLock2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLock2 = (byte)(comboBox_ProtectLock2.SelectedIndex);
            if (1 == m_sMotorParamCfg.m_sProtectCfg.byLock2)
            { 
                 HandleLockShow(false, true, false); 
            }
            else
            {
                // Any nonzero stored Lock1, not only 1, keeps Lock3 disabled here.
                if(0 == m_sMotorParamCfg.m_sProtectCfg.byLock1)
                {
                   HandleLockShow(false, false, false); 
                }
                else
                {
                   HandleLockShow(false, true, false); 
                }
            }
        }

        /// <summary>
        /// Lock3 equal to 1 forces both Lock1 and Lock2 to 0 and disables them. Any other value
        /// re-enables all three boxes without looking at Lock1 or Lock2.
        /// </summary>
        private void comboBox_ProtectLock3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLock3 = (byte)(comboBox_ProtectLock3.SelectedIndex); 
            if (1 == m_sMotorParamCfg.m_sProtectCfg.byLock3)
            {
                HandleLockShow(false, false, true);
            }
            else
            {
                HandleLockShow(false, false, false);
            }
        }
        
        /// <summary>
        /// Enables all three lock boxes first, then applies the exclusions. If bLock1 or bLock2 is
        /// set, Lock3 is forced to index 0 and disabled. If bLock3 is set, Lock1 and Lock2 are
        /// forced to 0 and disabled. The return value is always 0.
        /// </summary>
        private int HandleLockShow(bool bLock1, bool bLock2, bool bLock3)
        {
            //默认可以选择任意一个选项
            comboBox_ProtectLock1.IsEnabled = true;
            comboBox_ProtectLock2.IsEnabled = true;
            comboBox_ProtectLock3.IsEnabled = true;

            if (bLock1 || bLock2)
            {
                // When the index actually changes, this assignment raises the Lock3 handler. That
                // handler stores 0 and calls back here with all flags false, which enables every
                // box. The IsEnabled = false on the next line therefore has to come after this
                // assignment, or the callback would undo it.
                comboBox_ProtectLock3.SelectedIndex = 0;
                comboBox_ProtectLock3.IsEnabled = false;
            }

            //刹车瞬间lock1/lock2都置0
            if (bLock3)
            {
                // Each index change here runs the Lock1 or Lock2 handler. That handler stores 0 in
                // the config and re-enables every box, so both boxes are disabled only after both
                // index changes.
                comboBox_ProtectLock1.SelectedIndex = 0;
                comboBox_ProtectLock2.SelectedIndex = 0;
                comboBox_ProtectLock1.IsEnabled = false;
                comboBox_ProtectLock2.IsEnabled = false;
            }

            return 0;
        }
        /// <summary>
        /// Stores only the selected index. Simple handlers like this keep m_sMotorParamCfg current,
        /// so UpdateUIDataToUserCfg sees the choice without a full ConverUIToParam pass.
        /// </summary>
        private void comboBox_LossPahaseEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = (byte)(comboBox_LossPahaseEn.SelectedIndex);
        }

        private void comboBox_LocdSetMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLockSetMode = (byte)(comboBox_LocdSetMode.SelectedIndex);
        }

        /// <summary>
        /// Stores the SPI debug index and immediately brings the FG boxes' enabled state in line
        /// with it.
        /// </summary>
        private void comboBox_SpiDebug_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = (byte)(comboBox_SpiDebug.SelectedIndex); 
            HandleSpiDebug(m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug);
        }
        
        /// <summary>
        /// A value of exactly 1 disables the FGRD, FGSet, FGMUL and FGDIV boxes. Any other value,
        /// including 255 from no selection, enables them. Only IsEnabled changes, so the boxes keep
        /// their indexes and ConverUIToParam still reads them. Returns 0.
        /// </summary>
        private int HandleSpiDebug(byte bySpiDebug)
        { 
            if (1== bySpiDebug)
            {
               comboBox_FGRD.IsEnabled = false;
               comboBox_FGSet.IsEnabled = false;
               comboBox_FGMUL.IsEnabled = false;
               comboBox_FGDIV.IsEnabled = false;
            }
            else
            {
                comboBox_FGRD.IsEnabled = true;
                comboBox_FGSet.IsEnabled = true;
                comboBox_FGMUL.IsEnabled = true;
                comboBox_FGDIV.IsEnabled = true;
            }
            return 0;
        }

        private void comboBox_MotorDir_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = (byte)(comboBox_MotorDir.SelectedIndex);
        }

        private void comboBox_FocDebug12_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = (byte)(comboBox_FocDebug12.SelectedIndex);
        }

        private void comboBox_FocDebug34_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = (byte)(comboBox_FocDebug34.SelectedIndex);
        }
        
        /// <summary>
        /// Copies m_sMotorParamCfg into commonConfigSetting, grouped by the same sub-structures
        /// that ConverUIToParam fills. Returns false without copying anything when either object is
        /// null, and true after the copy. Most fields transfer unchanged. The exceptions are:
        /// sample time, slave ID and UID1, written as two-digit hex strings; the speed control
        /// value, written as a decimal string; two fields that undo the +1 offset applied in
        /// ConverUIToParam; and the on/off enable flag, which is taken from the checkbox.
        /// </summary>
        private bool UpdateUIDataToUserCfg()
        {
            if(null == commonConfigSetting || null == m_sMotorParamCfg)
            {
                return false;
            }

            commonConfigSetting.m_byPolePairs = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu;
            commonConfigSetting.m_fRS = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu;
            commonConfigSetting.m_fLQ = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan;
            commonConfigSetting.m_fKe = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi;
            commonConfigSetting.m_fHwRSHunt = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu;
            commonConfigSetting.m_byHwAmpGain = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;


            commonConfigSetting.m_byFreqBase = m_sMotorParamCfg.m_sFocParamCfg.byFreqBase;
            commonConfigSetting.m_bySvpwm = m_sMotorParamCfg.m_sFocParamCfg.bySvpwm;
            commonConfigSetting.m_byDeadtimeEn = m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn;
            commonConfigSetting.m_byEbwMode = m_sMotorParamCfg.m_sFocParamCfg.byEbwMode;
            commonConfigSetting.m_wEbw = m_sMotorParamCfg.m_sFocParamCfg.wEbw;
            commonConfigSetting.m_byEkNum = m_sMotorParamCfg.m_sFocParamCfg.byEkNum;
            commonConfigSetting.m_fAtoBw = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw;
            commonConfigSetting.m_bySpdBw = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw;

            byte SampleTime = m_sMotorParamCfg.m_sFocParamCfg.bySampleTime;
            // Formats with a 0x prefix and two uppercase hex digits, e.g. 10 becomes "0x0A".
            // ConverUIToParam reads it back with Convert.ToByte(text, 16), which accepts that
            // prefix, so the value round-trips.
            string strValue = string.Format("0x{0:X2}", SampleTime); 
            commonConfigSetting.m_strSampleTime = strValue; 

            commonConfigSetting.m_byLeadAngleSet = m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet;

            commonConfigSetting.m_byIPDEn = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn;
            // The config holds the combo box index plus 1, so subtracting 1 restores the index.
            // For example, index 2 is stored as 3 and exported as 2. A stored 0 gives -1, which
            // wraps to 255 in the byte cast.
            commonConfigSetting.m_byIPDCurrentSet = (byte)(m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet - 1);
            commonConfigSetting.m_byIPDTestEn = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn;
            commonConfigSetting.m_wIPDAlignAngle = m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle;
            commonConfigSetting.m_byPreLocEn = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn;
            commonConfigSetting.m_byPreLocCurrent = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty;
            commonConfigSetting.m_byPreLocTime = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime;

            commonConfigSetting.m_fStartCurrent = m_sMotorParamCfg.m_sStartCfg.fStartCurrent;
            commonConfigSetting.m_byFocEfreqAccx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx;
            // Same offset as the IPD current set: the stored index+1 is exported as the plain
            // index, and a stored 0 wraps to 255.
            commonConfigSetting.m_byFocEfreqMinx = (byte)(m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx - 1);
            commonConfigSetting.m_byFocEfreqHoldx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx;
            commonConfigSetting.m_byCloSpeed = m_sMotorParamCfg.m_sStartCfg.byCloSpeed;
            commonConfigSetting.m_byStartDuty = m_sMotorParamCfg.m_sStartCfg.byStartDuty;
            commonConfigSetting.m_byStartDutyInc = m_sMotorParamCfg.m_sStartCfg.byStartDutyInc;

            commonConfigSetting.m_byControlMode = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            commonConfigSetting.m_fDqKp = m_sMotorParamCfg.m_sRunCfg.fDqKp;
            commonConfigSetting.m_fDqKi = m_sMotorParamCfg.m_sRunCfg.fDqKi;
            commonConfigSetting.m_byRamInc = m_sMotorParamCfg.m_sRunCfg.byRamInc;
            commonConfigSetting.m_fWKp = m_sMotorParamCfg.m_sRunCfg.fWKp;
            commonConfigSetting.m_fWKi = m_sMotorParamCfg.m_sRunCfg.fWKi;
            commonConfigSetting.m_byWoutMax = m_sMotorParamCfg.m_sRunCfg.byWoutMax;
            // All four min/max pairs are exported, although ConverUIToParam refreshes only the
            // pair that matches the control mode. The other pairs carry whatever values they held
            // before.
            commonConfigSetting.m_wMinSpeed = m_sMotorParamCfg.m_sRunCfg.wMinSpeed;
            commonConfigSetting.m_wMaxSpeed = m_sMotorParamCfg.m_sRunCfg.wMaxSpeed;
            commonConfigSetting.m_wLimitSpeed = m_sMotorParamCfg.m_sRunCfg.wLimitSpeed;

            commonConfigSetting.m_fMinCurrent = m_sMotorParamCfg.m_sRunCfg.fMinCurrent;
            commonConfigSetting.m_fMaxCurrent = m_sMotorParamCfg.m_sRunCfg.fMaxCurrent;
            commonConfigSetting.m_wMinDuty = m_sMotorParamCfg.m_sRunCfg.wMinDuty;
            commonConfigSetting.m_wMaxDuty = m_sMotorParamCfg.m_sRunCfg.wMaxDuty;
            commonConfigSetting.m_fMinWindCurrent = m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent;
            commonConfigSetting.m_fMaxWindCurrent = m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent;

            commonConfigSetting.m_byIsdEn = m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn;
            commonConfigSetting.m_byIsdBrakeEn = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn;
            commonConfigSetting.m_byIsdBrakeMode = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode;
            commonConfigSetting.m_byIsdStaTime = m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime;
            commonConfigSetting.m_byRevBrakeSpeed = m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed;
            commonConfigSetting.m_byBrakeTime = m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime;

            commonConfigSetting.m_bySpdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
            commonConfigSetting.m_byPwmOffMode = m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode;
            commonConfigSetting.m_byPwmOffThr = m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr;
            commonConfigSetting.m_byFgRd = m_sMotorParamCfg.m_sOhterCfg.byFgRd;
            commonConfigSetting.m_byFgSet = m_sMotorParamCfg.m_sOhterCfg.byFgSet;
            commonConfigSetting.m_byFgMul = m_sMotorParamCfg.m_sOhterCfg.byFgMul;
            commonConfigSetting.m_byFgDiv = m_sMotorParamCfg.m_sOhterCfg.byFgDiv;
            commonConfigSetting.m_byPwmOnMax = m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax;
            commonConfigSetting.m_byPwmRevEn = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;

            commonConfigSetting.byFaultRecovTimes = m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes;
            commonConfigSetting.byLock0 = m_sMotorParamCfg.m_sProtectCfg.byLock0;
            commonConfigSetting.byLock1 = m_sMotorParamCfg.m_sProtectCfg.byLock1;
            commonConfigSetting.byLock2 = m_sMotorParamCfg.m_sProtectCfg.byLock2;
            commonConfigSetting.byLock3 = m_sMotorParamCfg.m_sProtectCfg.byLock3;
            commonConfigSetting.byLossPhaseEn = m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn;
            commonConfigSetting.byLockSetMode = m_sMotorParamCfg.m_sProtectCfg.byLockSetMode;
            commonConfigSetting.wLockFlux = m_sMotorParamCfg.m_sProtectCfg.wLockFlux;
            commonConfigSetting.wLockMinSpeed = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed;
            commonConfigSetting.wLocMaxSpeed = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed;
            commonConfigSetting.m_byLockCoeffSet = m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet;
            commonConfigSetting.fLpLowCurrent = m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent;
            commonConfigSetting.fLpNorhCurrent = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent;
            commonConfigSetting.m_byVolatageRevTime = m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime;
           

            commonConfigSetting.m_bySlpEn = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn;
            commonConfigSetting.m_byPullUpEn = m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn;

            // Slave ID and UID1 use the same "0x" two-digit hex format as the sample time, so they
            // parse back the same way.
            byte SlaveId = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            strValue = string.Format("0x{0:X2}", SlaveId);
            commonConfigSetting.m_strSlaveId = strValue;

            byte UID1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            strValue = string.Format("0x{0:X2}", UID1);
            commonConfigSetting.m_strUID1 = strValue;

            // Unlike the hex fields, the speed control value is written as plain decimal, e.g. 200
            // becomes "200", which matches the base-10 parse in ConverUIToParam.
            commonConfigSetting.m_strSpdCtrl = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl.ToString();

            commonConfigSetting.m_bySpiDebug = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug;
            commonConfigSetting.m_byMotorDir = m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir;
            commonConfigSetting.m_byFDS0 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0;
            commonConfigSetting.m_byFDS1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1;

            commonConfigSetting.m_byAdcRefVoltage = m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage;
            commonConfigSetting.m_bySpcPiSatEn = m_sMotorParamCfg.m_eSpecialRegCfg.byPiSatEn;
            commonConfigSetting.m_bySpcCpCkSel = m_sMotorParamCfg.m_eSpecialRegCfg.byCpCkSel;
            commonConfigSetting.m_byIsdDrvM = m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM;
            commonConfigSetting.m_byCloseLoopDis = m_sMotorParamCfg.m_eSpecialRegCfg.byCloseLoopDis;
            commonConfigSetting.m_byOutpuFixed = m_sMotorParamCfg.m_eSpecialRegCfg.byOutpuFixed;
            commonConfigSetting.m_byOmegaFixed = m_sMotorParamCfg.m_eSpecialRegCfg.byOmegaFixed;
            commonConfigSetting.m_byOpenLoopDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOpenLoopDis;
            commonConfigSetting.m_byCuovDis = m_sMotorParamCfg.m_eSpecialRegCfg.byCuovDis;
            commonConfigSetting.m_byUvolDis = m_sMotorParamCfg.m_eSpecialRegCfg.byUvolDis;
            commonConfigSetting.m_byOvolDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOvolDis;
            commonConfigSetting.m_byTsdDis = m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis;
            commonConfigSetting.m_byWkBtEn = m_sMotorParamCfg.m_eSpecialRegCfg.byWkBtEn;

            // On/off test values are exported even when the new on/off test is not enabled. In
            // that case they hold whatever was last read. The enable flag saved is the new on/off
            // test box's; the page-4 test is not saved.
            commonConfigSetting.m_byOnoffTestEn = checkBox_EnNewOnOffTest.IsChecked == true ? cst_Enable : cst_Disable;
            commonConfigSetting.m_byStartOnOffDuty = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
            commonConfigSetting.m_byStartDurationTime = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration;
            commonConfigSetting.m_byStopDuty = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
            commonConfigSetting.m_byStopDurationTime = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration;
            commonConfigSetting.m_wTotalCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;

            return true;
        }


        /// <summary>
        /// Reads the window's controls into m_sMotorParamCfg and returns false only when that
        /// object is null. Combo boxes contribute their SelectedIndex cast to byte; text boxes are
        /// parsed. A malformed or out-of-range entry throws from Parse or Convert and ends the
        /// method. Fields assigned before the failing one keep their new values and the rest stay
        /// unchanged, so callers must handle the exception. float.Parse follows the current
        /// culture's decimal separator.
        /// </summary>
        private bool ConverUIToParam()
        {
            if (null == m_sMotorParamCfg)
            {
                return false; 
            }

            // Byte.Parse accepts 0 to 255 only; for example, "300" throws OverflowException. The
            // UInt16.Parse calls below allow up to 65535.
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = Byte.Parse(textBox_JiDuiShu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan = float.Parse(textBox_DianGan.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu = float.Parse(textBox_DianZu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi = float.Parse(textBox_FanDianDongShi.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu = float.Parse(textBox_CaiYandDianZu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = (byte)(comboBox_FanDaBeiShu.SelectedIndex);


            m_sMotorParamCfg.m_sFocParamCfg.byFreqBase = (byte)(comboBox_FreqBase.SelectedIndex);
            m_sMotorParamCfg.m_sFocParamCfg.bySvpwm = (byte)(comboBox_SVPWM.SelectedIndex);
            m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn = (byte)(comboBox_DeadTimeEn.SelectedIndex); 
            m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = (byte)(comboBox_EBWMode.SelectedIndex);
            m_sMotorParamCfg.m_sFocParamCfg.wEbw = UInt16.Parse(textBox_EBw.Text);
            m_sMotorParamCfg.m_sFocParamCfg.byEkNum = (byte)(comboBox_EKNum.SelectedIndex);

            m_sMotorParamCfg.m_sFocParamCfg.fAtoBw = float.Parse(textBox_AtoBw.Text); 
            m_sMotorParamCfg.m_sFocParamCfg.bySpdBw = Byte.Parse(textBox_SPDBw.Text);
            string strValue = textBox_SampleTime.Text;
            // Parsed as hexadecimal, with or without a 0x prefix. For example, "0A" and "0x0A"
            // both give 10, and a value above FF throws.
            byte bValue = System.Convert.ToByte(strValue, 16);
            m_sMotorParamCfg.m_sFocParamCfg.bySampleTime = bValue;
            m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet = (byte)(comboBoxl_LeadAngleSet.SelectedIndex);
            

            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn = (byte)(comboBox_IPDEn.SelectedIndex);
            // Stored as index plus 1, so the first entry becomes 1. UpdateUIDataToUserCfg
            // subtracts the 1 again.
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet = (byte)(comboBox_IPDCurrentSet.SelectedIndex + 1);
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn = (byte)(comboBox_IPDTestEn.SelectedIndex);
            m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle = UInt16.Parse(textBox_IPDAlignAngle.Text);
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn = (byte)(comboBox_PreLocationEn.SelectedIndex);
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = (byte)(comboBox_PreCurrent.SelectedIndex);
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = (byte)(comboBox_PreLocTime.SelectedIndex);


            m_sMotorParamCfg.m_sStartCfg.fStartCurrent =float.Parse(textBox_StartupCurrent.Text); 
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx = (byte)(comboBox_FocEfreqHold.SelectedIndex); 
            // Same index-plus-1 storage as the IPD current set.
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx = (byte)(comboBox_FocDfreqMin.SelectedIndex + 1); 
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx = byte.Parse(textBox__FocEfreqAccx.Text); 
            m_sMotorParamCfg.m_sStartCfg.byCloSpeed = (byte)(comboBox_CloSpeed.SelectedIndex);
            m_sMotorParamCfg.m_sStartCfg.byStartDutyInc = (byte)(comboBox_StartDutyInc.SelectedIndex);
            m_sMotorParamCfg.m_sStartCfg.byStartDuty = (byte)(comboBox_StartDuty.SelectedIndex); 


            m_sMotorParamCfg.m_sRunCfg.byControlMode = (byte)(comboBox_ControlMode.SelectedIndex); 
            m_sMotorParamCfg.m_sRunCfg.fDqKp = float.Parse(textBox_DQKP.Text); 
            m_sMotorParamCfg.m_sRunCfg.fDqKi = float.Parse(textBox_DQKI.Text); 
            m_sMotorParamCfg.m_sRunCfg.fWKp = float.Parse(textBox_Wkp.Text); 
            m_sMotorParamCfg.m_sRunCfg.fWKi = float.Parse(textBox_Wki.Text); 
            m_sMotorParamCfg.m_sRunCfg.byRamInc = Byte.Parse(textBox_RampInc.Text); 
            m_sMotorParamCfg.m_sRunCfg.byWoutMax = (byte)(comboBox_WoutMax.SelectedIndex);

            //4种控制方式
            if (Voltage_LOOP == m_sMotorParamCfg.m_sRunCfg.byControlMode) //开环
            {
                // The min and max text boxes are shared by the four control modes, and the mode
                // just read decides which pair of fields receives them. Voltage_LOOP stores them
                // as 16-bit duty, Current_LOOP as float current, and Speed_LOOP as 16-bit speed.
                // Any other value, including 255 from no selection, stores them as float wind
                // current. Pairs for the other modes are left as they were.
                m_sMotorParamCfg.m_sRunCfg.wMinDuty = UInt16.Parse(textBox_MinSpeed.Text);
                m_sMotorParamCfg.m_sRunCfg.wMaxDuty = UInt16.Parse(textBox_MaxSpeed.Text);
            }
            else if(Current_LOOP == m_sMotorParamCfg.m_sRunCfg.byControlMode)  //速度电流环
            {
                m_sMotorParamCfg.m_sRunCfg.fMinCurrent = float.Parse(textBox_MinSpeed.Text);
                m_sMotorParamCfg.m_sRunCfg.fMaxCurrent = float.Parse(textBox_MaxSpeed.Text);
            }
            else if(Speed_LOOP == m_sMotorParamCfg.m_sRunCfg.byControlMode) //速度环
            {
                m_sMotorParamCfg.m_sRunCfg.wMinSpeed = UInt16.Parse(textBox_MinSpeed.Text);
                m_sMotorParamCfg.m_sRunCfg.wMaxSpeed = UInt16.Parse(textBox_MaxSpeed.Text);
            }
            else  //直接电流环
            {
                m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent = float.Parse(textBox_MinSpeed.Text);
                m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent = float.Parse(textBox_MaxSpeed.Text);
            }

            // The limit speed is read in every mode, separately from the shared min/max boxes.
            m_sMotorParamCfg.m_sRunCfg.wLimitSpeed = UInt16.Parse(textBox_LimitSpeed.Text);


            m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn = (byte)(comboBox_ISDEn.SelectedIndex);
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode = (byte)(comboBox_ISDBrakeMode.SelectedIndex);
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn = (byte)(comboBox_ISDBrakeEn.SelectedIndex);
            m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime = (byte)(comboBox_BrakeTime.SelectedIndex);
            m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = (byte)(comboBox_RevBrakeSpeed.SelectedIndex);
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime = (byte)(comboBox_ISDStaTime.SelectedIndex);


            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = (byte)(comboBox_SpdCtrlMD.SelectedIndex);
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode = (byte)(comboBox_PwmOffMode.SelectedIndex);
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr = byte.Parse(textBox_PwmOffThr.Text);
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = (byte)(comboBox_FGMUL.SelectedIndex);
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = (byte)(comboBox_FGDIV.SelectedIndex); 
            m_sMotorParamCfg.m_sOhterCfg.byFgSet = (byte)(comboBox_FGSet.SelectedIndex); 
            m_sMotorParamCfg.m_sOhterCfg.byFgRd = (byte)(comboBox_FGRD.SelectedIndex); 
            m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = (byte)(comboBox_PWMRevEN.SelectedIndex);
            m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax = (byte)(comboBox_PWMOnMAX.SelectedIndex);


            // The lock indexes are taken straight from their boxes, overwriting whatever the lock
            // handlers stored.
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = (byte)(comboBox_FaultRestoreTimes.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.byLock0 = (byte)(comboBox_ProtectLock0.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.byLock1 = (byte)(comboBox_ProtectLock1.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.byLock2 = (byte)(comboBox_ProtectLock2.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.byLock3 = (byte)(comboBox_ProtectLock3.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = (byte)(comboBox_LossPahaseEn.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.wLockFlux = UInt16.Parse(textBox_LockFlux.Text);
            m_sMotorParamCfg.m_sProtectCfg.byLockSetMode = (byte)(comboBox_LocdSetMode.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed = UInt16.Parse(textBox_LockMinSpeed.Text);
            m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed = UInt16.Parse(textBox_LockMaxSpeed.Text);
            m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet = (byte)(comboBox_LockCoeffSet.SelectedIndex);
            m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent = float.Parse(textBox_LPLowCur.Text);
            m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent = float.Parse(textBox_LPNorhCur.Text);
            m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime = (byte)(comboBox_VoltageRecovery.SelectedIndex);


            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn = (byte)(comboBox_SlpEn.SelectedIndex);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn = (byte)(comboBox_PullupEn.SelectedIndex);

            // Hex parse like the sample time, so the "0x" form written by UpdateUIDataToUserCfg is
            // accepted.
            byte SlaveId = Convert.ToByte(textBox_SlvID.Text, 16);  
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = SlaveId; 

            byte UID1 = Convert.ToByte(textBox_UID1.Text, 16);  
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = UID1; 

            // Convert.ToByte with base 10 limits the value to 0..255 before it is widened to
            // UInt16. Narrowing it back to byte therefore never changes it.
            UInt16 SpdCtrl = Convert.ToByte(textBox_SpdCtrl.Text, 10);  
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = (byte)SpdCtrl; 

            // These four are also written by their selection handlers. Rereading them here keeps
            // the config aligned with the boxes after a full pass.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = (byte)(comboBox_SpiDebug.SelectedIndex); 
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = (byte)(comboBox_MotorDir.SelectedIndex); 
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = (byte)(comboBox_FocDebug12.SelectedIndex); 
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = (byte)(comboBox_FocDebug34.SelectedIndex);

            //new onoff test cfg
            if (true == checkBox_EnNewOnOffTest.IsChecked)
            {
                // The on/off values are read only when the box is checked. IsChecked is a nullable
                // bool, so an indeterminate state counts as unchecked and leaves the previous
                // values in place. Each byte field uses a base-10 conversion limited to 0..255.
                string strTmpValue = textBox_StartDuty.Text;
                byte btValue = Convert.ToByte(strTmpValue, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = btValue;

                strTmpValue = textBox_StartDurationTime.Text;
                btValue = Convert.ToByte(strTmpValue, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = btValue;

                strTmpValue = textBox_StopDuty.Text;
                btValue = Convert.ToByte(strTmpValue, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = btValue;

                strTmpValue = textBox_StopDurationTime.Text;
                btValue = Convert.ToByte(strTmpValue, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = btValue;

                strTmpValue = textBox_TotalOnOffCnt.Text;
                // The total count is the only 16-bit on/off value, so it accepts up to 65535.
                UInt16 usValue = Convert.ToUInt16(strTmpValue, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = usValue;
            }

            // Reaching this point means every parse above succeeded and all read fields were
            // updated.
            return true;
        }

    }


}
