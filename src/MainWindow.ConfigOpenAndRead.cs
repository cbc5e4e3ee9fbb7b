/*
 * Loads a motor configuration file into the m_sMotorParamCfg structure, reads the chip's registers
 * through DllDebuggerAPI into m_byREfuseArr, and builds the outgoing register block from
 * m_byEfuseArr before debugging. OpenSpecifyConfig lets commonConfigSetting.LoadConfig parse the
 * file and then copies every parsed value into the matching sub-structure. ReadRegister pauses the
 * polling thread and reads two register groups, each after its own DLL_GPLB32SetOptType call,
 * while rebuilding the status bar to show progress and elapsed time. It calls RestoreReadThread on
 * each return path. ReadRegister and InitParamBeforeDebug both fill the shared sPreReg block with
 * the same register addresses, so a change to the address layout must be made in both.
 */
using System;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Win32;

using ZedGraph;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;


namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Status value meaning the device link is up; ReadRegister compares
        /// m_byCommunicationStatus against it to decide whether to retry a read.
        /// </summary>
        private const byte COMMUNICAT_ON = 1;


        /// <summary>
        /// Returns the nonzero code from LoadConfig when parsing fails. On success it copies the
        /// parsed settings into m_sMotorParamCfg and returns 0.
        /// </summary>
        public int OpenSpecifyConfig(string filename)
        {
            int ret = 0;

            // When LoadConfig reports an error, nothing in m_sMotorParamCfg is touched, so the
            // previous settings stay in force.
            ret = commonConfigSetting.LoadConfig(filename);
            if (0 != ret)
            {
                return ret;   //文件解析错误
            }
            else
            {
                //解析完成，更新到窗口上
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = this.commonConfigSetting.m_byPolePairs;
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu = this.commonConfigSetting.m_fRS;
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan = this.commonConfigSetting.m_fLQ;
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi = this.commonConfigSetting.m_fKe;
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu = this.commonConfigSetting.m_fHwRSHunt;      //fhRShunt
                this.m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = this.commonConfigSetting.m_byHwAmpGain;
                this.m_sMotorParamCfg.m_sFocParamCfg.byFreqBase = this.commonConfigSetting.m_byFreqBase;
                this.m_sMotorParamCfg.m_sFocParamCfg.bySvpwm = this.commonConfigSetting.m_bySvpwm;
                this.m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn = this.commonConfigSetting.m_byDeadtimeEn;
                this.m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = this.commonConfigSetting.m_byEbwMode;
                this.m_sMotorParamCfg.m_sFocParamCfg.wEbw = this.commonConfigSetting.m_wEbw;
                this.m_sMotorParamCfg.m_sFocParamCfg.byEkNum = this.commonConfigSetting.m_byEkNum;
                this.m_sMotorParamCfg.m_sFocParamCfg.fAtoBw = this.commonConfigSetting.m_fAtoBw;
                this.m_sMotorParamCfg.m_sFocParamCfg.bySpdBw = this.commonConfigSetting.m_bySpdBw;
                string strTmp = this.commonConfigSetting.m_strSampleTime;
                // The sample time is stored as hexadecimal text, so "1A" becomes 26. Text that is
                // not hexadecimal, or a value above FF, makes Convert.ToByte throw. Fields already
                // assigned above then keep their new values.
                byte byTmp = Convert.ToByte(strTmp, 16);
                this.m_sMotorParamCfg.m_sFocParamCfg.bySampleTime = byTmp;
                this.m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet = this.commonConfigSetting.m_byLeadAngleSet;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn = this.commonConfigSetting.m_byIPDEn;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet = this.commonConfigSetting.m_byIPDCurrentSet;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn = this.commonConfigSetting.m_byIPDTestEn;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle = this.commonConfigSetting.m_wIPDAlignAngle;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn = this.commonConfigSetting.m_byPreLocEn;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = this.commonConfigSetting.m_byPreLocCurrent;
                this.m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = this.commonConfigSetting.m_byPreLocTime;
                this.m_sMotorParamCfg.m_sStartCfg.fStartCurrent = this.commonConfigSetting.m_fStartCurrent;
                this.m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx = this.commonConfigSetting.m_byFocEfreqAccx;
                this.m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx = this.commonConfigSetting.m_byFocEfreqMinx;
                this.m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx = this.commonConfigSetting.m_byFocEfreqHoldx;
                this.m_sMotorParamCfg.m_sStartCfg.byCloSpeed = this.commonConfigSetting.m_byCloSpeed;
                this.m_sMotorParamCfg.m_sStartCfg.byStartDuty = this.commonConfigSetting.m_byStartDuty;
                this.m_sMotorParamCfg.m_sStartCfg.byStartDutyInc = this.commonConfigSetting.m_byStartDutyInc;
                this.m_sMotorParamCfg.m_sRunCfg.byControlMode = this.commonConfigSetting.m_byControlMode;
                this.m_sMotorParamCfg.m_sRunCfg.fDqKp = this.commonConfigSetting.m_fDqKp;
                this.m_sMotorParamCfg.m_sRunCfg.fDqKi = this.commonConfigSetting.m_fDqKi;
                this.m_sMotorParamCfg.m_sRunCfg.byRamInc = this.commonConfigSetting.m_byRamInc;
                this.m_sMotorParamCfg.m_sRunCfg.fWKp = this.commonConfigSetting.m_fWKp;
                this.m_sMotorParamCfg.m_sRunCfg.fWKi = this.commonConfigSetting.m_fWKi;
                this.m_sMotorParamCfg.m_sRunCfg.byWoutMax = this.commonConfigSetting.m_byWoutMax;
                this.m_sMotorParamCfg.m_sRunCfg.wMinDuty = this.commonConfigSetting.m_wMinDuty;
                this.m_sMotorParamCfg.m_sRunCfg.wMaxDuty = this.commonConfigSetting.m_wMaxDuty;
                this.m_sMotorParamCfg.m_sRunCfg.fMinCurrent = this.commonConfigSetting.m_fMinCurrent;
                this.m_sMotorParamCfg.m_sRunCfg.fMaxCurrent = this.commonConfigSetting.m_fMaxCurrent;
                this.m_sMotorParamCfg.m_sRunCfg.wMinSpeed = this.commonConfigSetting.m_wMinSpeed;
                this.m_sMotorParamCfg.m_sRunCfg.wMaxSpeed = this.commonConfigSetting.m_wMaxSpeed;
                this.m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent = this.commonConfigSetting.m_fMinWindCurrent;
                this.m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent = this.commonConfigSetting.m_fMaxWindCurrent;
                this.m_sMotorParamCfg.m_sRunCfg.wLimitSpeed = this.commonConfigSetting.m_wLimitSpeed;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn = this.commonConfigSetting.m_byIsdEn;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn = this.commonConfigSetting.m_byIsdBrakeEn;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode = this.commonConfigSetting.m_byIsdBrakeMode;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime = this.commonConfigSetting.m_byIsdStaTime;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = this.commonConfigSetting.m_byRevBrakeSpeed;
                this.m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime = this.commonConfigSetting.m_byBrakeTime;
                this.m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = this.commonConfigSetting.m_bySpdCtrlMd;
                this.m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode = this.commonConfigSetting.m_byPwmOffMode;
                this.m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr = this.commonConfigSetting.m_byPwmOffThr;
                this.m_sMotorParamCfg.m_sOhterCfg.byFgRd = this.commonConfigSetting.m_byFgRd;
                this.m_sMotorParamCfg.m_sOhterCfg.byFgSet = this.commonConfigSetting.m_byFgSet;
                this.m_sMotorParamCfg.m_sOhterCfg.byFgMul = this.commonConfigSetting.m_byFgMul;
                this.m_sMotorParamCfg.m_sOhterCfg.byFgDiv = this.commonConfigSetting.m_byFgDiv;
                this.m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax = this.commonConfigSetting.m_byPwmOnMax;
                this.m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = this.commonConfigSetting.m_byPwmRevEn;        
                this.m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = this.commonConfigSetting.byFaultRecovTimes;
                this.m_sMotorParamCfg.m_sProtectCfg.byLock0 = this.commonConfigSetting.byLock0;
                this.m_sMotorParamCfg.m_sProtectCfg.byLock1 = this.commonConfigSetting.byLock1;
                this.m_sMotorParamCfg.m_sProtectCfg.byLock2 = this.commonConfigSetting.byLock2;
                this.m_sMotorParamCfg.m_sProtectCfg.byLock3 = this.commonConfigSetting.byLock3;
                this.m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = this.commonConfigSetting.byLossPhaseEn;
                this.m_sMotorParamCfg.m_sProtectCfg.byLockSetMode = this.commonConfigSetting.byLockSetMode;
                this.m_sMotorParamCfg.m_sProtectCfg.wLockFlux = this.commonConfigSetting.wLockFlux;
                this.m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed = this.commonConfigSetting.wLockMinSpeed;
                this.m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed = this.commonConfigSetting.wLocMaxSpeed;
                this.m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet = this.commonConfigSetting.m_byLockCoeffSet;
                this.m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent = this.commonConfigSetting.fLpLowCurrent;
                this.m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent = this.commonConfigSetting.fLpNorhCurrent;
                this.m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime = this.commonConfigSetting.m_byVolatageRevTime;          
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn = this.commonConfigSetting.m_bySlpEn;
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn = this.commonConfigSetting.m_byPullUpEn;
                // The slave ID and UID1 are also parsed as hexadecimal, with the same limit of FF.
                strTmp = this.commonConfigSetting.m_strSlaveId;
                byTmp = Convert.ToByte(strTmp, 16);
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = byTmp;
                strTmp = this.commonConfigSetting.m_strUID1;
                byTmp = Convert.ToByte(strTmp, 16);
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = byTmp;
                strTmp = this.commonConfigSetting.m_strSpdCtrl;
                // The speed-control value is parsed in base 10, unlike the hexadecimal fields
                // above. "26" gives 26 here, where base 16 would give 38.
                byTmp = Convert.ToByte(strTmp, 10);
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTmp;
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = this.commonConfigSetting.m_bySpiDebug;
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = this.commonConfigSetting.m_byMotorDir;
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = this.commonConfigSetting.m_byFDS0;
                this.m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = this.commonConfigSetting.m_byFDS1;             
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = this.commonConfigSetting.m_byAdcRefVoltage;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byPiSatEn = this.commonConfigSetting.m_bySpcPiSatEn;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byCpCkSel = this.commonConfigSetting.m_bySpcCpCkSel;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM= this.commonConfigSetting.m_byIsdDrvM;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byCloseLoopDis = this.commonConfigSetting.m_byCloseLoopDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byOutpuFixed = this.commonConfigSetting.m_byOutpuFixed;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byOmegaFixed = this.commonConfigSetting.m_byOmegaFixed;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byOpenLoopDis = this.commonConfigSetting.m_byOpenLoopDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byCuovDis = this.commonConfigSetting.m_byCuovDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byUvolDis = this.commonConfigSetting.m_byUvolDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byOvolDis = this.commonConfigSetting.m_byOvolDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis = this.commonConfigSetting.m_byTsdDis;
                this.m_sMotorParamCfg.m_eSpecialRegCfg.byWkBtEn = this.commonConfigSetting.m_byWkBtEn;
                // A checked page-4 test keeps its own enable flag.
                if (checkBox_EnOnOff_Page4.IsChecked != true)
                    this.m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = this.commonConfigSetting.m_byOnoffTestEn;
                // The on/off test's duty, durations and total count are copied whether or not the
                // page-4 checkbox is checked. Only the enable flag is guarded.
                this.m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = this.commonConfigSetting.m_byStartOnOffDuty;
                this.m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = this.commonConfigSetting.m_byStartDurationTime;
                this.m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = this.commonConfigSetting.m_byStopDuty;
                this.m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = this.commonConfigSetting.m_byStopDurationTime;
                this.m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = this.commonConfigSetting.m_wTotalCnt;
                             
                // ret is still 0 here, because the error case returned earlier.
                return ret;
            }
        }



        //读寄存器操作
        public int ReadRegister()
        {
            // nRet is 0 on success, 2 when selecting an operation type fails, or the nonzero code
            // from a pass-through, GetCommStatus or ScanI2CAddrDevID. It is ERR_CALL_FUNC_FAILED
            // when the communication status stays on after the retries.
            int nRet = 0;

            //首先暂停轮询读状态寄存器的线程
            SurspendReadThread();
            // The status bar is rebuilt in a fixed order: 0 "Device:", 1 "reading reg...", 2
            // "Elaps Time:", 3 time text, 4 ellipse, 5 status text, 6 progress bar. Later code
            // fetches items 3 and 6 by position and casts them, so inserting or reordering items
            // here breaks those casts.
            statusBar1.Items.Clear();

            TextBlock txtBlkD = new TextBlock();
            txtBlkD.Text = "Device:";
            txtBlkD.Width = 50;
            txtBlkD.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(txtBlkD);
            TextBlock txtBlkD1 = new TextBlock();
            txtBlkD1.Text = "reading reg...";
            txtBlkD1.Width = 80;
            txtBlkD1.HorizontalAlignment = HorizontalAlignment.Left;
            txtBlkD1.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(txtBlkD1);
            TextBlock txtBlkETime1 = new TextBlock();
            txtBlkETime1.Text = "Elaps Time:";
            txtBlkETime1.Width = 80;
            statusBar1.Items.Add(txtBlkETime1);
            TextBlock txtBlkETime2 = new TextBlock();
            txtBlkETime2.Text = "00:00:00";
            txtBlkETime2.Width = 80;
            statusBar1.Items.Add(txtBlkETime2);
            Ellipse flagEli = new Ellipse();
            flagEli.HorizontalAlignment = HorizontalAlignment.Right;
            flagEli.VerticalAlignment = VerticalAlignment.Center;
            flagEli.Width = 12;
            flagEli.Height = 12;
            // The ellipse takes the brush that flagEllipse has at this moment; later changes to
            // flagEllipse do not update this copy.
            flagEli.Fill = this.flagEllipse.Fill;
            statusBar1.Items.Add(flagEli);
            TextBlock txtBlkStatus = new TextBlock();
            // The status text is a snapshot of lblMessage's content taken once when the bar is
            // built.
            txtBlkStatus.Text = this.lblMessage.Content.ToString();
            txtBlkStatus.Width = 80;       
            statusBar1.Items.Add(txtBlkStatus);
            ProgressBar progBar = new ProgressBar();
            progBar.Width = 480;
            progBar.Height = 20;
            Duration duaration = new Duration(TimeSpan.FromSeconds(1));
            // The progress bar animates from its current value to 20 over one second. Later steps
            // move it to 40 and then 100.
            DoubleAnimation doubleanimation = new DoubleAnimation(20, duaration);
            progBar.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
            ToolTip tooltip = new ToolTip();
            tooltip.Content = "reading efs: 20%";
            progBar.ToolTip = tooltip;
            statusBar1.Items.Add(progBar);
            

            // The start time is kept in a field so the elapsed time can be shown after both
            // register groups are read.
            dtBeginTime = DateTime.Now;

            int i;
            //先读个标量2
            sPreReg.byRegisterNum = 16+17+1;
            // This builds 34 entries for the first group. Entries 0 to 31 address 0x10 to 0x2F.
            // Entries 32 and 33 skip six addresses: 0x10 + 32 + 6 gives 0x36, and 33 gives 0x37.
            // All values are cleared before the read.
            for (i = 0; i < sPreReg.byRegisterNum; i++)
            {
                if (i <= 31)
                {
                    sPreReg.adwRegAdd[i] = (uint)(0x10 + i);
                    sPreReg.adwRegVal[i] = 0;
                }
                else
                {
                    sPreReg.adwRegAdd[i] = (uint)(0x10 + i + 6);
                    sPreReg.adwRegVal[i] = 0;
                }
            }

            // 判断标量2内寄存器是否自定义？
            byte byOptStruct;
            // The operation type must be selected before the pass-through, so the DLL knows which
            // register group and which direction (read) the next call handles.
            byOptStruct = (byte)eOptStruct.eScalInTer2;
            byte byDceript;
            //读操作
            byDceript = (byte)eCmdDescript.eRead;

            bool bRet;
            bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptStruct, byDceript);
            if (!bRet)
            {
                RestoreReadThread();
                // A failed type selection is reported as 2, after the polling thread is restored.
                nRet = 2;
                return nRet;
            }
            
            int i32ReadCnt;
            // At most three pass-through reads are made. The loop leaves at once when the device
            // reports communication off. On the second attempt with communication on, the I2C
            // address and device ID are scanned, and the method fails when that leaves
            // communication on, as it does when the third attempt still finds it on.
            for (i32ReadCnt = 0; i32ReadCnt < 3; i32ReadCnt++)
            {
                // sPreReg is passed by ref, and the read values come back in its adwRegVal array.
                // A nonzero result ends the whole read.
                nRet = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0, ref sPreReg);
                if (0 != nRet)
                {
                    //restore the thread
                    RestoreReadThread();
                    return nRet;
                }


                // nRet is 0 at this point, so the OR leaves just GetCommStatus's result.
                // GetCommStatus also updates m_byCommunicationStatus, which is tested below.
                nRet |= GetCommStatus();
                if (0 != nRet)
                {
                    RestoreReadThread();
                    MessageBox.Show("usb communication fail.");
                    return nRet;
                }
                if (COMMUNICAT_ON == m_byCommunicationStatus)
                {
                    // On the first attempt with the status on, nothing extra happens and the loop
                    // simply reads again. The scan is tried only on the second attempt.
                    if(i32ReadCnt == 1)
                    {
                        nRet = ScanI2CAddrDevID();
                        if (0 != nRet)
                        {
                            RestoreReadThread();
                            MessageBox.Show("usb communication fail.");
                            return nRet;
                        }
                        // Only this failure path returns without showing a message box.
                        if (COMMUNICAT_ON == m_byCommunicationStatus)
                        {
                            RestoreReadThread();
                            return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                        }
                    }
                    else if (i32ReadCnt == 2)
                    {
                        RestoreReadThread();
                        MessageBox.Show("usb communication fail.");
                        return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                    }
                }
                else
                {
                    // The loop is left only through this break or through a return, so the values
                    // copied below always come from a read whose status was not COMMUNICAT_ON.
                    // After a successful scan, the loop performs one more read before the data is
                    // used.
                    break;
                }
            }

             uint wAddr = 0;
             //读取芯片内标量2寄存器的值
            sPreReg.byRegisterNum =16+17+1;
            // The first group's values are copied into m_byREfuseArr, narrowed to bytes. Entries 0
            // to 31 keep their index, so slot i holds the register at 0x10 + i.
            for (i = 0; i < sPreReg.byRegisterNum; i++)
            {
                if (i <= 31)
                {
                    wAddr = (byte)(sPreReg.adwRegAdd[i]);
                    m_byREfuseArr[i] = (byte)sPreReg.adwRegVal[i];
                }
                else
                {
                    wAddr = (byte)(sPreReg.adwRegAdd[i]);
                    // Index i+6 maps entries 32 and 33 (addresses 0x36 and 0x37) to array slots 38
                    // and 39, which keeps the array position equal to the register address minus
                    // 0x10. For example, entry 32 at 0x36 goes to slot 38.
                    m_byREfuseArr[i+6] = (byte)sPreReg.adwRegVal[i];
                }
            }



            
            // Index 6 is the progress bar added above, and the cast depends on that position.
            ProgressBar progBar0 = (ProgressBar)statusBar1.Items.GetItemAt(6);
            Duration duaration40 = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation doubleanimation40 = new DoubleAnimation(40, duaration40);
            progBar0.BeginAnimation(ProgressBar.ValueProperty, doubleanimation40);
            ToolTip tooltip40 = new ToolTip();
            tooltip40.Content = "reading:40%";
            progBar0.ToolTip = tooltip40;
            statusBar1.Items.Refresh();



            //读标量的配置寄存器
            sPreCcfgReg.byRegisterNum = 1 + 2 + 1;		//scal cfg:bbp,bbs,bbf
            // The shared block's count grows from 34 to 38. Entries 34 to 37 are filled after the
            // second read, so the block ends up describing both groups.
            sPreReg.byRegisterNum += sPreCcfgReg.byRegisterNum;
            for (i = 0; i < sPreCcfgReg.byRegisterNum; i++)
            {
                sPreCcfgReg.adwRegAdd[i] = (uint)(i);
                sPreCcfgReg.adwRegVal[i] = 0x00;
            }
            // 判断标量1是否性能模式，入选调整标量1的模式
            byOptStruct = (byte)eOptStruct.eScalInTer1;
         
            // This selects the scalar 1 group. It reuses byDceript, which still holds the read
            // command.
            bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptStruct, byDceript);
            if (!bRet)
            {
                RestoreReadThread();
                nRet = 2;
                return nRet;
            }
            // This read uses its own block, sPreCcfgReg. The first group's values in sPreReg stay
            // untouched until they are mirrored below.
            nRet = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0, ref sPreCcfgReg);
            if (0 != nRet)
            {
                RestoreReadThread();
                return nRet;
            }
            wAddr = 0;
            for (i = 0; i < sPreCcfgReg.byRegisterNum; i++)
            {
                wAddr = (byte)(sPreCcfgReg.adwRegAdd[i]);
                // The config values land in slots 34 to 37 of m_byREfuseArr. This sits between
                // slot 33 (address 0x31) and slots 38 and 39, which were filled from addresses
                // 0x36 and 0x37.
                m_byREfuseArr[34+i] = (byte)sPreCcfgReg.adwRegVal[i];

                // The same address and value are appended to sPreReg as entries 34 to 37, so
                // sPreReg holds all 38 read registers afterwards.
                sPreReg.adwRegAdd[34+i] = wAddr;
                sPreReg.adwRegVal[34+i] = (byte)sPreCcfgReg.adwRegVal[i];
            }
            
			//标量的预留寄存器不读取
            System.Threading.Thread.Sleep(10);
            // The elapsed time covers both group reads, the copies and the 10 ms sleep above.
            dtEndTime = DateTime.Now;
            TimeSpan tsElapsTime = dtEndTime.Subtract(dtBeginTime);
            string str1 = tsElapsTime.ToString();
            // The first 11 characters of the TimeSpan text keep hours, minutes, seconds and two
            // fractional digits. For example, "00:00:01.2345678" becomes "00:00:01.23".
            string str2 = str1.Substring(0, 11);
            // Index 3 is the elapsed-time text block, the fourth item added.
            TextBlock txt0 = (TextBlock)statusBar1.Items.GetItemAt(3);
            txt0.Text = str2;
            statusBar1.Items.Refresh();
            ProgressBar progBar1 = (ProgressBar)statusBar1.Items.GetItemAt(6);
            Duration duaration21 = new Duration(TimeSpan.FromSeconds(1));
            // After success the bar animates to 100 and its tooltip reports completion.
            DoubleAnimation doubleanimation21 = new DoubleAnimation(100, duaration21);
            progBar1.BeginAnimation(ProgressBar.ValueProperty, doubleanimation21);
            ToolTip tooltip21 = new ToolTip();
            tooltip21.Content = "100%, read register completely";
            progBar1.ToolTip = tooltip21;
            statusBar1.Items.Refresh();

            // Logging happens only after both groups are stored, so it sees the full read-back
            // array.
            LogReadDataToTxt();

            // The polling thread is restored last, after the UI and the arrays are updated.
            RestoreReadThread();
            return nRet;
        }



        //读寄存器操作 
        public void btnRead_Click(object sender, RoutedEventArgs e)
        {
            // The button shares its behaviour with the menu's read command by forwarding the same
            // sender and arguments.
            MenuReadEfuse_Click(sender, e);
        }
        


        /// <summary>
        ///  debug前参数初始化
        /// </summary>
        /// <returns> 0：成功 !0：警告或错误 </returns>
        private int InitParamBeforeDebug()
        {
            // The speed-control value is saved before ConverUIToParam overwrites the parameters
            // from the UI, so it can be put back below.
            byte bySpdCtrlCopy = this.m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl;


            //0，假如ui上有内容改变,重新更新参数
            ConverUIToParam();

            // The saved speed-control value is put back when the on/off test is enabled or a stop
            // sends speed 0. Otherwise the value taken from the UI stands.
            if (cst_Enable == m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn || m_bStopSpdCtrl)
            {
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = bySpdCtrlCopy;//这里防止控制模式被其他使能修改掉，带刹车时用调速默认
            }

         
            //首先计算启动电流
            bool bHasCalced = false;
            // Returns 1 without touching sPreReg when CaclulateParam reports that the parameters
            // could not be calculated.
            bHasCalced = CaclulateParam();
            if (!bHasCalced)
            {
                return 1;
            }
            else
            {
                int i;
                // Only the 34 first-group registers are prepared here. The four config entries
                // that ReadRegister appends are left out.
                sPreReg.byRegisterNum = 16 + 17 + 1;
                for (i = 0; i < sPreReg.byRegisterNum; i++)
                {
                    // The addresses match ReadRegister's first group: 0x10 to 0x2F for entries 0
                    // to 31, and 0x36 and 0x37 for entries 32 and 33.
                    if (i <= 31)
                    {
                        sPreReg.adwRegAdd[i] = (uint)(0x10 + i);
                        // Values come from the computed array m_byEfuseArr, not from the read-back
                        // array m_byREfuseArr. For entries 0 to 31 both arrays use the same slot.
                        sPreReg.adwRegVal[i] = m_byEfuseArr[i];
                    }
                    else
                    {
                        sPreReg.adwRegAdd[i] = (uint)(0x10 + i + 6);
                        // Slots 36 and 37 of the computed array hold the values for 0x36 and
                        // 0x37; the read-back array keeps them in slots 38 and 39.
                        sPreReg.adwRegVal[i] = m_byEfuseArr[i + 4];
                    }
                    
                }
                // A return of 0 means sPreReg now holds the calculated register values.
                return 0;
            }
        }




    }
}
