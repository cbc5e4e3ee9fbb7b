/*
 * Handles the chip-ID and on/off-test parts of the main window. Chip-ID read and write pause the
 * background register read loop and talk to the device through DllDebuggerAPI. When the device
 * answers with communication status 1, they rescan the I2C address, then show the slave address
 * and chip ID from slots 38 and 39 of m_byREfuseArr. btn_OnOffTest_Display_Click starts the on/off
 * test: it reads the duty, duration and count boxes and drives the motor at start duty, after
 * which OnOffTimer_Tick alternates on and off phases and readTimer_Tick times each on phase until
 * target speed, filing results into m_OnOffTestTotalList and the time buckets of m_CountList. The
 * flags m_bStartFlag, m_bStopFlag and m_bCanceled are shared by the timer handlers and decide
 * which phase runs next and when the test ends.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Input;
using ZedGraph;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;

namespace EvlaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes the chip ID only after reading the motor status byte. With status 0, 7 or 8 the
        /// write happens at once; otherwise the speed control mode must be SpdCtrlM_I2C, the user
        /// must confirm, and the motor is stopped first. Every return after SurspendReadThread goes
        /// through RestoreReadThread, so the background read loop is resumed on each path.
        /// </summary>
        private void btn_WriteID_Click(object sender, RoutedEventArgs e)
        {
            int res = 0;
            DllDebuggerAPI.S_ByteArrayDef tmpArrayBuf = new DllDebuggerAPI.S_ByteArrayDef();
            tmpArrayBuf.byStatusBuf = new byte[64];
            // The read button being enabled is used as the sign that a device is connected;
            // nothing is sent otherwise.
            if (btnRead.IsEnabled == false)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }
            // The read loop is paused before any USB traffic so that its polling does not
            // interleave with the commands sent here.
            SurspendReadThread();

            res = SetCurrentDevID();

            //First, Get Motor Status.
            byte byOptType = (byte)(DllDebuggerAPI.E_DevOptType.DEV_OPT_RECORD_REG);
            byte byCmdType = (byte)(DllDebuggerAPI.E_UsbCommand.USB_READ_STATUS_INFO);
            bool bRes;
            bRes = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byCmdType);
            // An expected count of 64 matches the 64-byte byStatusBuf allocated above.
            uint uiExpectCmdNum = 64;
            // Only the first entry of m_DevList is used; ElementAt(0) throws if the list is empty.
            string pcDevSN = m_DevList.ElementAt(0).m_strDevSN;
            int ReRead = 0;
            // Tries up to three times while the device reports communication status 1. On the
            // second try the address is rescanned, and a second status 1 after the rescan aborts,
            // as a status 1 on the third try does.
            for (ReRead = 0; ReRead < 3; ReRead++)
            {
                res = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(pcDevSN, uiExpectCmdNum, ref tmpArrayBuf, 1);
                // A nonzero return from GetCommStatus is treated as a failed USB transfer and ends
                // the click; otherwise m_byCommunicationStatus holds the device's answer.
                res = GetCommStatus();
                if (0 != res)
                {
                    RestoreReadThread();
                    MessageBox.Show("usb communication fail.");
                    return;
                }
                if (1 == m_byCommunicationStatus)
                {
                    if (1 == ReRead)
                    {
                        res = ScanI2CAddrDevID();
                        if (0 != res)
                        {
                            RestoreReadThread();
                            MessageBox.Show("usb communication fail.");
                            return;
                        }
                        // Still status 1 after the rescan: the click ends without a message.
                        if (1 == m_byCommunicationStatus)
                        {
                            RestoreReadThread();
                            return;
                        }
                    }
                    else if (2 == ReRead)
                    {
                        RestoreReadThread();
                        MessageBox.Show("usb communication fail.");
                        return;
                    }
                    continue;
                }
                // Any status other than 1 leaves the loop, and the buffer is used as read.
                break;
            }

            // The motor status is the first byte of the returned buffer.
            m_byMotorStatus = tmpArrayBuf.byStatusBuf[0];
            ReRead = 0;
            if (m_byMotorStatus == 0 || m_byMotorStatus == 7 || m_byMotorStatus == 8)// judge pmtrFlag.run, is it func run or stop
            {
                res = WriteChipIDReg();
                if (0 != res)
                {
                    RestoreReadThread();
                    MessageBox.Show("usb communication fail.");
                    return;
                }
                res = GetCommStatus();
                // The chip-ID boxes are refreshed only on communication status 0, from the two
                // bytes at indexes 38 and 39 of m_byREfuseArr.
                if (0 == m_byCommunicationStatus)// success
                {
                    ShowChipIDInfo(m_byREfuseArr[38], m_byREfuseArr[39]);
                }
            }
            else
            {
                // With the motor in any other status, the write is offered only in I2C speed
                // control mode; any other mode asks the user to stop the motor by hand.
                byte spdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
                if (spdCtrlMd != SpdCtrlM_I2C)
                {
                    MessageBoxResult result = MessageBox.Show("Please stop motor first and try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    RestoreReadThread();
                    return;
                }
                
                MessageBoxResult msgResult = MessageBox.Show("Do you want to execute this operation? It will stop motor if you do", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.OK);
                if(msgResult == MessageBoxResult.Cancel)
                {
                    RestoreReadThread();
                    return;
                }

                res = 0;
                // A StopMotor failure ends the click without a message, so in this branch the
                // write is attempted only after a successful stop.
                res = StopMotor();
                if (0 != res)
                {
                    RestoreReadThread();
                    return;
                }

                res = WriteChipIDReg();
                if (0 != res)
                {
                    RestoreReadThread();
                    MessageBox.Show("usb communication fail.");
                    return;
                }
                res = GetCommStatus();
                if (0 == m_byCommunicationStatus)// success
                {
                    ShowChipIDInfo(m_byREfuseArr[38], m_byREfuseArr[39]);
                }
            }
            // Reached after both branches, also when the communication status after the write was
            // nonzero and nothing was shown.
            RestoreReadThread();
        }

        /// <summary>
        /// Setting _sReadThreadEn to 0 halts the read loop. m_wReadThreadWasOn records that the loop was
        /// running, so RestoreReadThread restarts it only in that case. The 20 ms sleep gives a
        /// loop pass already in progress time to finish.
        /// </summary>
        private int SurspendReadThread()
        {
            if (DllDebuggerAPI._sReadThreadEn == 1)
            {
                DllDebuggerAPI._sReadThreadEn = 0;
                m_wReadThreadWasOn = 1;
                Thread.Sleep(20);
            }
            return 0;
        }

        /// <summary>
        /// Turns the read loop back on when m_wReadThreadWasOn is nonzero, the flag
        /// SurspendReadThread sets when it stops a running loop.
        /// </summary>
        private int RestoreReadThread()
        {
            if(m_wReadThreadWasOn != 0)
                DllDebuggerAPI._sReadThreadEn = 1;
            return 0;
        }

        /// <summary>
        /// Reads the chip ID in two passes. A one-register read of address 0x10 first checks that
        /// the device answers, with an I2C address rescan if it reports communication status 1;
        /// then registers 0x36 and 0x37 are read and shown. Every return after SurspendReadThread
        /// restores the read loop.
        /// </summary>
        private void btn_ReadID_Click(object sender, RoutedEventArgs e)
        {
            int res = 0;
            DllDebuggerAPI.S_PreReg sPreRegId = new DllDebuggerAPI.S_PreReg();
            sPreRegId.adwRegAdd = new uint[384];
            sPreRegId.adwRegVal = new uint[384];
            byte byOptType, byCmdType;
            uint byIndex = 0;
            bool bRes;
            if (btnRead.IsEnabled == false)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }
            SurspendReadThread();
            res = SetCurrentDevID();
            // Check status code firstly

            sPreRegId.byRegisterNum = 0x1;
            // byRegisterNum must match the number of filled entries in adwRegAdd; here only entry
            // 0 is used.
            sPreRegId.adwRegAdd[0] = 0x10;
            sPreRegId.adwRegVal[0] = 0x0;
            byOptType = (byte)eOptStruct.eScalInTer2;
            byCmdType = (byte)eCmdDescript.eRead;
            bRes = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byCmdType);
            res = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0, ref sPreRegId);
            // A nonzero pass-through result ends the click silently, unlike a GetCommStatus
            // failure, which shows a message.
            if (0 != res)
            {
                RestoreReadThread();
                return;
            }
            res = GetCommStatus();
            if (0 != res)
            {
                RestoreReadThread();
                MessageBox.Show("usb communication fail.");
                return;
            }
            if (1 == m_byCommunicationStatus)
            {
                res = ScanI2CAddrDevID();
                if (0 != res)
                {
                    RestoreReadThread();
                    MessageBox.Show("usb communication fail.");
                    return;
                }
                if (1 == m_byCommunicationStatus)
                {
                    RestoreReadThread();
                    return;
                }
            }
            // The read type is set again before the second pass-through; if it cannot be set, the
            // click ends without reading.
            byOptType = (byte)eOptStruct.eScalInTer2;
            byCmdType = (byte)eCmdDescript.eRead;
            bRes = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptType, byCmdType);
            if (!bRes)
            {
                RestoreReadThread();
                res = 2;
                return;
            }
            {
                // A register count of 2 makes the pass-through use the first two address entries,
                // with the values coming back in adwRegVal at the same positions.
                sPreRegId.byRegisterNum = 0x2;
                sPreRegId.adwRegAdd[0] = 0x36;
                sPreRegId.adwRegAdd[1] = 0x37;
                res = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(0, ref sPreRegId);
                if (0 != res)
                {
                    RestoreReadThread();
                    return;
                }
                // Each 32-bit register value is cut to its low byte, so 0x1A5 stores 0xA5.
                // Register 0x36 lands in slot 38 and 0x37 in slot 39, the slots ShowChipIDInfo
                // reads.
                for (byIndex = 0; byIndex < sPreRegId.byRegisterNum; byIndex++)
                {
                    m_byREfuseArr[38 + byIndex] = (byte)sPreRegId.adwRegVal[byIndex];
                }
                ShowChipIDInfo(m_byREfuseArr[38], m_byREfuseArr[39]);
                RestoreReadThread();
            }
        }

        /// <summary>
        /// Splits the first byte into a 7-bit I2C address and a low flag bit, then shows the
        /// address and chip ID in hex. For bySlaveId 0xA5, the address is 0xA5 &gt;&gt; 1 = 0x52,
        /// shown as "0x52", and byIsdDrvM becomes 1. A chip ID of 0 leaves the chip-ID box
        /// unchanged. Always returns 0.
        /// </summary>
        private int ShowChipIDInfo(byte bySlaveId, byte byChipId)
        {
            int res = 0;
            byte tmpSlaveIdStatus = bySlaveId;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = (byte)((tmpSlaveIdStatus >> 1) & 0xff);
            m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM = (byte)((tmpSlaveIdStatus)&0x01);
            string text_SetI2CAddrHex = string.Format("0x{0:X2}", m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId);
            textBox_SetI2CAddr.Text = text_SetI2CAddrHex;

            if (0 != byChipId)
            {
                string textChipIdHex = string.Format("0x{0:X2}", byChipId);
                textBox_SetChipID.Text = textChipIdHex;
            }
            return res;
        }

        /// <summary>
        /// Commits the pass count only on Enter; a rejected value is replaced in the box by the
        /// last accepted count.
        /// </summary>
        private void textBox_PassedCnt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int res = 0;
                string strPassedCntTemp = textBox_PassedCnt.Text;
                res = CheckPassOrFailValidation(strPassedCntTemp);
                if (0 != res)
                {
                    textBox_PassedCnt.Text = m_dwPassCnt.ToString();
                    return;
                }

                // The same text already parsed inside CheckPassOrFailValidation, so this parse
                // cannot throw here.
                m_dwPassCnt = uint.Parse(strPassedCntTemp);
                HandlePassOrFailCntShow();
            }
        }

        /// <summary>
        /// Runs the same commit as the Enter handler whenever the box loses focus, so leaving the
        /// box also validates it.
        /// </summary>
        private void textBox_PassedCnt_LostFocus(object sender, RoutedEventArgs e)
        {
            int res = 0;
            string strPassedCntTemp = textBox_PassedCnt.Text;
            res = CheckPassOrFailValidation(strPassedCntTemp);
            if (0 != res)
            {
                textBox_PassedCnt.Text = m_dwPassCnt.ToString();
                return;
            }

            m_dwPassCnt = uint.Parse(strPassedCntTemp);
            HandlePassOrFailCntShow();
        }

        /// <summary>
        /// Fail-count counterpart of the pass-count Enter handler, restoring m_dwFailCnt on bad
        /// input.
        /// </summary>
        private void textBox_FailedCnt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int res = 0;
                string strFailedCntTemp = textBox_FailedCnt.Text;
                res = CheckPassOrFailValidation(strFailedCntTemp);
                if (0 != res)
                {
                    textBox_FailedCnt.Text = m_dwFailCnt.ToString();
                    return;
                }

                m_dwFailCnt = uint.Parse(strFailedCntTemp);
                HandlePassOrFailCntShow();
            }
        }

        /// <summary>
        /// Commits the fail count on focus loss, as the Enter handler does.
        /// </summary>
        private void textBox_FailedCnt_LostFocus(object sender, RoutedEventArgs e)
        {
            int res = 0;
            string strFailedCntTemp = textBox_FailedCnt.Text;
            res = CheckPassOrFailValidation(strFailedCntTemp);
            if (0 != res)
            {
                textBox_FailedCnt.Text = m_dwFailCnt.ToString();
                return;
            }

            m_dwFailCnt = uint.Parse(strFailedCntTemp);
            HandlePassOrFailCntShow();
        }

        /// <summary>
        /// Returns 0 when strCnt parses as an unsigned decimal of at most 100000, else 1 after a
        /// message box. Empty, non-numeric or negative text, or a value beyond the uint range,
        /// makes uint.Parse throw, which is logged and reported. "100001" parses but fails the
        /// range check.
        /// </summary>
        private int CheckPassOrFailValidation(string strCnt)
        {
            int res = 0;
            string strCntTemp = strCnt;
            try
            {
                uint uiPassCnt = uint.Parse(strCntTemp);
                if (uiPassCnt < 0 || uiPassCnt > 100000)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 100000.");
                    res = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 1 and 100000.");
                res = 1;
            }

            return res;
        }
        /// <summary>
        /// Recomputes the total from the two counters and shows it. With both inputs accepted by
        /// CheckPassOrFailValidation, the sum is at most 200000, well inside uint.
        /// </summary>
        private int HandlePassOrFailCntShow()
        {
            // m_dwTotalCnt is changed only when display current lable, not save config value
            m_dwTotalCnt = m_dwPassCnt + m_dwFailCnt;
            // show total cnt in debug Canvas
            textBox_TotalCnt.Text = m_dwTotalCnt.ToString();

            return 0;
        }

        /// <summary>
        /// Switches the requested speed to the stop duty and sends it unless the test is canceled.
        /// It then clears m_bStartFlag and sets m_bStopFlag, which OnOffTimer_Tick treats as an end
        /// condition.
        /// </summary>
        private void timer_OnTick(object sender, EventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
            int res;
            bool bCanceled = true;
            bCanceled = m_bCanceled;
            if(!bCanceled)
                res = ExecuteDebugOperation();
            m_bStartFlag = false;
            m_bStopFlag = true;
            OutputDebugString("start");
        }
        /// <summary>
        /// Switches the requested speed to the start duty and sends it unless canceled or done. The
        /// flags mark an on phase whether or not anything was sent.
        /// </summary>
        private void timer_OffTick(object sender, EventArgs e)
        {
            int res;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;

            bool bCanceled = true;
            // Example: with wTotalSetCnt 10 and wExecutedCnt 10 this counts as canceled, so no
            // start duty is sent.
            bCanceled = m_bCanceled || (m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt == m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt);
            if(!bCanceled)
                res = ExecuteDebugOperation();
            m_bStartFlag = true;
            m_bStopFlag = false;
            OutputDebugString("stop");
            OutputDebugString(this.textBox_DoneCnt.Text);
        }
        /// <summary>
        /// Runs one phase change per tick. The test ends first if the executed count has reached
        /// the total, m_bStopFlag is set or the test was canceled. Otherwise m_bStartFlag, true
        /// while an on phase runs, picks the next phase, the timer interval is set to that phase's
        /// duration, and ExecuteDebugOperation sends the new bySpdCtrl.
        /// </summary>
        private void OnOffTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Condition 1 for stop on-off test
                if(!(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt < m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt && !m_bStopFlag && !m_bCanceled))
                {
                    OutputDebugString("OnOff test stop------");
                    dtFinalTime = DateTime.Now;
                    btn_OnOffTest.Content = "Test";
                    // Passing true unlocks the inputs that the start handler locked.
                    HandleOnoffDisplay(true);
                    OnOffTimer.Stop();
                    UpdateStatusBar("Status:", "On Off Test Stop.", "Elaps Time:", "00:00:00");
                    if(m_bCanceled)
                        System.Windows.MessageBox.Show("On off test stopped!", "Stop", MessageBoxButton.OK, MessageBoxImage.Information);
                    else
                        System.Windows.MessageBox.Show("On off test finished!", "Finish", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception in the end check is logged and shown, and the tick still goes on to
                // the phase switch below.
                LOG.Write(ex.ToString());
                MessageBox.Show(ex.ToString(), "Exception");
            }
            int res = 0;
            int ExecuteStep;
            // m_bStartFlag true means an on phase is ending, so step 0 enters the off phase; false
            // enters the on phase.
            ExecuteStep = m_bStartFlag?0:1;
            switch (ExecuteStep)
            {
                case 0:
                    {
                        OutputDebugString("Off time start------");
                        // init variable
                        DateTime dtNow = DateTime.Now;
                        // dtFinalTime marks when the off phase will end, byStopDuration seconds
                        // from now.
                        dtFinalTime = dtNow.AddSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration);
                        m_bStartFlag = false;
                        TimeSpan timeInterval;

                        // readTimer still being enabled means neither target speed nor the
                        // on-phase timeout was seen. The partial run is then recorded with the
                        // speed at this moment, into m_OnOffTestRecordS, and its status fields are
                        // not set here.
                        if(readTimer.IsEnabled)
                        {
                            readTimer.Stop();
                            readTimer.IsEnabled = false;
                            timeInterval = dtNow.Subtract(dtBeginOnTestTime);
                            // Speed is the raw running value as a fraction of 32767, times
                            // m_fMotorSpeedBase: raw 16384 with a base of 3000 gives 1500.0458,
                            // rounded to 1500.05.
                            double ddSpeed = (m_wRunningSpeed / 32767.0f) * m_fMotorSpeedBase;
                            ddSpeed = Math.Round(ddSpeed, 2);
                            m_OnOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                            m_OnOffTestRecordS.dtEndTime = dtNow;
                            m_OnOffTestRecordS.dCurSpeed = ddSpeed;
                            m_OnOffTestRecordS.dTimeInterval = Math.Round(timeInterval.TotalSeconds, 2);
                            m_OnOffTestTotalList.Add(m_OnOffTestRecordS);
                        }
                        {
                            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
                            // Each off phase counts one executed cycle. Fails are derived as
                            // executed minus passes, so 5 executed with 3 passes shows 2 fails;
                            // readTimer_Tick raises only the pass count.
                            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = (ushort)(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt + 1);
                            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = (ushort)(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt - m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt);
                            OutputDebugString("exeCnt:" + m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt);
                            UpdateDgvOnOff2(m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt, m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt, m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt);
                            // Grid, file and chart are updated once per cycle, at the start of
                            // each off phase.
                            SaveOnOffTestDataToExcel2(textBox_OnOffFilePath.Text, false, false);
                            // The next tick comes after the off phase, byStopDuration seconds
                            // later.
                            OnOffTimer.Interval = TimeSpan.FromSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration);
                            UpdateBarChart();
                        }
                    }
                    break;
                case 1:
                    {
                        OutputDebugString("On time start------");
                        textBox_OnoffCurSpeed.Text = "";
                        textBox_OnoffCurTime.Text = "";
                        // This is the zero point from which readTimer_Tick measures the time to
                        // target speed, so it must be set before readTimer starts below.
                        dtBeginOnTestTime = DateTime.Now;
                        m_bStartFlag = true;
                        m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
                        // The next tick, which ends this on phase, comes byStartDuration seconds
                        // later.
                        OnOffTimer.Interval = TimeSpan.FromSeconds(m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration);

                        // readTimer polls the speed during the on phase and stops itself once it
                        // has an outcome.
                        readTimer.IsEnabled = true;
                        readTimer.Start();
                        
                    }
                    break;
                default:
                    break;
            }
            // Sends the bySpdCtrl chosen by the phase above; on the end path the method has
            // already returned.
            res = ExecuteDebugOperation();
        }

        /// <summary>
        /// Times the current on phase from dtBeginOnTestTime. Reaching dTgtSpeed passes if the
        /// elapsed time lies within [dMinDetectTime, dMaxDetectTime] and fails otherwise; not
        /// reaching it within byStartDuration seconds also fails. Each outcome adds a record,
        /// counts it in m_CountList, shows speed and time, and stops the timer, so one outcome is
        /// filed per start of readTimer.
        /// </summary>
        private void readTimer_Tick(object sender, EventArgs e)
        {
            DateTime endTime = DateTime.Now;
            TimeSpan timeInterval = endTime.Subtract(dtBeginOnTestTime);
            double ddSpeed = (m_wRunningSpeed / 32767.0f) * m_fMotorSpeedBase;
            ddSpeed = Math.Round(ddSpeed, 2);
            if (ddSpeed >= m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed)
            {
                ParamStructureDef.S_OnOffTestRecordCfg onOffTestRecordS = new ParamStructureDef.S_OnOffTestRecordCfg();
                onOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                onOffTestRecordS.dtEndTime = endTime;
                onOffTestRecordS.dCurSpeed = ddSpeed;
                onOffTestRecordS.dTimeInterval = Math.Round(timeInterval.TotalSeconds, 2);
                OutputDebugString("speed:" + ddSpeed + " time:" + timeInterval.TotalSeconds);
                // Example: with a window of 1.0 to 3.0 s, reaching target at 2.4 s passes, while
                // reaching it at 0.8 s or 3.2 s fails.
                if (timeInterval.TotalSeconds >= m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime && timeInterval.TotalSeconds <= m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime)
                {
                    m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt = (ushort)(m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt + 1);

                    onOffTestRecordS.strStatus = "PASS";
                    onOffTestRecordS.byPassStatus = 1;
                    m_OnOffTestTotalList.Add(onOffTestRecordS);
                    // m_OnOffTestRecordS keeps the latest outcome; OnOffTimer_Tick writes into it
                    // again when an on phase ends with readTimer still running.
                    m_OnOffTestRecordS = onOffTestRecordS;
                    OutputDebugString("current speed " + ddSpeed + " >= " + m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed + ", pass cnt:" + m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt);
                    UpdateCountList(onOffTestRecordS);
                    textBox_OnoffCurSpeed.Text = ddSpeed.ToString();
                    textBox_OnoffCurTime.Text = onOffTestRecordS.dTimeInterval.ToString();
                }
                else
                {
                    onOffTestRecordS.strStatus = "FAIL";
                    onOffTestRecordS.byPassStatus = 0;
                    m_OnOffTestTotalList.Add(onOffTestRecordS);
                    m_OnOffTestRecordS = onOffTestRecordS;
                    UpdateCountList(onOffTestRecordS);
                    textBox_OnoffCurSpeed.Text = ddSpeed.ToString();
                    textBox_OnoffCurTime.Text = onOffTestRecordS.dTimeInterval.ToString();
                }
                readTimer.Stop();
                readTimer.IsEnabled = false;
            }
            else
            {
                // The timeout uses the on-phase duration; until it passes, ticks below target
                // speed record nothing.
                if(timeInterval.TotalSeconds >= m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration)
                {
                    OutputDebugString("speed:" + ddSpeed + " time:" + timeInterval.TotalSeconds);
                    ParamStructureDef.S_OnOffTestRecordCfg onOffTestRecordS = new ParamStructureDef.S_OnOffTestRecordCfg();  
                    onOffTestRecordS.dtBeginTime = dtBeginOnTestTime;
                    onOffTestRecordS.dtEndTime = endTime;
                    onOffTestRecordS.dTimeInterval = Math.Round(timeInterval.TotalSeconds, 2);
                    // A timeout measured at exactly byStartDuration, such as 2.00 for a 2 s phase,
                    // is raised to 2.01 so that UpdateCountList files it in the bucket above the
                    // one starting at the phase duration.
                    if(onOffTestRecordS.dTimeInterval == m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration)
                        onOffTestRecordS.dTimeInterval += 0.01;
                    onOffTestRecordS.dCurSpeed = ddSpeed;
                    onOffTestRecordS.strStatus = "FAIL";
                    onOffTestRecordS.byPassStatus = 0;
                    m_OnOffTestTotalList.Add(onOffTestRecordS);
                    m_OnOffTestRecordS = onOffTestRecordS;

                    UpdateCountList(onOffTestRecordS);
                    textBox_OnoffCurSpeed.Text = ddSpeed.ToString();
                    textBox_OnoffCurTime.Text = onOffTestRecordS.dTimeInterval.ToString();
                    readTimer.Stop();
                    readTimer.IsEnabled = false;
                }
            }
        }

    
        /// <summary>
        /// Adds one record to the histogram m_CountList, whose bucket i spans m_TimeList[i] up to
        /// m_TimeList[i + 1]. The last bucket takes every interval at or above its lower bound, an
        /// interval below m_TimeList[0] is not counted, and the loop stops at the first bucket that
        /// matches.
        /// </summary>
        private void UpdateCountList(ParamStructureDef.S_OnOffTestRecordCfg onOffTestRecordS)
        {
            int index = 0; // start index
            for (index = 0; index < m_TimeList.Count; index++)
            {
                if (index == m_TimeList.Count - 1 && onOffTestRecordS.dTimeInterval >= m_TimeList[index])
                    m_CountList[index]++;
                else if (onOffTestRecordS.dTimeInterval >= m_TimeList[index] && onOffTestRecordS.dTimeInterval < m_TimeList[index + 1])
                {
                    // An interval strictly above a bound that rounds to byStartDuration moves up
                    // one bucket. With bounds {1, 2, 3} and a 2 s phase, 2.01 falls in [2, 3) at
                    // index 1 but is counted at index 2, while exactly 2.00 stays at index 1.
                    if (Math.Round(m_TimeList[index]) == m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration && onOffTestRecordS.dTimeInterval > m_TimeList[index])
                        m_CountList[index + 1]++;
                    else
                        m_CountList[index]++;
                    break;
                }
            }
        }
        /// <summary>
        /// Writes each record of m_OnOffTestTotalList to the debug output, one line per record; an
        /// exception is logged and shown instead of propagating.
        /// </summary>
        private void ShowOnOffTestData()
        {
            try
            {
                ParamStructureDef.S_OnOffTestRecordCfg sRecord = new ParamStructureDef.S_OnOffTestRecordCfg();
                for (int i = 0; i < m_OnOffTestTotalList.Count; i++)
                {
                    sRecord = m_OnOffTestTotalList[i];
                    string sShow = string.Format("list{0:d}: beginTime:{1:s}, endTime:{2:s}, interval:{3:f}, speed:{4:f}", i, sRecord.dtBeginTime.ToString(), sRecord.dtEndTime.ToString(), sRecord.dTimeInterval, sRecord.dCurSpeed);
                    OutputDebugString(sShow);
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show(ex.ToString(), "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets the text of the first four status bar items. Each must be a TextBlock or the cast
        /// throws, and the second item's width is fixed at 120.
        /// </summary>
        private void UpdateStatusBar(string text1, string text2, string text3, string text4)
        {
            TextBlock stusText = (TextBlock)statusBar1.Items.GetItemAt(0);
            stusText.Text = text1;
            TextBlock text = (TextBlock)statusBar1.Items.GetItemAt(1);
            text.Text = text2;
            text.Width = 120;
            TextBlock text3Tb = (TextBlock)statusBar1.Items.GetItemAt(2);
            text3Tb.Text = text3;
            TextBlock text4Tb = (TextBlock)statusBar1.Items.GetItemAt(3);
            text4Tb.Text = text4;
            statusBar1.Items.Refresh();
        }
        /// <summary>
        /// Reads the state of checkBox_EnNewOnOffTest to enable the on/off inputs and records the
        /// choice in byOnOffTestEn, which HandleOnoffDisplay reads later.
        /// </summary>
        private void checkBox_EnOnOffTest_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked;
            isChecked = checkBox_EnNewOnOffTest.IsChecked == true;
            InitOnOffConfig(isChecked);

            if (isChecked == true)
            {
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Enable;
            }
            else
            {
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Disable;
            }
        }

        /// <summary>
        /// Enables the on/off inputs with the checkbox. The test button is only usable with a
        /// device found, and it disables the debug and stop buttons while enabled.
        /// </summary>
        private bool InitOnOffConfig(bool bChecked)
        {
            {
                textBox_StartDuty.IsEnabled = bChecked;
                textBox_StopDuty.IsEnabled = bChecked;
                textBox_StartDurationTime.IsEnabled = bChecked;
                textBox_StopDurationTime.IsEnabled = bChecked;
                textBox_TotalOnOffCnt.IsEnabled = bChecked;
            }
            if (m_bFindDev && bChecked)
            {
                btn_OnOffTest.IsEnabled = true;
                btnDebug.IsEnabled = false;
                btnStop.IsEnabled = false;
            }
            else
            {
                btn_OnOffTest.IsEnabled = false;
                btnDebug.IsEnabled = m_bFindDev;// restore as before change status
                btnStop.IsEnabled = m_bFindDev;// restore as before change status
            }

            return true;
        }

        /// <summary>
        /// Locks (false) or unlocks (true) the on/off controls around a test run for whichever test
        /// mode is checked; if both are checked, only the first is handled. Locking in the page-4
        /// mode also stops OnOffTimer and readTimer. Both mode checkboxes follow bCtrlShow, so the
        /// mode cannot change mid-test. Always returns true.
        /// </summary>
        private bool HandleOnoffDisplay( bool bCtrlShow)
        {
            if (checkBox_EnNewOnOffTest.IsChecked == true)
            {
                InitOnOffConfig(bCtrlShow);
            }
            else if (checkBox_EnOnOff_Page4.IsChecked == true)
            {
                {
                    textBox_OnoffChartStep.IsEnabled = bCtrlShow;
                    dgv_Onoff.ReadOnly = !bCtrlShow;
                }
                if (!bCtrlShow)
                {
                    OnOffTimer.Stop();
                    readTimer.Stop();
                }
            }

            checkBox_EnNewOnOffTest.IsEnabled = bCtrlShow;
            checkBox_EnOnOff_Page4.IsEnabled = bCtrlShow;

            
            byte byOnOffTestEn = m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn;
            // While the on/off test is enabled, the stop and debug buttons are set opposite to
            // each other according to bCtrlShow.
            if (cst_Enable == byOnOffTestEn)
            {
                btnStop.IsEnabled = !bCtrlShow;
                btnDebug.IsEnabled = bCtrlShow;
            }

            return true;
        }


        /// <summary>
        /// Dispatches to the handler of the checked test mode, preferring checkBox_EnNewOnOffTest;
        /// with neither checked the click does nothing.
        /// </summary>
        private void btn_OnOffTest_Click(object sender, RoutedEventArgs e)
        {
            if(checkBox_EnNewOnOffTest.IsChecked == true)
                btn_OnOffTest_Display_Click(sender, e);
            else if(checkBox_EnOnOff_Page4.IsChecked == true)
                btn_OnOffTest_Page4_Click(sender, e);
        }

        /// <summary>
        /// Starts a test in the checkBox_EnNewOnOffTest mode. It builds a time-stamped path under
        /// log in the current directory, locks the controls, parses the settings, sends start duty,
        /// and sets the flags that OnOffTimer_Tick reads.
        /// </summary>
        private void btn_OnOffTest_Display_Click(object sender, RoutedEventArgs e)
        {
            // generate onoff test file path
            DateTime dtNow = DateTime.Now;
            string fileNameByTime = dtNow.ToString("yyyy_MM_dd_HH_mm_ss");
            // The yyyy_MM_dd_HH_mm_ss stamp gives each run its own name down to the second; two
            // starts within one second get the same path.
            m_strFilePath = Environment.CurrentDirectory + @"\log\" + "FT8213_" + fileNameByTime + ".xls";

            bool bCtrlShow = false; 
            HandleOnoffDisplay(bCtrlShow);

            {
                byte byTempValue = 0;
                m_eBtnOptType = E_BtnOptType.eBtn_OPT_ON_OFF_TEST;
                string strTextBox = textBox_StartDuty.Text;
                // Convert.ToByte with base 10 accepts only 0 to 255; other text throws
                // FormatException or OverflowException, which is not caught here. Durations are
                // therefore whole seconds up to 255.
                byTempValue = Convert.ToByte(strTextBox, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = byTempValue;

                strTextBox = textBox_StopDuty.Text;
                byTempValue = Convert.ToByte(strTextBox, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = byTempValue;

                strTextBox = textBox_StartDurationTime.Text;
                byTempValue = Convert.ToByte(strTextBox, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = byTempValue;

                strTextBox = textBox_StopDurationTime.Text;
                byTempValue = Convert.ToByte(strTextBox, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = byTempValue;

                ushort uwTempValue = 0;
                strTextBox = textBox_TotalOnOffCnt.Text;
                // The total count is a ushort, so at most 65535 cycles.
                uwTempValue = Convert.ToUInt16(strTextBox, 10);
                m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = uwTempValue;

                m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = 0;// done cnt
                m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = 0;  // fail cnt

                {
                    uwTempValue = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
                    textBox_DoneCnt.Text = uwTempValue.ToString();
                    uwTempValue = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
                    textBox_FailCnt.Text = uwTempValue.ToString();
                }
                byte byStartDuration;
                byte byStopDuration;
                byStartDuration = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration;
                byStopDuration = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration;

                // OnTimer and OffTimer take the parsed durations, while OnOffTimer sets its own
                // interval in each phase.
                OnTimer.Interval = TimeSpan.FromSeconds(byStartDuration);
                OffTimer.Interval = TimeSpan.FromSeconds(byStopDuration);
                int res = 0;

                byTempValue = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTempValue;
                // The first on phase begins here with start duty, matching m_bStartFlag = true
                // below, so the first OnOffTimer tick enters the off phase.
                res = ExecuteDebugOperation();
                if (checkBox_SimulateComm.IsChecked == true)
                {
                    LogWriteDataToTxt();
                }


                {
                    OutputDebugString("begin onoff test..\r\n");
                    m_bFinishedTest = false;
                    m_bCanceled = false;
                    m_bStartFlag = true;
                    m_bStopFlag = false;
                    // A Thread can be started only once, so it is started only while still
                    // Unstarted; later runs leave it as it is.
                    if(timeThread.ThreadState == System.Threading.ThreadState.Unstarted)
                        timeThread.Start();
                }
            }
        }
    }
}
