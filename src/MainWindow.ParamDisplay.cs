/*
 * Fills the motor-parameter page of the main window from the shared m_sMotorParamCfg structure,
 * then refreshes the status boxes from the window's status fields. HandleParamDisplay does most of
 * the work. For each setting it either writes a number into a text box, or fills a combo box with
 * strings looked up by resource key and selects the entry whose position equals the stored byte.
 * There are two entry points, and each sets m_byIsUserCfgLoaded before calling HandleParamDisplay
 * and InitStatusReg. UpdateUserConfigToUI sets it to 1. LoadDefaultConfig sets it to 0, calls
 * Init2DefaultConfig first, and calls ConverUIToParam last.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using ZedGraph;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Copies the groups of m_sMotorParamCfg into controls in this order: hardware, FOC,
        /// IPD/align, start, run, wind/ISD, other, protection, user status and on/off test. It
        /// reads m_byIsUserCfgLoaded to choose the mode for the speed base and the control-mode
        /// view, so callers must set that flag first. iRetValue is never changed, so the method
        /// always returns 0.
        /// </summary>
        int HandleParamDisplay()
        {
            int iRetValue = 0;
    
            // Plain numeric fields use the default ToString, which follows the current culture.
            // Floats such as fDianZu therefore show only the digits they need and use the
            // culture's decimal separator.
            textBox_JiDuiShu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu.ToString();
            textBox_DianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu.ToString();
            // "F05" fixes five decimal places, so an inductance of 0.0012 shows as 0.00120 and a
            // value of 0.000004 rounds to 0.00000.
            textBox_DianGan.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan.ToString("F05");
            textBox_FanDianDongShi.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi.ToString();
            textBox_CaiYandDianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu.ToString();
            // FindResource throws if a key is not found, and the cast expects each resource to be
            // a string. The order of the Add calls defines the meaning of the stored code:
            // byFanDaBeiShu 0 selects the FanDaBeiShu1 text and 3 selects FanDaBeiShu4.
            comboBox_FanDaBeiShu.Items.Add((string)FindResource("FanDaBeiShu1"));
            comboBox_FanDaBeiShu.Items.Add((string)FindResource("FanDaBeiShu2"));
            comboBox_FanDaBeiShu.Items.Add((string)FindResource("FanDaBeiShu3"));
            comboBox_FanDaBeiShu.Items.Add((string)FindResource("FanDaBeiShu4"));
            comboBox_FanDaBeiShu.SelectedIndex = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;
            //end MotorSpec Info
            //FOC Freq Configuration
            for(int i=0;i<16;i++)
            {
                // Keys are built by appending the loop index, giving Cfg_FocFreqBase0 through
                // Cfg_FocFreqBase15. A stored byFreqBase of 5 therefore selects the text of
                // Cfg_FocFreqBase5, and valid codes run from 0 to 15.
                String ComboxStr = "Cfg_FocFreqBase" + i;
                comboBox_FreqBase.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_FreqBase.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.byFreqBase;
            // The speed base is derived rather than stored. GetSpeedBase gets true only when
            // m_byIsUserCfgLoaded is 0, which LoadDefaultConfig sets before calling this method. It
            // gets false after UpdateUserConfigToUI has set the flag to 1.
            uint SpeedBaseVal;
            bool bIsUI = false;
            SpeedBaseVal = 0;
            if(0 == m_byIsUserCfgLoaded)
                bIsUI = true;
            SpeedBaseVal = GetSpeedBase(bIsUI);
            textBox_SpeedBase.Text = SpeedBaseVal.ToString();
            // The SVPWM and dead-time enable lists have two entries each, so only codes 0 and 1
            // have a matching item.
            comboBox_SVPWM.Items.Add((string)FindResource("Cfg_FocSvpwm0"));
            comboBox_SVPWM.Items.Add((string)FindResource("Cfg_FocSvpwm1"));
            comboBox_SVPWM.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.bySvpwm;
            comboBox_DeadTimeEn.Items.Add((string)FindResource("Cfg_FocDeadTimeEn0"));
            comboBox_DeadTimeEn.Items.Add((string)FindResource("Cfg_FocDeadTimeEn1"));
            comboBox_DeadTimeEn.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn;
            // wEbw and bySpdBw are integers and fAtoBw is a float. All three are shown as plain
            // text for the user to edit.
            textBox_EBw.Text = m_sMotorParamCfg.m_sFocParamCfg.wEbw.ToString();
            textBox_AtoBw.Text = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw.ToString();
            textBox_SPDBw.Text = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw.ToString();
            // Three EBW mode entries and four EK entries follow, so byEbwMode runs from 0 to 2 and
            // byEkNum from 0 to 3.
            comboBox_EBWMode.Items.Add((string)FindResource("Cfg_FocEbwMode0"));
            comboBox_EBWMode.Items.Add((string)FindResource("Cfg_FocEbmMode1"));
            comboBox_EBWMode.Items.Add((string)FindResource("Cfg_FocEbmMode2"));
            comboBox_EBWMode.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.byEbwMode;
            comboBox_EKNum.Items.Add((string)FindResource("Cfg_FocEknum0"));
            comboBox_EKNum.Items.Add((string)FindResource("Cfg_FocEknum1"));
            comboBox_EKNum.Items.Add((string)FindResource("Cfg_FocEknum2"));
            comboBox_EKNum.Items.Add((string)FindResource("Cfg_FocEknum3"));
            comboBox_EKNum.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.byEkNum;
            byte SampleTime;
            string SampleStr;
            SampleTime = m_sMotorParamCfg.m_sFocParamCfg.bySampleTime;
            // X2 pads to two upper-case hex digits, so a sample time of 10 shows as 0x0A and 255
            // as 0xFF.
            SampleStr = string.Format("0x{0:X2}", SampleTime);
            textBox_SampleTime.Text = SampleStr;
            for (int i = 0; i < 8; i++)
            {
                // Eight lead-angle entries with keys ending in 0 to 7, so byLeadAngleSet must stay
                // between 0 and 7 to match an item.
                String ComboxStr = "Cfg_FocLeadAngleSet" + i;
                comboBoxl_LeadAngleSet.Items.Add((String)FindResource(ComboxStr));
            }
            comboBoxl_LeadAngleSet.SelectedIndex = m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet;
            //end-foc

            //Align IPD
            comboBox_IPDEn.Items.Add((string)FindResource("Cfg_AlignIPDEN0"));
            comboBox_IPDEn.Items.Add((string)FindResource("Cfg_AlignIPDEN1"));
            comboBox_IPDEn.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn;
            // Fifteen entries with keys ending in 0 to 14, so a byIPDCurrentSet of 14 is the last
            // position with an item.
            for (int i = 0; i < 15; i++)
            {
                String ComboxStr = "Cfg_AlignIPDCurrentSet" + i;
                comboBox_IPDCurrentSet.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_IPDCurrentSet.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet;
            // The IPD test enable box reuses the two IPD enable keys, so both boxes list the same
            // texts and codes.
            comboBox_IPDTestEn.Items.Add((string)FindResource("Cfg_AlignIPDEN0"));
            comboBox_IPDTestEn.Items.Add((string)FindResource("Cfg_AlignIPDEN1"));
            comboBox_IPDTestEn.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn;
            textBox_IPDAlignAngle.Text = m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle.ToString();
            // Pre-location enable, time and current lists are filled in turn. The current box is
            // driven by byAlignDuty, not by a field named after current.
            comboBox_PreLocationEn.Items.Add((string)FindResource("Cfg_AlignEn0"));
            comboBox_PreLocationEn.Items.Add((string)FindResource("Cfg_AlignEn1"));
            comboBox_PreLocationEn.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn;
            comboBox_PreLocTime.Items.Add((string)FindResource("Cfg_AlignTime0"));
            comboBox_PreLocTime.Items.Add((string)FindResource("Cfg_AlignTime1"));
            comboBox_PreLocTime.Items.Add((string)FindResource("Cfg_AlignTime2"));
            comboBox_PreLocTime.Items.Add((string)FindResource("Cfg_AlignTIme3"));
            comboBox_PreLocTime.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime;
            comboBox_PreCurrent.Items.Add((string)FindResource("Cfg_AlignCurrent0"));
            comboBox_PreCurrent.Items.Add((string)FindResource("Cfg_AlignCurrent1"));
            comboBox_PreCurrent.Items.Add((string)FindResource("Cfg_AlignCurrent2"));
            comboBox_PreCurrent.Items.Add((string)FindResource("Cfg_AlignCurrent3"));
            comboBox_PreCurrent.SelectedIndex = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty;
            //end--AlignIPD

            //Start(EFreq)
            textBox_StartupCurrent.Text = m_sMotorParamCfg.m_sStartCfg.fStartCurrent.ToString();
            // The acceleration byte is shown in decimal text, while the minimum frequency that
            // follows is picked from a fifteen-entry list, codes 0 to 14.
            textBox__FocEfreqAccx.Text = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx.ToString();
            for (int i = 0; i < 15; i++)
            {
                String ComboxStr = "Cfg_FocEfreqMinx" + i;
                comboBox_FocDfreqMin.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_FocDfreqMin.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx;
            comboBox_FocEfreqHold.Items.Add((string)FindResource("Cfg_FocEfreqHoldx0"));
            comboBox_FocEfreqHold.Items.Add((string)FindResource("Cfg_FocEfreqHoldx1"));
            comboBox_FocEfreqHold.Items.Add((string)FindResource("Cfg_FocEfreqHoldx2"));
            comboBox_FocEfreqHold.Items.Add((string)FindResource("Cfg_FocEfreqHoldx3"));
            comboBox_FocEfreqHold.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx;
            comboBox_CloSpeed.Items.Add((string)FindResource("Cfg_CloSpeed0"));
            comboBox_CloSpeed.Items.Add((string)FindResource("Cfg_CloSpeed1"));
            comboBox_CloSpeed.Items.Add((string)FindResource("Cfg_CloSpeed2"));
            comboBox_CloSpeed.Items.Add((string)FindResource("Cfg_CloSpeed3"));
            comboBox_CloSpeed.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byCloSpeed;
            // Start duty has eight entries (codes 0 to 7) and start duty increment has seven
            // (codes 0 to 6), each keyed by appending the loop index.
            for (int i = 0; i < 8; i++)
            {
                String ComboxStr = "Cfg_StartDuty" + i;
                comboBox_StartDuty.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_StartDuty.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byStartDuty;
            for (int i = 0; i < 7; i++)
            {
                String ComboxStr = "Cfg_StartDutyInc" + i;
                comboBox_StartDutyInc.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_StartDutyInc.SelectedIndex = m_sMotorParamCfg.m_sStartCfg.byStartDutyInc;
            //end-start(EFreq)

            //conrol mode(run in loop mode)
            comboBox_ControlMode.Items.Add((string)FindResource("Cfg_RunControlMode0"));
            comboBox_ControlMode.Items.Add((string)FindResource("Cfg_RunControlMode1"));
            comboBox_ControlMode.Items.Add((string)FindResource("Cfg_RunControlMode2"));
            comboBox_ControlMode.Items.Add((string)FindResource("Cfg_RunControlMode3"));
            comboBox_ControlMode.SelectedIndex = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            // The loop gains and ramp increment are written as plain text. Floats such as fDqKp
            // keep the default formatting described above.
            textBox_DQKP.Text = m_sMotorParamCfg.m_sRunCfg.fDqKp.ToString();
            textBox_DQKI.Text = m_sMotorParamCfg.m_sRunCfg.fDqKi.ToString();
            textBox_RampInc.Text = m_sMotorParamCfg.m_sRunCfg.byRamInc.ToString();
            textBox_Wkp.Text = m_sMotorParamCfg.m_sRunCfg.fWKp.ToString();
            textBox_Wki.Text = m_sMotorParamCfg.m_sRunCfg.fWKi.ToString();
            // Sixteen WOUT maximum entries, codes 0 to 15.
            for (int i = 0; i < 16; i++)
            {
                String ComboxStr = "Cfg_RunWoutMax" + i;
                comboBox_WoutMax.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_WoutMax.SelectedIndex = m_sMotorParamCfg.m_sRunCfg.byWoutMax;

            // The control mode passed on is the stored byte, not the combo box's index.
            // HandleControlModeShow gets true only while the defaults are shown (flag 0), the same
            // rule as the speed-base call above.
            byte ControlMode;
            bool bIsUIMode = false;
            ControlMode = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            if (0 == m_byIsUserCfgLoaded)
                bIsUIMode = true;
            HandleControlModeShow(ControlMode, bIsUIMode);

            textBox_LimitSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wLimitSpeed.ToString();
            //end--conrol mode(run in loop mode)

            //Wind-ISD start//
            comboBox_ISDEn.Items.Add((string)FindResource("Cfg_WindIsdEn0"));
            comboBox_ISDEn.Items.Add((string)FindResource("Cfg_WindIsdEn1"));
            comboBox_ISDEn.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn;
            comboBox_ISDBrakeEn.Items.Add((string)FindResource("Cfg_WindIsdBrakeEn0"));
            comboBox_ISDBrakeEn.Items.Add((string)FindResource("Cfg_WindIsdBrakeEn1"));
            comboBox_ISDBrakeEn.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn;
            comboBox_ISDBrakeMode.Items.Add((string)FindResource("Cfg_WindIsdBrakeMode0"));
            comboBox_ISDBrakeMode.Items.Add((string)FindResource("Cfg_WindIsdBrakeMode1"));
            comboBox_ISDBrakeMode.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode;
            comboBox_ISDStaTime.Items.Add((string)FindResource("Cfg_WindIsdStaTime0"));
            comboBox_ISDStaTime.Items.Add((string)FindResource("Cfg_WindIsdStaTime1"));
            comboBox_ISDStaTime.Items.Add((string)FindResource("Cfg_WindIsdStaTime2"));
            comboBox_ISDStaTime.Items.Add((string)FindResource("Cfg_WindIsdStaTime3"));
            comboBox_ISDStaTime.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime;
            comboBox_RevBrakeSpeed.Items.Add((string)FindResource("Cfg_WindRevBrakeSpeed0"));
            comboBox_RevBrakeSpeed.Items.Add((string)FindResource("Cfg_WindRevBrakeSpeed1"));
            comboBox_RevBrakeSpeed.Items.Add((string)FindResource("Cfg_WindRevBrakeSpeed2"));
            comboBox_RevBrakeSpeed.Items.Add((string)FindResource("Cfg_WindRevBrakeSpeed3"));
            comboBox_RevBrakeSpeed.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed;
            comboBox_BrakeTime.Items.Add((string)FindResource("Cfg_WindBrakeTime0"));
            comboBox_BrakeTime.Items.Add((string)FindResource("Cfg_WindBrakeTime1"));
            comboBox_BrakeTime.Items.Add((string)FindResource("Cfg_WindBrakeTime2"));
            comboBox_BrakeTime.Items.Add((string)FindResource("Cfg_WindBrakeTime3"));
            comboBox_BrakeTime.SelectedIndex = m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime;
            //end--Wind-ISD start//
          
            //other-config
            comboBox_SpdCtrlMD.Items.Add((string)FindResource("Cfg_OtherSpdCtrlMD0"));
            comboBox_SpdCtrlMD.Items.Add((string)FindResource("Cfg_OtherSpdCtrlMD1"));
            comboBox_SpdCtrlMD.Items.Add((string)FindResource("Cfg_OtherSpdCtrlMD2"));
            comboBox_SpdCtrlMD.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
            comboBox_PwmOffMode.Items.Add((string)FindResource("Cfg_OhterPwmOffMode0"));
            comboBox_PwmOffMode.Items.Add((string)FindResource("Cfg_OtherPwmOffMode1"));
            comboBox_PwmOffMode.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode;
            textBox_PwmOffThr.Text = m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr.ToString();
            comboBox_FGRD.Items.Add((string)FindResource("Cfg_OtherFGRD0"));
            comboBox_FGRD.Items.Add((string)FindResource("Cfg_OtherFGRD1"));
            comboBox_FGRD.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgRd;
            comboBox_FGSet.Items.Add((string)FindResource("Cfg_OtherFGSet0"));
            comboBox_FGSet.Items.Add((string)FindResource("Cfg_OtherFGSet1"));
            comboBox_FGSet.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgSet;
            // FG multiplier and divider each have four entries keyed 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                String ComboxStr = "Cfg_OtherFGMul" + i;
                comboBox_FGMUL.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_FGMUL.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgMul;
            for (int i = 0; i < 4; i++)
            {
                String ComboxStr = "Cfg_OtherFGDiv" + i;
                comboBox_FGDIV.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_FGDIV.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byFgDiv;
            comboBox_PWMOnMAX.Items.Add((string)FindResource("Cfg_OtherPWMOnMAX0"));
            comboBox_PWMOnMAX.Items.Add((string)FindResource("Cfg_OtherPWMOnMAX1"));
            comboBox_PWMOnMAX.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax;
            comboBox_PWMRevEN.Items.Add((string)FindResource("Cfg_OtherPWMRevEN0"));
            comboBox_PWMRevEN.Items.Add((string)FindResource("Cfg_OtherPWMRevEN1"));
            comboBox_PWMRevEN.SelectedIndex = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;
            //end--other-config

            //Protection Configuration
            comboBox_FaultRestoreTimes.Items.Add((string)FindResource("Cfg_PtFaultRestoreTimes0"));
            comboBox_FaultRestoreTimes.Items.Add((string)FindResource("Cfg_PtFaultRestoreTimes1"));
            comboBox_FaultRestoreTimes.Items.Add((string)FindResource("Cfg_PtFaultRestoreTimes2"));
            comboBox_FaultRestoreTimes.Items.Add((string)FindResource("Cfg_PtFaultRestoreTimes3"));
            comboBox_FaultRestoreTimes.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes;
            comboBox_ProtectLock0.Items.Add((string)FindResource("Cfg_PtFaultLock00"));
            comboBox_ProtectLock0.Items.Add((string)FindResource("Cfg_PtFaultLock01"));
            comboBox_ProtectLock0.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLock0;
            comboBox_ProtectLock1.Items.Add((string)FindResource("Cfg_PtFaultLock10"));
            comboBox_ProtectLock1.Items.Add((string)FindResource("Cfg_PtFaultLock11"));
            comboBox_ProtectLock1.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLock1;
            comboBox_ProtectLock2.Items.Add((string)FindResource("Cfg_PtFaultLock20"));
            comboBox_ProtectLock2.Items.Add((string)FindResource("Cfg_PtFaultLock21"));
            comboBox_ProtectLock2.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLock2;
            comboBox_ProtectLock3.Items.Add((string)FindResource("Cfg_PtFaultLock30"));
            comboBox_ProtectLock3.Items.Add((string)FindResource("Cfg_PtFaultLock31"));
            comboBox_ProtectLock3.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLock3;
            // The three flags come from the Lock1, Lock2 and Lock3 boxes just set, and Lock0 takes
            // no part. Position 1 turns a flag on, so byLock2 = 1 with the other bytes at 0 calls
            // HandleLockShow(false, true, false).
            bool bIsLockShow0 = false, bIsLockShow1 = false, bIsLockShow2 = false;
            if (1 == comboBox_ProtectLock1.SelectedIndex)
                bIsLockShow0 = true;
            if (1 == comboBox_ProtectLock2.SelectedIndex)
                bIsLockShow1 = true;
            if (1 == comboBox_ProtectLock3.SelectedIndex)
                bIsLockShow2 = true;
            HandleLockShow(bIsLockShow0, bIsLockShow1, bIsLockShow2);
            comboBox_LossPahaseEn.Items.Add((string)FindResource("Cfg_PtLossPhaseeEn0"));
            comboBox_LossPahaseEn.Items.Add((string)FindResource("Cfg_PtLossPhaseeEn1"));
            comboBox_LossPahaseEn.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn;
            comboBox_LocdSetMode.Items.Add((string)FindResource("Cfg_PtLockSetMode0"));
            comboBox_LocdSetMode.Items.Add((string)FindResource("Cfg_PtLockSetMode1"));
            comboBox_LocdSetMode.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLockSetMode;
            // Lock flux and the minimum and maximum lock speeds are integers shown in decimal.
            textBox_LockFlux.Text = m_sMotorParamCfg.m_sProtectCfg.wLockFlux.ToString();
            textBox_LockMinSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed.ToString();
            textBox_LockMaxSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed.ToString();
            // Sixteen lock-coefficient entries, codes 0 to 15.
            for (int i = 0; i < 16; i++)
            {
                String ComboxStr = "Cfg_OtherLockCoeff" + i;
                comboBox_LockCoeffSet.Items.Add((String)FindResource(ComboxStr));
            }
            comboBox_LockCoeffSet.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet;
            // The two loss-phase current thresholds are floats shown with default formatting.
            textBox_LPLowCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent.ToString();
            textBox_LPNorhCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent.ToString();
            comboBox_VoltageRecovery.Items.Add((string)FindResource("Cfg_PtVoltageRecv0"));
            comboBox_VoltageRecovery.Items.Add((string)FindResource("Cfg_PtVoltageRecv1"));
            comboBox_VoltageRecovery.SelectedIndex = m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime;
            //end-Protection Configuration

            //User Define Status
            comboBox_SlpEn.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_SlpEn.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_SlpEn.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn;
            comboBox_PullupEn.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_PullupEn.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_PullupEn.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn;
            byte SlaveID;
            string str;
            // The slave ID is formatted once and written to both the slave ID box and the I2C
            // address box, so both show the same text. An ID of 42 shows as 0x2A in each.
            SlaveID = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            str = string.Format("0x{0:X2}", SlaveID);
            textBox_SlvID.Text = str;
            textBox_SetI2CAddr.Text = str;
            byte UID1;
            // UID1 is handled the same way: one hex string goes to both the UID box and the chip
            // ID box.
            UID1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            str = string.Format("0x{0:X2}", UID1);
            textBox_UID1.Text = str;
            textBox_SetChipID.Text = str;
            byte SpdCtrl;
            SpdCtrl = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl;
            // Unlike the IDs above, the speed-control byte is shown in decimal.
            textBox_SpdCtrl.Text = SpdCtrl.ToString();
            comboBox_SpiDebug.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_SpiDebug.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_SpiDebug.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug;
            // HandleSpiDebug gets the stored byte itself, not the combo box's index.
            HandleSpiDebug(m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug);
            comboBox_MotorDir.Items.Add((string)FindResource("Cfg_UserMotorDir0"));
            comboBox_MotorDir.Items.Add((string)FindResource("Cfg_UserMotorDir1"));
            comboBox_MotorDir.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir;
            // Each debug-select box offers four codes, 0 to 3. The first is set from byFDS0 and
            // the second from byFDS1.
            comboBox_FocDebug12.Items.Add((string)FindResource("Cfg_UserCfgFDS000"));
            comboBox_FocDebug12.Items.Add((string)FindResource("Cfg_UserCfgFDS001"));
            comboBox_FocDebug12.Items.Add((string)FindResource("Cfg_UserCfgFDS010"));
            comboBox_FocDebug12.Items.Add((string)FindResource("Cfg_UserCfgFDS011"));
            comboBox_FocDebug12.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0;
            comboBox_FocDebug34.Items.Add((string)FindResource("Cfg_UserCfgFDS100"));
            comboBox_FocDebug34.Items.Add((string)FindResource("Cfg_UserCfgFDS101"));
            comboBox_FocDebug34.Items.Add((string)FindResource("Cfg_UserCfgFDS110"));
            comboBox_FocDebug34.Items.Add((string)FindResource("Cfg_UserCfgFDS111"));
            comboBox_FocDebug34.SelectedIndex = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1;
            //end-User Define Status

            //Turn on/off test
            byte byVal;
            // byVal is reused for the four duty and duration bytes, and each is written in
            // decimal.
            byVal = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
            textBox_StartDuty.Text = byVal.ToString();
            byVal = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration;
            textBox_StartDurationTime.Text = byVal.ToString();
            byVal = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
            textBox_StopDuty.Text = byVal.ToString();
            byVal = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration;
            textBox_StopDurationTime.Text = byVal.ToString();
            ushort wVal = 0;
            wVal = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;
            textBox_TotalOnOffCnt.Text = wVal.ToString();
            // The done and failed counters are reset to 0 on every display rather than read from
            // the configuration. Only the total target count comes from wTotalSetCnt.
            wVal = 0;
            textBox_DoneCnt.Text = wVal.ToString();
            wVal = 0;
            textBox_FailCnt.Text = wVal.ToString();
            // The enable flag sets the new on/off test box, unless the page-4 test is checked.
            if (checkBox_EnOnOff_Page4.IsChecked != true)
            {
                // IsChecked is a nullable bool, hence the comparisons with true. The box becomes
                // checked only when byOnOffTestEn equals cst_Enable, and InitOnOffConfig receives
                // that same result.
                checkBox_EnNewOnOffTest.IsChecked = (cst_Enable == m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn);
                InitOnOffConfig(checkBox_EnNewOnOffTest.IsChecked == true);
            }
            //end-Turn on/off test

            return iRetValue;
        }
        /// <summary>
        /// Shows a configuration already placed in m_sMotorParamCfg. The flag must be 1 before
        /// HandleParamDisplay runs, because that method reads it to pass false to GetSpeedBase and
        /// HandleControlModeShow. Setting it after the call would show those two parts as for
        /// defaults. Always returns true.
        /// </summary>
        private bool UpdateUserConfigToUI()
        {
            m_byIsUserCfgLoaded = 1;
            //update config 
            HandleParamDisplay();

            //status register update
            InitStatusReg();

            return true;
        }

        /// <summary>
        /// Shows the window's cached status fields. Motor status, fault status and running speed
        /// are written in decimal, and the measured registers as four-digit hex.
        /// </summary>
        private void InitStatusReg()
        {
            textBox_MotorStatus.Text = m_byMotorStatus.ToString();
            textBox_FaultStatus.Text = m_byFaultStatus.ToString();
            //Status, Fault, UDC and WOUT
            StringBuilder StatusString = new StringBuilder();
            // Capacity only sets the starting buffer size. The StringBuilder still grows if
            // GetMotorStatusByIndex writes more than 30 characters.
            StatusString.Capacity = 30;
            // GetMotorStatusByIndex writes into the builder passed in, and the text it leaves
            // becomes the status label's content.
            GetMotorStatusByIndex(StatusString, 0);
            lblMessage.Content = StatusString.ToString();
            textBox_TargetSpeed.Text = m_wRunningSpeed.ToString();
            string strBuffer;
            // X4 pads to four upper-case hex digits, so a UDC value of 300 shows as 0x012C and 0
            // as 0x0000. The same format is used for every register that follows.
            strBuffer = string.Format("0x{0:X4}",m_wUDCVal);
            textBox_UDC.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}",m_wIPDPositionVal);
            textBox_IPDPosition.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wWOUTVal);
            textBox_WOUT.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wUQVal);
            textBox_UQ.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wUDVal);
            textBox_UD.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIA_MaxVal);
            textBox_IAMax.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIB_MaxVal);
            textBox_IBMax.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIC_MaxVal);
            textBox_ICMax.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIA_ARefVal);
            textBox_IAARef.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIB_ARefVal);
            textBox_IBARef.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIC_ARefVal);
            textBox_ICARef.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wFlux);
            textBox_Flux.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wPwmReal);
            textBox_PwmReal.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIQFDBVal);
            textBox_IQFDB.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIPDI1Val);
            textBox_OPDI1.Text = strBuffer;
            strBuffer = string.Format("0x{0:X4}", m_wIPDI2Val);
            textBox_IPDI2.Text = strBuffer;
            //end-Status, Fault, UDC and WOUT
        }

        /// <summary>
        /// Resets the page to defaults. The flag is set to 0 first, so the speed base and control
        /// mode are shown in default mode. Init2DefaultConfig runs before the display, so
        /// HandleParamDisplay shows whatever it leaves in m_sMotorParamCfg. Always returns true.
        /// </summary>
        bool LoadDefaultConfig()
        {
            m_byIsUserCfgLoaded = 0;
            Init2DefaultConfig();
            //update config 
            HandleParamDisplay();

            //status register update
            InitStatusReg();
            // ConverUIToParam comes last, after HandleParamDisplay and InitStatusReg have filled
            // the controls with the values just loaded.
            ConverUIToParam();

            return true;
        }
    }      
}
