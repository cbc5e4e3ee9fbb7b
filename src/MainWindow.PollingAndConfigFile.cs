/*
 * Polls a motor driver through a USB debugger library, turns the status block it reads into motor
 * fields, reports the end of a run in the window, and saves, loads or resets the motor parameter
 * set. PollMotorStatus repeats read cycles until cancellation, a failed read or a fault rule ends
 * them. As it goes it fills m_byMotorStatus, m_wRunningSpeed, the other status words and
 * i32LastPollOk, and it returns 0, 1, 2 or -1. CompleteWork takes a worker's outcome (an error, a
 * cancel, or an int Result where 0 means success), colours flagEllipse, counts successes and
 * failures and rebuilds statusBar1. The menu handlers move values between the UI and
 * commonConfigSetting, and Init2DefaultConfig writes fixed defaults into m_sMotorParamCfg; its
 * recovery time of 0 selects the longer wait in the polling loop.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;  // Threading 的命名空间
using ZedGraph;
using System.ComponentModel;
using System.Threading;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.Util;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 获取状态，启动电机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private int PollMotorStatus(object sender, DoWorkEventArgs e)
        {
            
            // e.Argument must hold a boxed int, or this cast throws before any device access
            // happens.
            int i32CycleCnt = (int)e.Argument;
            int resultValue=0;
            // m_byFaultCnt is the standby marker used by the fault rules after decoding. Resetting
            // it here keeps a standby seen in an earlier run from making a zero speed fail this
            // run.
            m_byFaultCnt = 0;
            DllDebuggerAPI.S_ByteArrayDef myReadBuf = new DllDebuggerAPI.S_ByteArrayDef();
            // The decode below reads offsets 0 to 37 of this buffer, so every status field in one
            // cycle comes from the same read.
            myReadBuf.byStatusBuf = new byte[64];
            byte SetOptType = (byte)(DllDebuggerAPI.E_DevOptType.DEV_OPT_RECORD_REG);//set type
            byte SetOptBit = (byte)(DllDebuggerAPI.E_UsbCommand.USB_READ_STATUS_INFO);//set bit
            // The library must be switched to the status-info record before any device read. If it
            // refuses, the method returns 2 at once, leaving i32LastPollOk and all status fields
            // as they were.
            if (!DllDebuggerAPI.DLL_GPLB32SetOptType(SetOptType, SetOptBit))
            {
                resultValue = 2;
                return resultValue;
            }
            // preReg is reused by every pass-through call below. Only the first two entries of its
            // 384-entry arrays are used.
            DllDebuggerAPI.S_PreReg preReg = new DllDebuggerAPI.S_PreReg();
            preReg.adwRegAdd = new uint[128 * 3];
            preReg.adwRegVal =new uint[128*3];
            ClearStatusReg();
            // Each pass reads the status block, decodes it, and then applies the zero-speed and
            // standby rules. The loop has no bound of its own and leaves only by the cancel return
            // or a break.
            for (int i = 0; ; i++)
            {
                try
                {
                   
                    // Cancellation is checked only at the top of a cycle, so a cancel request
                    // waits for the current reads and for any sleep below (up to 5000 ms) to
                    // finish. Setting e.Cancel marks the outcome as cancelled rather than as a
                    // result.
                    if (bw.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return -1;
                    }
                    UInt32 myCnt = 64;
                    int howManyDevice = arrDeviceSN.Count;
                    // With no serial numbers in arrDeviceSN, the fixed default name is used, so
                    // the reads still go to a device of that name.
                    String strDeviceName = (howManyDevice != 0 ? arrDeviceSN.First() : "Selmerel Device1");
                    // While the read thread is switched off, no read happens in this cycle.
                    // resultValue keeps its previous value and the old buffer contents are decoded
                    // again.
                    if (DllDebuggerAPI._sReadThreadEn>0)
                    {
                        // The mode 1 read fills byte 0 of the buffer, and that byte is kept as
                        // m_byOCPVal before the mode 38 reads below reuse the same buffer.
                        myCnt = 110;

                        resultValue = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(strDeviceName, myCnt, ref myReadBuf, 1);

                        m_byOCPVal = myReadBuf.byStatusBuf[0];

                        myCnt = 64;
                        // Up to three attempts at the mode 38 status read and the connection
                        // check. A connection status of 1 counts as a failed attempt: the first
                        // one simply retries, the second rescans the I2C address and device ID,
                        // and the third sets the result to 1. Example: status 1, then 1 with the
                        // rescan clearing it, then 0 on the third pass breaks out with 0.
                        for(int j=0;j<3;j++)
                        {
                            resultValue = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(strDeviceName, myCnt, ref myReadBuf, 38);

                            // A non-zero library code is a USB failure. The read thread is
                            // restored, the user is told, and the result becomes 1, which ends the
                            // whole poll right after this loop.
                            if (resultValue != 0)
                            {
                                RestoreReadThread();
                                MessageBox.Show("usb communication fail.");
                                resultValue = 1;
                                break;
                            }

                            //1. 判断客户是否已经插入
                            m_byCommunicationStatus = 0;
                            // Command 3 is sent with two registers, and slot 1 comes back holding
                            // the connection status. The status is copied before resultValue is
                            // tested, so even a failed call leaves its slot 1 value in
                            // m_byCommunicationStatus.
                            preReg.byRegisterNum = 2;
                            preReg.adwRegVal[0] = 0;
                            preReg.adwRegVal[1] = 1;
                            resultValue = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(3, ref preReg);
                            m_byCommunicationStatus = (byte)preReg.adwRegVal[1];
                            if (resultValue != 0)
                            {
                                RestoreReadThread();
                                MessageBox.Show("usb communication fail.");
                                resultValue = 1;
                                break;
                            }
                            if(m_byCommunicationStatus==1)
                            {
                                if(j==1)//第二次读取失败，重新配置I2C接口
                                {
                                    // The check after the rescan reads m_byCommunicationStatus
                                    // again. Unless the rescan changes that field, it is still 1
                                    // and the poll fails with 1. This path does not call
                                    // RestoreReadThread, unlike the two USB failure paths above.
                                    resultValue= ScanI2CAddrDevID();
                                    if(resultValue!=0)
                                    {
                                        MessageBox.Show("usb communication fail.");
                                        resultValue = 1;
                                        break;
                                    }
                                    if (m_byCommunicationStatus == 1)//配置后还是读取失败，跳出函数
                                    {
                                        resultValue = 1;
                                        break;
                                    }
                                }
                                // A third failed attempt fails the cycle too.
                                else if (j == 2)
                                {
                                    resultValue = 1;
                                }
                            }
                            else
                            {
                                // Any status other than 1 means the device answered. Leaving here
                                // keeps resultValue from the pass-through call, which is 0 at this
                                // point.
                                break;
                            }                            
                        }
                    }
                        
                    // Any non-zero code from the reads above becomes 1 and ends the loop. On
                    // success i32LastPollOk is set to 1 so other code can see that the last cycle
                    // succeeded.
                    if (resultValue == 0)
                    {
                        resultValue = 0;
                        this.i32LastPollOk = 1;
                    }
                    else
                    {
                        resultValue = 1;
                        this.i32LastPollOk = 0;
                        break;
                    }


                    //2. 一次性读取所有状态变量
                    int byIndex = 0;

                    // Words are decoded little-endian from byte pairs, with the higher offset as
                    // the high byte. Example: bytes 4 and 5 holding 0x34 and 0x12 give
                    // m_wRunningSpeed = 0x12 << 8 | 0x34 = 0x1234 = 4660. Bytes 2 and 3 are not
                    // decoded.
                    m_byMotorStatus = myReadBuf.byStatusBuf[byIndex+0];
                    m_byFaultStatus = myReadBuf.byStatusBuf[byIndex + 1];
                    //:运行速度
                    m_wRunningSpeed = (UInt16)(myReadBuf.byStatusBuf[byIndex + 5] << 8 | myReadBuf.byStatusBuf[byIndex + 4]);
                    //UDC：母线电压
                    m_wUDCVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 7] << 8 | myReadBuf.byStatusBuf[byIndex + 6]);
                    //IPD角度
                    m_wIPDPositionVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 9] << 8 | myReadBuf.byStatusBuf[byIndex + 8]);
                    //wout
                    m_wWOUTVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 11] << 8 | myReadBuf.byStatusBuf[byIndex + 10]);
                    //UQ
                    m_wUQVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 13] << 8 | myReadBuf.byStatusBuf[byIndex + 12]);
                    //////////UD
                    m_wUDVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 15] << 8 | myReadBuf.byStatusBuf[byIndex + 14]);
                    /////////////IA_Max、IB_Max、IC_MAX  最初的状态寄存器
                    m_wIA_MaxVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 17] << 8 | myReadBuf.byStatusBuf[byIndex + 16]);
                    m_wIB_MaxVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 19] << 8 | myReadBuf.byStatusBuf[byIndex + 18]);
                    m_wIC_MaxVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 21] << 8 | myReadBuf.byStatusBuf[byIndex + 20]);
                              
                    /////IA_A  IB_A  IC_A
                    m_wIA_ARefVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 23] << 8 | myReadBuf.byStatusBuf[byIndex + 22]);
                    m_wIB_ARefVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 25] << 8 | myReadBuf.byStatusBuf[byIndex + 24]);
                    m_wIC_ARefVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 27] << 8 | myReadBuf.byStatusBuf[byIndex + 26]);
                    m_wFlux = (UInt16)(myReadBuf.byStatusBuf[byIndex + 29] << 8 | myReadBuf.byStatusBuf[byIndex + 28]);
                    m_wPwmReal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 31] << 8 | myReadBuf.byStatusBuf[byIndex + 30]);
                    //IQ_FDB           
                    m_wIQFDBVal = (UInt16)(myReadBuf.byStatusBuf[byIndex + 33] << 8 | myReadBuf.byStatusBuf[byIndex + 32]);
                    //IPD输出值
                    m_wIPDI1Val = (UInt16)(myReadBuf.byStatusBuf[byIndex + 35] << 8 | myReadBuf.byStatusBuf[byIndex + 34]);
                    ////IPD二次检测值
                    m_wIPDI2Val = (UInt16)(myReadBuf.byStatusBuf[byIndex + 37] << 8 | myReadBuf.byStatusBuf[byIndex + 36]);
                                 
                    // This only applies after a standby status was seen in an earlier cycle. A
                    // zero speed then marks the run as failed and ends it after this cycle, unless
                    // the standby branch below resets the result in this same cycle.
                    if ((m_byFaultCnt == 1) && (m_wRunningSpeed == 0)) //欠压第二次读取时速度为0获取保护回复时间大于0，从欠压停止恢复进入到看门狗停止之间间隔时间大于100MS内，这样才不会被读取到
                    {
                        resultValue = 1;//发生故障时，就结束
                    }
                    // Motor status 7 clears any failure from this cycle, including the zero-speed
                    // one just above. It then waits before the next read and arms m_byFaultCnt.
                    // The wait is 800 ms for fault 4 or 8 with a non-zero recovery time, and 5000
                    // ms otherwise.
                    if (m_byMotorStatus == 7)//待机状态
                    {                            
                        resultValue = 0;
                        if (m_byFaultStatus == 4 || m_byFaultStatus == 8)//欠压或看门狗状态，检测发生故障且发生欠压之后速度为0之后间隔100ms认为进入看门狗 
                        {
                            // byVolatageRevTime is 0 in Init2DefaultConfig, so with default
                            // parameters a fault of 4 or 8 takes the 5000 ms wait.
                            if (m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime == 0) //恢复时间为0时，欠压到看门狗相应间隔时间延长5S
                                System.Threading.Thread.Sleep(5000);  //经实测欠压保护恢复为0，自动重启时间为5s(当欠压恢复间隔为0时)
                            else
                                System.Threading.Thread.Sleep(800);//为了看到看门狗恢复过程，延长检测时间
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(5000);//如果读取到案件复位指令，认为是欠压，延长5s读取信息
                        }
                        // Nothing in the loop clears m_byFaultCnt once it is 1. For the rest of
                        // the run, every later cycle that reads speed 0 without standby status
                        // fails.
                        m_byFaultCnt = 1;
                    }
                    // Only the zero-speed rule can bring a non-zero result here, because a failed
                    // read has already left the loop above.
                    if (resultValue != 0)
                        break;
                }
                catch (Exception)
                {
                }
                              
            }// end of for

            // This line is reached only after a break, and each break comes with resultValue 1, so
            // this returns 1. Exceptions thrown inside a cycle are swallowed by the empty catch,
            // and the loop simply runs its next cycle.
            return resultValue;
        }//End of PollMotorStatus

        #region 后台线程运行完成之后处理情况
        /// <summary>
        /// Runs once a worker run ends and picks one of three outcomes from the event args. The
        /// third branch requires e.Result to be a boxed int, or the cast throws.
        /// </summary>
        public void CompleteWork(object sender, RunWorkerCompletedEventArgs e)
        {
            //计算运行时间间隔
            dtEndTime = DateTime.Now;
            TimeSpan TimeSpan = dtEndTime.Subtract(dtBeginTime);
            String strRunTmieTotal = TimeSpan.ToString();
            // The TimeSpan text is cut to its first 11 characters. Example: 00:01:23.4567890
            // becomes 00:01:23.45, which is shown as the elapsed time.
            String strRunTmie = strRunTmieTotal.Substring(0, 11);
            
            if (e.Error != null)
            {
                // An error only marks the window red and shows the message. The status bar,
                // counters and animations stay as they were.
                lblMessage.Content = "ERROR";
                flagEllipse.Fill = Brushes.Red;
                string str = String.Format("An error occurred: {0}", e.Error.Message);
                MessageBox.Show(str);
            }
            else if (e.Cancelled == true)
            {
                // A cancel is shown as PAUSE in blue, and neither counter changes. Only
                // myStoryboard is removed here; myStaustStoryboard is left untouched, unlike in
                // the finished branch.
                lblMessage.Content = "PAUSE";
                flagEllipse.Fill = Brushes.Blue;

                if (myStoryboard != null)
                {
                    myStoryboard.Remove(flagEllipse);
                    myStoryboard = null;
                }

                // The status bar is rebuilt from scratch in a fixed order: device label, state
                // text, elapsed label, elapsed value, a small ellipse copying flagEllipse's fill,
                // and the state message.
                statusBar1.Items.Clear();

                TextBlock page1Label = new TextBlock();
                page1Label.Text = "Device:";
                page1Label.Width = 50;
                statusBar1.Items.Add(page1Label);

                TextBlock page1Value = new TextBlock();
                page1Value.Text = "Pause...";
                page1Value.Width = 70;
                statusBar1.Items.Add(page1Value);

                TextBlock page2Label = new TextBlock();
                page2Label.Text = "Elaps Time:";
                page2Label.Width = 80;
                statusBar1.Items.Add(page2Label);

                TextBlock page2Value = new TextBlock();
                page2Value.Text = strRunTmie;
                page2Value.Width = 80;
                statusBar1.Items.Add(page2Value);

                Ellipse flagEllipse2 = new Ellipse();
                flagEllipse2.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                flagEllipse2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                flagEllipse2.Width = 12;
                flagEllipse2.Height = 12;
                // The fill is copied after flagEllipse was made blue above, so the small ellipse
                // shows the pause colour.
                flagEllipse2.Fill = flagEllipse.Fill;

                da.AutoReverse = false;
                statusBar1.Items.Add(flagEllipse2);

                TextBlock statusBarText = new TextBlock();
                // lblMessage was set to PAUSE above, so this entry reads PAUSE.
                statusBarText.Text = lblMessage.Content.ToString();
                statusBar1.Items.Add(statusBarText);
            }
            else
            {
                // A Result of 0 counts as success: green fill, m_i32SuccCnt incremented and
                // m_dwOkFailFlag set to 0. Any other value counts as failure: red fill,
                // m_i32FailCnt incremented and the flag set to 1.
                if (0 == (int)e.Result)
                {
                    da.AutoReverse = false;
                    Color color = Color.FromRgb(0, 255, 0);
                    SolidColorBrush new_brush = new SolidColorBrush(color);
                    flagEllipse.Fill = new_brush;
                    m_i32SuccCnt++;
                    this.m_dwOkFailFlag = 0;
                }
                else
                {
                    flagEllipse.Fill = Brushes.Red;
                    m_i32FailCnt++;
                    this.m_dwOkFailFlag = 1;
                }
                statusBar1.Items.Clear();

                TextBlock page1Label = new TextBlock();
                page1Label.Text = "Device:";
                page1Label.Width = 50;
                page1Label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                statusBar1.Items.Add(page1Label);

                TextBlock page1Value = new TextBlock();
                page1Value.Text = "Stop...";
                page1Value.Width = 70;
                page1Value.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                page1Value.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                statusBar1.Items.Add(page1Value);

                TextBlock page2Label = new TextBlock();
                page2Label.Text = "Elaps Time:";
                page2Label.Width = 80;
                statusBar1.Items.Add(page2Label);

                TextBlock page2Value = new TextBlock();
                page2Value.Text = strRunTmie;
                page2Value.Width = 80;
                statusBar1.Items.Add(page2Value);

                Ellipse flagEllipse2 = new Ellipse();
                flagEllipse2.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                flagEllipse2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                flagEllipse2.Width = 12;
                flagEllipse2.Height = 12;
                // The fill is copied after the success or failure colour was chosen, so the small
                // ellipse matches the run's outcome.
                flagEllipse2.Fill = flagEllipse.Fill;

                da.AutoReverse = false;

                statusBar1.Items.Add(flagEllipse2);

                TextBlock statusBarText = new TextBlock();

                // The message label is shown only on success; a failed run gets a blank entry of
                // the same width.
                if (0 == (int)e.Result)
                {
                    statusBarText.Text = lblMessage.Content.ToString();
                }
                else
                {
                    statusBarText.Text = " ";
                }

                statusBarText.Width = 80;
                statusBar1.Items.Add(statusBarText);

                // Both animations are removed and the progress bar is reset to 0, so the next run
                // starts with no animation and an empty bar.
                if (myStoryboard != null)
                {
                    myStoryboard.Remove(flagEllipse);
                    myStoryboard = null;
                }
                myStaustStoryboard.Remove(StatusLed);
                myStaustStoryboard = null;
                progressBar1.Value = 0;
            }
        }//end of CompleteWork.

        #endregion

        #region 菜单和工具栏      
        //文件菜单保存单击事件
        private void MenuSave_Click(object sender, RoutedEventArgs e)
        {
            int resultValue = 0;
            SaveFileDialog SaveUserCfgfileDialog = new SaveFileDialog();
            SaveUserCfgfileDialog.Filter = "pfd files(*.pfd)|*.pfd";
            SaveUserCfgfileDialog.FilterIndex = 1;
            SaveUserCfgfileDialog.RestoreDirectory = true;            
            // The UI is converted into parameters, and the log flag is taken from the
            // simulate-communication checkbox, before the dialog opens. Both therefore change in
            // commonConfigSetting even if the user cancels the dialog.
            ConverUIToParam();
            commonConfigSetting.m_byLogEn = cst_Disable;//关闭通信相关脚本记录
            if (checkBox_SimulateComm.IsChecked == true)
            {
                commonConfigSetting.m_byLogEn = cst_Enable;
            }
            if (SaveUserCfgfileDialog.ShowDialog() == true)
            {
                // Only after a file is chosen are the UI values copied into the user config and
                // written to that path.
                UpdateUIDataToUserCfg();
                resultValue = SaveSpecifyConfig(SaveUserCfgfileDialog.FileName.ToString());
            }            
        }
        //保存配置文件函数
        public int SaveSpecifyConfig(String filename)
        {
            // Returns 1 when there is no config object; otherwise it returns SaveConfig's code
            // unchanged.
            int i32ResultValue = 0;
            if (commonConfigSetting == null)
                return 1;
            i32ResultValue = commonConfigSetting.SaveConfig(filename);
            if (i32ResultValue != 0)
            {
                return i32ResultValue;
            }
            return i32ResultValue;
        }

        // 文件菜单打开单击事件
        private void menuOpen_Click(object sender, RoutedEventArgs e)
        {
            int iRtnCode = 0;
            OpenFileDialog OpenFile = new OpenFileDialog();
            // The start folder is UserConfigFile under the process's current working directory,
            // which can differ from the folder of the executable.
            OpenFile.InitialDirectory = System.Environment.CurrentDirectory + "\\UserConfigFile";
            OpenFile.Filter = "pfd files(*.Pfd,*.pfd)|*.Pfd;*pfd|All files (*.*)|*.*";
            OpenFile.FilterIndex = 1;
            OpenFile.RestoreDirectory = true;
            if (OpenFile.ShowDialog() == true)
            {
                // The UI is cleared before loading, so after a failed load the UI holds only what
                // LoadDefaultConfig puts back.
                ClearUIContent();
                iRtnCode = OpenSpecifyConfig(OpenFile.FileName);
                // As at start, a file that fails to load gives the default config.
                if (iRtnCode != 0)
                {
                    LoadDefaultConfig();
                    // Returning here skips the checkbox update, so the checkbox keeps its previous
                    // state.
                    return;
                }
                UpdateUserConfigToUI();

                // The checkbox mirrors m_byLogEn from the loaded file. It is unchecked unless the
                // file stored cst_Enable, the same flag MenuSave_Click writes from this checkbox.
                checkBox_SimulateComm.IsChecked = false;                             
                if (commonConfigSetting.m_byLogEn == cst_Enable)
                {
                    checkBox_SimulateComm.IsChecked = true;
                }
            }
        }
        //初始化默认参数
        public int Init2DefaultConfig()
        {
            //外围器件配置初始化
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = 4;//电机极对数
            // Each assignment overwrites what a loaded file or the UI put into m_sMotorParamCfg.
            // The method touches neither the UI nor commonConfigSetting, so a caller must refresh
            // the UI itself to show these values.
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu = 17.2f;//电阻
            m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan = 0.005f;//电感
            m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi = 3.625f;//反电动势系数                                             
            m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu = 0.5f;//采样电阻
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = 2;//电流采样比例
            //基本控制配置初始化
            m_sMotorParamCfg.m_sFocParamCfg.byFreqBase = 4;//软件控制周期
            m_sMotorParamCfg.m_sFocParamCfg.bySvpwm = 0;//SPWM or SVPWM
            m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn = 0;//静音模式
            m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = 2;//带宽限制模式
            m_sMotorParamCfg.m_sFocParamCfg.wEbw = 550;//带宽限制频率
            m_sMotorParamCfg.m_sFocParamCfg.byEkNum = 0;//弱磁模式
            m_sMotorParamCfg.m_sFocParamCfg.fAtoBw = 40;//BEMF强度
            m_sMotorParamCfg.m_sFocParamCfg.bySpdBw = 15;//BEMF滤波值
            m_sMotorParamCfg.m_sFocParamCfg.bySampleTime = 18;//电流采样时间
            // Start-up defaults in this group follow.
            m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet = 0;//启动期间处于转子角度滞后，通过此参数减少失步风险
            //IPD配置初始化
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn = 0;//IPD使能
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet = 10;//IPD电流设置
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn = 0;//IPD测试使能
            m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle = 180;//IPD 检测角度
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn = 0;//充电之前位置示预定位使能
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = 3;//预定位电压
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = 3;//预定位时间
            //启动过程关键参数配置初始化
            m_sMotorParamCfg.m_sStartCfg.fStartCurrent = 0.08f;//启动过程阶段1最下限电流
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx = 5;//启动过程阶段1最下限电加速
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx = 2;//启动过程阶段1最最小值电加速
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx = 1;//启动过程阶段1最大值电加速
            m_sMotorParamCfg.m_sStartCfg.byCloSpeed = 1;//阶段二转阶段三切换的速度值，换算关系为：1对应（8对极120）HZ
            m_sMotorParamCfg.m_sStartCfg.byStartDuty = 3;//启动时的占空比
            m_sMotorParamCfg.m_sStartCfg.byStartDutyInc = 3;//启动时占空比递增速率
            //运行参数配置初始化
            m_sMotorParamCfg.m_sRunCfg.byControlMode = Speed_LOOP;//0：转矩控制，使用电流环;1：转矩控制，不使用电流环;2：速度开环模式，直接使用各参数值;3：风扇开环模式，直接使用各参数值
            m_sMotorParamCfg.m_sRunCfg.fDqKp = 0.5f;//IPD参数前馈值
            m_sMotorParamCfg.m_sRunCfg.fDqKi = 0.03f;//BEMF参数前馈值
            m_sMotorParamCfg.m_sRunCfg.byRamInc = 5;//斜坡递增速率
            m_sMotorParamCfg.m_sRunCfg.fWKp = 1.6f;//直线开环属性之转速PID参数Kp
            m_sMotorParamCfg.m_sRunCfg.fWKi = 0.03f;//直线开环属性之转速PID参数Ki
            m_sMotorParamCfg.m_sRunCfg.byWoutMax = 4;//直线开环属性之Wout最大值
            m_sMotorParamCfg.m_sRunCfg.wMinDuty = 20;//直线开环属性之最小值占空比,>0
            // Each default min and max pair below keeps min under max: duty 20 to 90, current 0.01
            // to 0.4, speed 310 to 1650.
            m_sMotorParamCfg.m_sRunCfg.wMaxDuty = 90;//直线开环属性之最大值占空比,>0
            m_sMotorParamCfg.m_sRunCfg.fMinCurrent = 0.01f;//直线开环属性之最小值电流,>0
            m_sMotorParamCfg.m_sRunCfg.fMaxCurrent = 0.4f;//直线开环属性之最大值电流,>0
            m_sMotorParamCfg.m_sRunCfg.wMinSpeed = 310;//直线开环属性之最小值转速,>0
            m_sMotorParamCfg.m_sRunCfg.wMaxSpeed = 1650;//直线开环属性之最大值转速,>0
            m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent = 0.01f;//正弦波开环属性之最小值电流
            m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent = 0.07f;//正弦波开环属性之最大值电流
            m_sMotorParamCfg.m_sRunCfg.wLimitSpeed = 2000;//运行时，最大转速检测

            //风车启动初始化
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn = 1;//风车开关
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn = 1;//风车运行之中刹车使能
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode = 0;//风车开关刹车模式
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime = 2;//风车启动时间
            m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = 3;//反转刹车限定转速
            m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime = 3;//刹车时间

            //其他参数配置初始化
            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = SpdCtrlM_I2C;//速度控制方式
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode = 0;//这三个接口不能同时使用，优先权：PWM 设置关断>比较器设置关断>阈值设置关断，三个接口都不用请配置为 0
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr = 8;//PWM调速模式下输入低电平占空比设置
            m_sMotorParamCfg.m_sOhterCfg.byFgRd = 1;//FG 输出方式选择
            m_sMotorParamCfg.m_sOhterCfg.byFgSet = 1;//FG 输出比例设置
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = 2;//FG 输出 FGSOUT_MUL, n<=2^16,范围 1~65536
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = 2;//FG 输出 FGSOUT_DIV, n<=2^16,范围 1~65536
            m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax = 1;//启动过程最大占空比
            m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = 0;//FUN3 输入 PWM 占空比由大到小与由小到大转速变量调节方式

            //保护调节
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = 1;//错误次数
            m_sMotorParamCfg.m_sProtectCfg.byLock0 = 0;//对小转速堵转保护值进行关闭配置
            m_sMotorParamCfg.m_sProtectCfg.byLock1 = 0;//对大转速堵转保护值进行关闭配置
            m_sMotorParamCfg.m_sProtectCfg.byLock2 = 0;//对失速保护检测功能进行关闭配置
            m_sMotorParamCfg.m_sProtectCfg.byLock3 = 0;//对角度差进行关闭配置
            m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn = 0;//对堵转一段时间后的掉相情况进行关闭配置
            m_sMotorParamCfg.m_sProtectCfg.byLockSetMode = 1;//锁定方式控制
            m_sMotorParamCfg.m_sProtectCfg.wLockFlux = 25;//失速磁链阈值
            m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed = 160;//小转速堵转最小速度值，>0
            m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed = 6240;//大转速堵转速度阈值是模拟控制时最大转速的120%，PWM控制时根据PWM输入换算得到保护阈值。
            m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet = 10;//皆为电机最小转速的最大值的120%，PWM控制时根据PWM输入换算得到保护阈值
            m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent = 0.02f;//掉相最小电流阈值
            // The default trigger current of 0.035 stays above the 0.02 minimum, as the comment
            // requires.
            m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent = 0.035f;//触发掉相检测电流阈值，掉相检测，需要设置>fLpLowCurrent的值
            // PollMotorStatus reads this value after a standby with fault 4 or 8: 0 gives a 5000
            // ms wait, and any other value gives 800 ms.
            m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime = 0;//欠压错误恢复时间

            //用户状态相关配置
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn = 0;//处于低功耗模式
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn = 1;//使能外部上拉，Pin_29
            string strTemp = "0x00";
            // Convert.ToByte with base 16 accepts the 0x prefix, so "0x00" gives 0. The base must
            // match each string: "50" read in base 16 would give 80 instead of 50.
            byte byTempVal = Convert.ToByte(strTemp, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = byTempVal;//软件scl从机地址
            strTemp = "0x00";
            byTempVal = Convert.ToByte(strTemp, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = byTempVal;//软件scl用户标签UID最低位
            strTemp = "50";
            byTempVal = Convert.ToByte(strTemp, 10);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byTempVal;//FUN5端输入FG（约为8对磁极方波）输出频率,减半1
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug = 0;//SPI接口输出状态使能
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir = 0;//换向
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = 0;//双向调速
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = 0;//功能未定义（保留为0）

            //特殊功能控制相关配置
            m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = 0;       //内外电压切换 0-->内部，1-->外部
            m_sMotorParamCfg.m_eSpecialRegCfg.byPiSatEn = 1;             //PI输出限幅
            m_sMotorParamCfg.m_eSpecialRegCfg.byCpCkSel = 0;             //时钟源选择
            m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM = 0;             //窗口时间
            m_sMotorParamCfg.m_eSpecialRegCfg.byCloseLoopDis = 0;        //close loop错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byOutpuFixed = 0;          //输出限幅是否开启
            m_sMotorParamCfg.m_eSpecialRegCfg.byOmegaFixed = 0;          //速度拆相反速度限制是否开启
            m_sMotorParamCfg.m_eSpecialRegCfg.byOpenLoopDis = 0;         //堵转检测与风车启动检测中open loop错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byCuovDis = 0;             //CUOV错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byUvolDis = 0;             //UVOL错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byOvolDis = 0;             //OVOL错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis = 0;              //TSD错误恢复禁止
            m_sMotorParamCfg.m_eSpecialRegCfg.byWkBtEn = 1;              //在刹车时FG恢复FG输入
            //启停老化测试配置
            m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = 0;          //启停老化使能          
            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = 100;          //启动占空比最大值
            // Durations count 20 ms units, so these defaults give a 100 ms start and a 200 ms
            // stop.
            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = 5;        //启动时间，20ms为一个单位
            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = 0;             //刹车最大占空比           
            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = 10;        //刹车时间，20ms为一个单位
            m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = 100;         //总共设置次数
            // The executed and fail counters start at 0 of a 100-cycle total, so applying the
            // defaults also resets the on-off test progress.
            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = 0;           //已经执行的次数
            m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = 0;               //失败的次数
            // No path returns anything but 0.
            return 0;
        }
        #endregion        
    }//End of class
}
