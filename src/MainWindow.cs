/*
 * Runs a debug session for connected devices and shows its progress in this window.
 * ExecuteDebugOpt builds the status bar and writes register sets to each ready device through
 * DllDebuggerAPI. It then starts a BackgroundWorker, whose DoWork calls PollMotorStatus, along
 * with a UI timer. timer_Tick copies the cached m_ status fields into text boxes and the status
 * bar, and stops the blinking once the motor has stopped. CancelBackWorker ends the session. The
 * status bar items are later read by position, so their order is part of the contract. Helpers
 * also dump a register set to a text file, read a '|'-separated file, and show a verify result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.IO;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes a fixed header, then one line for each of the first byRegisterNum registers. Each
        /// line shows the address and value cut to their low byte as two hex digits. For example,
        /// address 0x1A5 with value 0x3C becomes "   Reg[0xA5] =  0x3C". Returns false for a null
        /// path or on any logged exception, and true once the file is written.
        /// </summary>
        private bool WriteArrayToTxt(DllDebuggerAPI.S_PreReg sPregParm, string path)
        {
            if (path == null)
                return false;
            try
            {
                UInt32 dwRegAdd = 0;
                UInt32 dwRegVal = 0;
                string strSave = "";
                bool bFirstAdd = true;
                // The flag is set to true just above, so the header is written on every call.
                if (bFirstAdd)
                {
                    strSave += "        SelroTec  FT8213  Debugger    \r\n";
                    strSave += "----------------------------------------------------------------\r\n";
                    strSave += "      Type      Value";
                    strSave += "\r\n";
                    strSave += "----------------------------------------------------------------\r\n";
                    bFirstAdd = false;
                }
                // adwRegAdd and adwRegVal must each hold at least byRegisterNum entries, or the
                // indexing throws and the method returns false. With zero registers, only the
                // header is written.
                for (int idx = 0; idx < sPregParm.byRegisterNum; idx++)
                {
                    dwRegAdd = sPregParm.adwRegAdd[idx];
                    dwRegVal = sPregParm.adwRegVal[idx];                
                    // The byte cast keeps only the low 8 bits, so higher address or value bits
                    // never appear in the dump.
                    byte RegAdd =  (byte)dwRegAdd;
                    string sRegAdd = string.Format("   Reg[0x{0:X2}]", RegAdd);
                    

                    byte RegVal = (byte)dwRegVal;
                    string sRegVal = string.Format(" 0x{0:X2}", RegVal);

                    strSave += (sRegAdd);
                    strSave += (" = ");
                    strSave += (sRegVal);
                    strSave += "\r\n";
                }
                // Removes only the last character, the '\n' of the final line break, so the file
                // ends with a lone '\r'. With no registers, this is the header's last '\n'.
                strSave = strSave.Substring(0, strSave.Length - 1);
                
                // FileMode.Create truncates an existing file. The writer closes the file even when
                // the write throws.
                using (StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create)))
                {
                    sw.Write(strSave);
                    sw.Flush();
                }
                return true;
            }
            catch (Exception e)
            {
                // Every failure lands here, including a bad path, denied access or a register
                // array that is too short. The caller only sees false.
                LOG.Write(e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Reads the whole file and splits it on '|'. Returns null for a null path or on any logged
        /// exception. An empty file yields a one-element array holding an empty string.
        /// </summary>
        private string[] ReadTxtToArray(string path)
        {
            if (path == null)
                return null;
            try
            {
                string strValue = "";
                StreamReader sr = new StreamReader(path);
                strValue = sr.ReadToEnd();
                sr.Close();
                string[] strArray = strValue.Split('|');
                return strArray;
            }
            catch (Exception e)
            {
                LOG.Write(e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns 0 on success. Otherwise it returns InitParamBeforeDebug's code, 1 for a device
        /// that is not ready, 2 for a failed operation-type switch or override write, the combined
        /// communication code, ERR_CALL_FUNC_FAILED, or the failing pass-through result. For each
        /// device, it writes 32 registers with retries, then four more, and then optionally the
        /// full set. After that it starts polling and the blink animations.
        /// </summary>
        private int ExecuteDebugOpt()
        {
            int i32Return = 1;
            bool bRet = false;

            i32Return = InitParamBeforeDebug();
            if (i32Return != 0)
                return i32Return;

            // create statusbar
            statusBar1.Items.Clear();
            // add the number of connected devices
            TextBlock tbDevice = new TextBlock();
            // Seven items are added in fixed order: 0 "Device:", 1 "Debugging...", 2 "Elaps
            // Time:", 3 the time, 4 the ellipse, 5 the status text, 6 the progress bar. Later code
            // casts items 4, 5 and 6 by index, so reordering or inserting items breaks those
            // casts.
            tbDevice.Text = "Device:";
            tbDevice.Width = 50;
            tbDevice.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(tbDevice);
            // add debug status text
            TextBlock tbHintDebug = new TextBlock();
            tbHintDebug.Text = "Debugging...";
            tbHintDebug.Width = 80;
            tbHintDebug.HorizontalAlignment = HorizontalAlignment.Left;
            tbHintDebug.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(tbHintDebug);
            // add elapse text
            TextBlock tbElapse = new TextBlock();
            tbElapse.Text = "Elaps Time:";
            tbElapse.Width = 80;
            statusBar1.Items.Add(tbElapse);
            // add elapse time text
            TextBlock tbElapseTime = new TextBlock();
            tbElapseTime.Text = "00:00:00";
            tbElapseTime.Width = 80;
            statusBar1.Items.Add(tbElapseTime);
            // add status flag
            Ellipse statusEllipse = new Ellipse();
            statusEllipse.HorizontalAlignment = HorizontalAlignment.Right;
            statusEllipse.VerticalAlignment = VerticalAlignment.Center;
            statusEllipse.Width = 12;
            statusEllipse.Height = 12;
            statusEllipse.Fill = Brushes.YellowGreen;
            statusBar1.Items.Add(statusEllipse);
            // add status text
            TextBlock tbStatus = new TextBlock();
            StringBuilder strMotorState = new StringBuilder();
            strMotorState.Capacity = 30;
            // The initial status text comes from motor status index 4, written into a builder with
            // capacity 30.
            GetMotorStatusByIndex(strMotorState, 4);
            tbStatus.Text = strMotorState.ToString();
            tbStatus.Width = 80;
            statusBar1.Items.Add(tbStatus);
            // add progressbar
            ProgressBar downPB = new ProgressBar();
            downPB.Width = 480;
            downPB.Height = 20;
            Duration duration = new Duration(TimeSpan.FromSeconds(1));
            // Animates Value from its current value to 20 over one second. The same pattern later
            // moves the bar to 70, 90 and 100.
            DoubleAnimation doubleanimation = new DoubleAnimation(20, duration);
            downPB.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
            ToolTip progtooltip = new ToolTip();
            progtooltip.Content = "downloading: 20%";
            downPB.ToolTip = progtooltip;
            statusBar1.Items.Add(downPB);


            // debug
            m_byFaultStatus = 0;
            // The fault code is reset before any device is touched, so the box shows "0".
            textBox_FaultStatus.Text = m_byFaultStatus.ToString();
            GetFaultStringByIndex(strMotorState, m_byFaultStatus);

            // The read thread is suspended before the first pass-through call, before the device
            // loop begins.
            SurspendReadThread();

            // This value is handed to the worker by RunWorkerAsync and reaches PollMotorStatus
            // through the DoWork event arguments.
            i32OptVal = 0;

            // Devices are handled in list order. A device that ended its last task is made ready
            // again, and any other non-ready state returns 1, while earlier devices stay written.
            // With an empty list, the loop is skipped and the method returns 0 without starting
            // the worker.
            for (Int32 i = 0; i < m_DevList.Count; i++)
            {
                if (m_DevList.ElementAt(i).DevWorkState == CDevListItemData.WORKER_STATE.WS_ENDEDTASK)
                    m_DevList.ElementAt(i).DevWorkState = CDevListItemData.WORKER_STATE.WS_READY;
                //判断设备状态
                if ((m_DevList.ElementAt(i).DevWorkState != CDevListItemData.WORKER_STATE.WS_READY))
                    return (1);

                m_dwOkFailFlag = 0;
                // The begin time is stamped for each device, so with several devices it ends up
                // holding the last device's start.
                dtBeginTime = System.DateTime.Now;

                // set current dev id
                i32Return = SetCurrentDevID();

                //切换MCU模式
                byte opt_type, byCmdType;
                // Operation type eScalInTer2 with command type 19 is set before the first register
                // write. A false return sets 2 and breaks, so the method returns 2.
                opt_type = (byte)eOptStruct.eScalInTer2;
                byCmdType = 19;

                bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(opt_type, byCmdType);
                if (!bRet)
                {
                    i32Return = 2;
                    break;
                }
                
                //一共写入了多少寄存器，要给定寄存器数量
                sPreReg.byRegisterNum = 32;
                // At most three write attempts. Communication status 1 means retry, and any other
                // status ends the loop. On the second attempt the I2C address is rescanned, and if
                // the status is still 1 the method fails. So a third attempt happens only after
                // the rescan cleared the status, and a status of 1 there fails too.
                for (int j = 0; j < 3; j++) //通信重试3次
                {
                    //  刷寄存器参数
                    i32Return = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref sPreReg);

                    //  读DLL通信状态 
                    i32Return |= GetCommStatus();
                    // The pass-through code and the GetCommStatus code are OR-ed, so a nonzero
                    // result from either aborts. The returned value carries both codes' bits; for
                    // example, 1 and 2 give 3.
                    if (i32Return != 0)
                    {
                        MessageBox.Show("usb communication fail.");
                        return i32Return;
                    }
                    if (m_byCommunicationStatus == 1)
                    {
                        if (j == 1)
                        {
                            i32Return = ScanI2CAddrDevID();
                            if (i32Return != 0)
                            {
                                MessageBox.Show("usb communication fail.");
                                return i32Return;
                            }
                            if (m_byCommunicationStatus == 1)
                            {
                                return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                            }
                        }
                        else if (j == 2)
                        {
                            MessageBox.Show("usb communication fail.");
                            return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // DEBUG显示进度
                ProgressBar downpb1 = (ProgressBar)statusBar1.Items.GetItemAt(6);
                Duration duration1 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation doubleanimation1 = new DoubleAnimation(70, duration1);
                downpb1.BeginAnimation(ProgressBar.ValueProperty, doubleanimation1);
                ToolTip progtooltip1 = new ToolTip();
                progtooltip1.Content = "downloading:70%";
                downpb1.ToolTip = progtooltip1;

                statusBar1.Items.Refresh();

                // sPreReg's count becomes 34 + 4 = 38, so a later write of the whole of sPreReg
                // covers slots 0 to 37.
                sPreCcfgReg.byRegisterNum = 4;
                sPreReg.byRegisterNum = 34;
                //一共写入了多少寄存器，要给定寄存器数量
                sPreReg.byRegisterNum += sPreCcfgReg.byRegisterNum;
                // Each k stores address k and value m_byEfuseArr[32 + k] in sPreReg slot 34 + k,
                // then copies the pair into sPreCcfgReg[k]. For example, k = 3 fills slot 37 with
                // address 3 and m_byEfuseArr[35]. m_byEfuseArr needs at least 36 entries, and
                // slots 32 and 33 are not set here.
                for (int k = 0; k < sPreCcfgReg.byRegisterNum; k++)
                {
                    sPreReg.adwRegAdd[32 + k + 2] = (UInt32)k;
                    sPreReg.adwRegVal[32 + k + 2] = m_byEfuseArr[32 + k];
                    sPreCcfgReg.adwRegAdd[k] = sPreReg.adwRegAdd[32 + k + 2];
                    sPreCcfgReg.adwRegVal[k] = sPreReg.adwRegVal[32 + k + 2];
                }
                // The operation type switches to eScalInTer1 before the four extra registers are
                // written. A failure is handled as before and returns 2.
                opt_type = (byte)eOptStruct.eScalInTer1;
                byCmdType = 19;

                bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(opt_type, byCmdType);
                if (!bRet)
                {
                    i32Return = 2;
                    break;
                }

                // While the worker is running, the read thread is switched off and the method waits 10
                // ms so the worker's own transfers do not overlap this write.
                if (!bw.IsBusy)
                {
                    i32Return = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref sPreCcfgReg);
                }
                else
                {
                    //  马达驱动过程中-重置读写计数器
                    DllDebuggerAPI._sReadThreadEn = 0;
                    Thread.Sleep(10);
                    i32Return = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref sPreCcfgReg);
                }
                // A nonzero write ends the device loop, and that code is returned without starting
                // the worker or the blink.
                if (i32Return != 0)
                    break;

                //DEBUG显示进度
                ProgressBar downpb2 = (ProgressBar)statusBar1.Items.GetItemAt(6);
                Duration duration2 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation doubleanimation2 = new DoubleAnimation(90, duration2);
                downpb2.BeginAnimation(ProgressBar.ValueProperty, doubleanimation2);
                ToolTip progtooltip2 = new ToolTip();
                progtooltip2.Content = "downloading:90%";
                downpb2.ToolTip = progtooltip2;


                statusBar1.Items.Refresh();

                //  写完寄存器参数
                byte spd_ctrl_mode = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;      //速度控制模式
                // Only when the speed control mode is not SpdCtrlM_I2C does the method set
                // operation type 1 and send all 38 registers with pass-through mode 2. A nonzero
                // result shows a message and returns 2.
                if (spd_ctrl_mode != SpdCtrlM_I2C)
                {               
                    opt_type = 1;
                    byCmdType = 19;

                    bRet = DllDebuggerAPI.DLL_GPLB32SetOptType(opt_type, byCmdType);
                    i32Return = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(2, ref sPreReg);
                    
                    if (i32Return != 0)
                    {
                        MessageBox.Show("clear override fail..");
                        return 2;
                    }
                }

                //DEBUG显示进度
                ProgressBar downpb3 = (ProgressBar)statusBar1.Items.GetItemAt(6);
                Duration duration3 = new Duration(TimeSpan.FromSeconds(1));
                DoubleAnimation doubleanimation3 = new DoubleAnimation(100, duration3);
                downpb3.BeginAnimation(ProgressBar.ValueProperty, doubleanimation3);
                ToolTip progtooltip3 = new ToolTip();
                progtooltip3.Content = "100%, write register completely";
                downpb3.ToolTip = progtooltip3;


                statusBar1.Items.Refresh();

                // The fault code is cleared again just before polling starts, so timer_Tick begins
                // from 0.
                m_byFaultStatus = 0;
                // The read thread is switched on before the worker starts. The worker and timer
                // start only if the worker is idle, so a second run while busy just rewrites the
                // registers.
                DllDebuggerAPI._sReadThreadEn = 1;
                if (!bw.IsBusy)
                {
                    timer.Start();
                    bw.RunWorkerAsync(i32OptVal);
                }
                // 点击 Debug 状态灯变为黄色
                flagEllipse.Fill = Brushes.YellowGreen;
                // 运行状态显示区域> 
                lblMessage.Content = "Running...";
                // 马达运转时，闪烁Debug Status Led
                da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.5)));
                // Opacity runs from 1 to 0 in 0.5 s, reverses and repeats forever, so one blink
                // lasts 1 s. The storyboard is kept in myStoryboard so timer_Tick can remove it,
                // and passing true as isControllable is what lets Remove stop it.
                // SnapshotAndReplace takes over any Opacity animation left from an earlier run.
                da.Name = "ani";
                da.AutoReverse = true;
                da.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
                myStoryboard = new Storyboard();
                myStoryboard.Children.Add(da);

                Storyboard.SetTargetName(da, flagEllipse.Name);
                Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
                myStoryboard.Begin(flagEllipse, HandoffBehavior.SnapshotAndReplace, true);
                //  状态区域LED Ellipse闪烁
                daStatusLed = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.5)));
                // The status light gets the same 1 s blink. Its storyboard is kept in
                // myStaustStoryboard and begun on the status bar ellipse.
                daStatusLed.Name = "ani";
                daStatusLed.AutoReverse = true;
                daStatusLed.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
                myStaustStoryboard = new Storyboard();
                myStaustStoryboard.Children.Add(daStatusLed);

                Storyboard.SetTargetName(daStatusLed, StatusLed.Name);
                Storyboard.SetTargetProperty(daStatusLed, new PropertyPath("Opacity"));
                myStaustStoryboard.Begin(statusEllipse, HandoffBehavior.SnapshotAndReplace, true);
            }

            // When every device passes, this holds the last successful pass-through result, which
            // is 0. For an empty device list, it is InitParamBeforeDebug's 0.
            return i32Return;
        }
        /// <summary>
        /// CancelAsync only requests a stop; the worker ends on its own. The read thread and UI
        /// timer are stopped at once.
        /// </summary>
        private void CancelBackWorker()
        {
            bw.CancelAsync();
            DllDebuggerAPI._sReadThreadEn = 0;
            timer.Stop();
        }
       
        // 做耗时的工作
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a thread-pool thread, not the UI thread. Whatever PollMotorStatus
            // returns becomes the Result seen by the RunWorkerCompleted handler.
            BackgroundWorker bwAsyncWorker = sender as BackgroundWorker;

            e.Result = PollMotorStatus(bwAsyncWorker, e);
        }

        /// <summary>
        /// Zeroes every cached reading, so the next timer_Tick shows 0 for the status and speed
        /// boxes and "0x0000" in each hex box. It always returns 0.
        /// </summary>
        private int ClearStatusReg()
        {
            m_byMotorStatus = 0;
            m_byFaultStatus = 0;
            m_wRunningSpeed = 0;
            m_wUDCVal = 0;
            m_wIPDPositionVal = 0;
            m_wWOUTVal = 0;
            m_wUQVal = 0;
            m_wUDVal = 0;
            m_wIA_MaxVal = 0;
            m_wIB_MaxVal = 0;
            m_wIC_MaxVal = 0;
            m_wIA_ARefVal = 0;
            m_wIB_ARefVal = 0;
            m_wIC_ARefVal = 0;
            m_wFlux = 0;
            m_wPwmReal = 0;
            m_wIQFDBVal = 0;
            m_wIPDI1Val = 0;
            m_wIPDI2Val = 0;
            m_byOCPVal = 0;
            return 0;
        }
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the verify result held in m_wDownloadFlag: 1 paints green with PASS, and 2 paints
        /// red with FAIL. Both re-enable the verify button, and any other value leaves the display
        /// unchanged. The timer is not stopped here, so the same result is repainted on every tick.
        /// </summary>
        private void Downloadtimer_Tick(object sender, EventArgs e)
        {
            if (m_wDownloadFlag == 1)
             {
                OutputDebugString("1");
                // RGB(0, 255, 0) is pure green, and a new brush is built on each tick where the
                // flag is 1.
                Color color = Color.FromRgb(0, 255, 0);
                Brush brush = new SolidColorBrush(color);
                ellipse_Verify.Fill = brush;
                label_VerifyStatus.Content = "PASS";
                btn_Verify.IsEnabled = true;
            }
            else if (m_wDownloadFlag == 2)
            {
                OutputDebugString("2");
                ellipse_Verify.Fill = Brushes.Red;
                label_VerifyStatus.Content = "FAIL";
                btn_Verify.IsEnabled = true;
            }
            
        }
        /// <summary>
        /// Runs on the UI thread on each timer tick and copies the cached status fields into the
        /// controls. Status 7 is handled as a fault. Speed is scaled from a raw value, and a
        /// stopped motor counts down before its blink ends.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            textBox_MotorStatus.Text = m_byMotorStatus.ToString();
            // update status bar infomation
            StringBuilder strMotorState = new StringBuilder();
            strMotorState.Capacity = 30;
            GetMotorStatusByIndex(strMotorState, m_byMotorStatus);
            lblMessage.Content = strMotorState.ToString();

            TextBlock tbShowLocation = null;
            // Item 5 is the status text added in ExecuteDebugOpt, and it is given the same text as
            // lblMessage.
            tbShowLocation = (TextBlock)statusBar1.Items.GetItemAt(5);
            tbShowLocation.Text = lblMessage.Content.ToString();

            statusBar1.Items.Refresh();

            // 发生故障后的情况
            if (m_byMotorStatus == 7)
            {
                // 马达故障，显示故障信息
                flagEllipse.Fill = Brushes.Red;
                StringBuilder strFault = new StringBuilder();
                strFault.Capacity = 30;
                GetFaultStringByIndex(strFault, m_byFaultStatus);
                textBox_FaultStatus.Text = m_byFaultStatus.ToString();                           

                // In on/off test mode, a fault is counted only when its code differs from the last
                // one counted, so a fault lasting many ticks counts once; codes 3, 3, 5 give two
                // counts. A fault code of 0 clears the stored code, so the same code later counts
                // again. Each count records the executed count, sets speed control to 0, runs
                // ExecuteDebugOperation and saves the remark to m_strFilePath.
                if (m_eBtnOptType == E_BtnOptType.eBtn_OPT_ON_OFF_TEST)
                {
                    if (m_byFaultStatus != 0)
                    {
                        if (m_byOldFaultVal != m_byFaultStatus)
                        {
                            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt++;
                            textBox_FailCnt.Text = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt.ToString();
                            m_wFailRealCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
                            m_byOldFaultVal = m_byFaultStatus;
                            OutputDebugString("old_val" + m_byOldFaultVal.ToString());
                            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = 0;
                            ExecuteDebugOperation();
                            m_strFailRemark = strFault.ToString();
                            OutputDebugString(m_strFailRemark);
                            SaveAsExcel(m_strFilePath);
                        }
                    }
                    else
                    {
                        m_byOldFaultVal = 0;
                        OutputDebugString("clear old_val");
                    }
                }
            }
            else
            {
                //  马达转动时-led应亮黄色色    
                if (m_wRunningSpeed != 0)
                    flagEllipse.Fill = Brushes.YellowGreen;

                StringBuilder strFault = new StringBuilder();
                strFault.Capacity = 30;
                GetFaultStringByIndex(strFault, m_byFaultStatus);
                textBox_FaultStatus.Text = m_byFaultStatus.ToString();
            }
            // Update motor speed
            UInt16 wMotorSpeedVal;
            // The raw speed is scaled with 32767 as full scale, and the cast truncates. For
            // example, a raw value of 16384 with a base of 3000 gives 16384 / 32767 × 3000 ≈
            // 1500.05, which becomes 1500.
            wMotorSpeedVal = (UInt16)(m_wRunningSpeed / 32767f * m_fMotorSpeedBase);

            // After the motor stops, the blink continues for several more ticks. When the counter
            // reaches 1, the blink stops, both lights turn yellow, the read thread is switched off,
            // and the countdown is reset to 6.
            if ((wMotorSpeedVal == 0 && m_byMotorStatus == 0))
            {
                if (myStoryboard != null)
                {
                    if (m_byFlagEllipseStopCnt > 0)
                    {
                        if (m_byFlagEllipseStopCnt == 1)
                        {
                            flagEllipse.Fill = Brushes.Yellow;
                            myStoryboard.Remove(flagEllipse);
                            myStoryboard = null;
                            m_byFlagEllipseStopCnt = 6;
                            Ellipse tbShowStatus1 = (Ellipse)statusBar1.Items.GetItemAt(4);
                            tbShowStatus1.Fill = Brushes.Yellow;

                            TextBlock tbShowLocation1 = null;
                            tbShowLocation1 = (TextBlock)statusBar1.Items.GetItemAt(5);
                            tbShowLocation1.Text = lblMessage.Content.ToString();

                            statusBar1.Items.Refresh();
                            DllDebuggerAPI._sReadThreadEn = 0;
                        }
                    }
                    // This also runs right after the reset, so the stored count becomes 5. The
                    // next stop therefore ends the blink on the fifth tick where speed and status
                    // are both 0, as the count goes 5, 4, 3, 2 and then 1. Ticks with a running
                    // motor leave the count as it is.
                    m_byFlagEllipseStopCnt--;
                }
                else
                {
                    // With no blink running, a stopped motor just keeps the light yellow.
                    if (m_byMotorStatus == 0)
                    {
                        flagEllipse.Fill = Brushes.Yellow;
                    }
                }
            }
       
            // Item 4, the status bar ellipse, copies flagEllipse's fill on every tick, so it
            // follows whichever colour was chosen above.
            Ellipse tbShowStatus = (Ellipse)statusBar1.Items.GetItemAt(4);
            tbShowStatus.Fill = flagEllipse.Fill;

            statusBar1.Items.Refresh();

            // The target speed box shows the truncated scaled speed, not the raw value.
            textBox_TargetSpeed.Text = wMotorSpeedVal.ToString();

            // Update UI
            String strBuffer = String.Format("0x{0:X4}", m_wUDCVal);
            textBox_UDC.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIPDPositionVal);
            textBox_IPDPosition.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wWOUTVal);
            textBox_WOUT.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wUQVal);
            textBox_UQ.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wUDVal);
            textBox_UD.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIA_MaxVal);
            textBox_IAMax.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIB_MaxVal);
            textBox_IBMax.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIC_MaxVal);
            textBox_ICMax.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIA_ARefVal);
            textBox_IAARef.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIB_ARefVal);
            textBox_IBARef.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIC_ARefVal);
            textBox_ICARef.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wFlux);
            textBox_Flux.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wPwmReal);
            textBox_PwmReal.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIQFDBVal);
            textBox_IQFDB.Text = strBuffer;

            strBuffer = String.Format("0x{0:X4}", m_wIPDI1Val);
            textBox_OPDI1.Text = strBuffer;


            strBuffer = String.Format("0x{0:X4}", m_wIPDI2Val);
            textBox_IPDI2.Text = strBuffer;
        }
    }
}
