/*
 * Runs the main window's motor status display, USB debugger tracking and shutdown. Device-change
 * messages reach WndProc through a hook added on SourceInitialized. WndProc then sets
 * i32DevChangeFlag to tell EnumDevice whether to add or release debuggers. EnumDevice keeps
 * arrDeviceSN, arrPortMapInfo and m_DevList in step, and moves removed entries into the pull-out
 * lists that PulloutUSBDevice reads. Connecting or disconnecting rebuilds the status bar in the
 * layout InitUserControl first creates, and turns the device buttons on or off. On close, the
 * on-screen settings are saved to a fixed config file, the worker thread is stopped and the
 * application shuts down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Runtime;
using System.Windows.Interop;
using System.Windows.Threading;
using System.IO;

using EvlaRel.Properties;

using System.Threading;
using System.Linq;

using System.Diagnostics;

using ZedGraph;
using System.Reflection.Emit;
using System.Drawing.Imaging;


namespace EvlaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
                 
    public partial class MainWindow : Window
    {
        #region Control Mode Setting
        /// <summary>
        /// Shows the selected control mode's limit pair in the shared MinSpeed/MaxSpeed labels,
        /// unit labels and text boxes, so four modes reuse one pair of controls. With bDefaultParam
        /// set, all eight run limits in m_sMotorParamCfg.m_sRunCfg are first reset from resources,
        /// not only the pair for the selected mode. Always returns 0.
        /// </summary>
        private int HandleControlModeShow(byte byCtrlMode, bool bDefaultParam)
        {
            byte byControlMode = 0;
            byControlMode = byCtrlMode;
            
            if (bDefaultParam)
            {
                // UInt16.Parse and float.Parse throw on resource text that is not a number, and
                // FindResource throws on a missing key, so a bad default stops the method before
                // any label changes.
                m_sMotorParamCfg.m_sRunCfg.wMinDuty         = UInt16.Parse((string)FindResource("Cfg_RunMinDuty"));
                m_sMotorParamCfg.m_sRunCfg.wMaxDuty         = UInt16.Parse((string)FindResource("Cfg_RunMaxDuty"));
                m_sMotorParamCfg.m_sRunCfg.fMinCurrent      = float.Parse((string)FindResource("Cfg_RunMinCurrent"));
                m_sMotorParamCfg.m_sRunCfg.fMaxCurrent      = float.Parse((string)FindResource("Cfg_RunMaxCurrent"));
                m_sMotorParamCfg.m_sRunCfg.wMinSpeed        = UInt16.Parse((string)FindResource("Cfg_RunMinSpeed"));
                m_sMotorParamCfg.m_sRunCfg.wMaxSpeed        = UInt16.Parse((string)FindResource("Cfg_RunMaxSpeed"));
                m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent  = float.Parse((string)FindResource("Cfg_RunMinWindCurrent"));
                m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent  = float.Parse((string)FindResource("Cfg_RunMaxWindCurrent"));
            }


            // Any mode value other than the first three falls into the final wind-current branch
            // rather than being rejected.
            if (byControlMode == Voltage_LOOP) //Duty Control -> 0
            {
                label_MinSpeed.Content                  = "MinDuty";
                label_MaxSpeed.Content                  = "MaxDuty";
                label_MinSpeed_rpmUnit.Content          = "%";
                label_MaxSpeed_rpmUnit.Content          = "%";
                // With defaults, the box shows the resource text itself rather than the parsed
                // field, so "1.50" stays "1.50" instead of the "1.5" that the stored float would
                // print.
                textBox_MinSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMinDuty"))
                    : m_sMotorParamCfg.m_sRunCfg.wMinDuty.ToString();
                textBox_MaxSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMaxDuty"))
                    : m_sMotorParamCfg.m_sRunCfg.wMaxDuty.ToString();
               
            }
            else if (byControlMode == Current_LOOP) //Current Control -> 1
            {
                label_MinSpeed.Content                  = "MinCurrent";
                label_MaxSpeed.Content                  = "MaxCurrent";
                label_MinSpeed_rpmUnit.Content          = "A";
                label_MaxSpeed_rpmUnit.Content          = "A";
                textBox_MinSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMinCurrent"))
                    : m_sMotorParamCfg.m_sRunCfg.fMinCurrent.ToString();
                textBox_MaxSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMaxCurrent"))
                    : m_sMotorParamCfg.m_sRunCfg.fMaxCurrent.ToString();

            }
            else if (byControlMode == Speed_LOOP) //Speed Control -> 2
            {
                label_MinSpeed.Content                  = "MinSpeed";
                label_MaxSpeed.Content                  = "MaxSpeed";
                label_MinSpeed_rpmUnit.Content          = "rpm/min";
                label_MaxSpeed_rpmUnit.Content          = "rpm/min";
                textBox_MinSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMinSpeed"))
                    : m_sMotorParamCfg.m_sRunCfg.wMinSpeed.ToString();
                textBox_MaxSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMaxSpeed"))
                    : m_sMotorParamCfg.m_sRunCfg.wMaxSpeed.ToString();

            }
            else //WindCurrent Ctrl Mode -> 3
            {
                label_MinSpeed.Content                  = "MinWindCurrent";
                label_MaxSpeed.Content                  = "MaxWindCurrent";
                label_MinSpeed_rpmUnit.Content          = "A";
                label_MaxSpeed_rpmUnit.Content          = "A";
                textBox_MinSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMinWindCurrent"))
                    : m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent.ToString();
                textBox_MaxSpeed.Text                   = bDefaultParam
                    ? ((string)FindResource("Cfg_RunMaxWindCurrent"))
                    : m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent.ToString();
            }

            return 0;
        }
        #endregion
        /// <summary>
        /// Saves the current settings and stops the background timer thread before closing. Every
        /// step sits inside one try, so any exception is logged and the application still shuts
        /// down.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // When initialisation never completed, nothing is released, saved or stopped, and
                // the window goes straight to Shutdown.
                if (m_isInitialized)
                {
                    DllDebuggerAPI.DLL_GPL32DownloadUninitUSBAgentLib();
                    string strConfigPath;
                    int i32Result = 0;
                    string pathConfigFile;
                    pathConfigFile = Settings.Default.CurrentConfig;
                    // These two calls run before SaveSpecifyConfig, so the save sees the values
                    // they produce from the UI.
                    ConverUIToParam();
                    UpdateUIDataToUserCfg();
                    // The log flag is reset to disabled on every close and set to enabled only
                    // when checkBox_SimulateComm is checked.
                    commonConfigSetting.m_byLogEn = cst_Disable;
                    if (checkBox_SimulateComm.IsChecked == true)
                    {
                        commonConfigSetting.m_byLogEn = cst_Enable;
                    }

                    // The close-time config always goes to this one file under UserConfigFile in
                    // the current directory, overwriting the previous close's file.
                    strConfigPath = Environment.CurrentDirectory + "\\UserConfigFile\\FTClosedConfig.pfd";
                    i32Result = SaveSpecifyConfig(strConfigPath);

                    // Only a zero result makes this file the CurrentConfig. A failed save leaves
                    // Settings pointing at whatever file was current before.
                    if (i32Result == 0)
                    {
                        Settings.Default.CurrentConfig = strConfigPath;
                        Settings.Default.Save();
                    }

                    // make sure timer thread state is resume
                    OnTimer.Stop();
                    OffTimer.Stop();
                    // A suspended thread is resumed before Abort. m_bFinishedTest is set and
                    // wTotalSetCnt is zeroed first, so the thread wakes with the test marked
                    // finished and no cycles left to run.
                    if (timeThread.ThreadState == System.Threading.ThreadState.Suspended)
                    {
                        m_bFinishedTest = true;
                        m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = 0;
                        timeThread.Resume();
                    }
                    // but we prefer abort() than suspend()
                    timeThread.Abort();
                    // Join blocks the UI thread until the aborted thread has actually ended, so
                    // Shutdown does not race a thread that is still running.
                    if (timeThread.IsAlive) timeThread.Join();
                }
            }
            catch (Exception e2)
            {
                LOG.Write(e2.ToString());
            }
            // Reached on every path, including after a logged exception or when m_isInitialized is
            // false.
            Application.Current.Shutdown();
        }
       
        /// <summary>
        /// Resets the six fault lamps to gray. GetFaultStringByIndex calls it first, so lamps from
        /// an earlier fault word never stay red.
        /// </summary>
        private void InitStautsDisplay()
        {
            ellipse_DuZhan.Fill = Brushes.LightGray;
            ellipse_LossPhase.Fill = Brushes.LightGray;
            ellipse_UnderVoltage.Fill = Brushes.LightGray;
            ellipse_OverVoltage.Fill = Brushes.LightGray;
            ellipse_OverTemp.Fill = Brushes.LightGray;
            ellipse_OverCurrent.Fill = Brushes.LightGray;
        }
        
        /// <summary>
        /// byFaultBits is a fault bit mask. Bits 0 to 5 map to Stall, PhaseLoss, UVLO, OVLO, TSD and
        /// OCP, and higher bits are ignored. Each set bit appends its name and turns its lamp red.
        /// All lamps go gray first. For example, 0x05 appends "StallUVLO" and lights the stall and
        /// undervoltage lamps. Always returns true.
        /// </summary>
        private bool GetFaultStringByIndex(StringBuilder strBuildTmp, byte byFaultBits)
        {
            int i = 0;
            byte byMask = 0;
            InitStautsDisplay();
            // A zero fault word returns after the lamps are grayed and leaves the builder exactly
            // as passed in.
            if (byFaultBits == 0) return true;

            for (i = 0; i < 6; i++)
            {
                // Tests one bit per pass. At i = 2 the mask is 0x04, so a word of 0x05 matches at
                // i = 0 and i = 2 only.
                byMask = (byte)(byFaultBits & (0x01 << i));
                if (byMask > 0)
                {
                    switch (i)
                    {
                        case 0:
                            strBuildTmp.Append("Stall");
                            ellipse_DuZhan.Fill = Brushes.Red;
                            break;
                        case 1:
                            strBuildTmp.Append("PhaseLoss");
                            ellipse_LossPhase.Fill = Brushes.Red;
                            break;
                        case 2:
                            strBuildTmp.Append("UVLO");
                            ellipse_UnderVoltage.Fill = Brushes.Red;
                            break;
                        case 3:
                            strBuildTmp.Append("OVLO");
                            ellipse_OverVoltage.Fill = Brushes.Red;
                            break;
                        case 4:
                            strBuildTmp.Append("TSD");
                            ellipse_OverTemp.Fill = Brushes.Red;
                            break;
                        case 5:
                            strBuildTmp.Append("OCP");
                            ellipse_OverCurrent.Fill = Brushes.Red;
                            break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces the builder's whole content with the status name for byIndex 0 to 9 and always
        /// returns true. For any other index the builder is emptied and its old text written back,
        /// so it ends unchanged.
        /// </summary>
        private bool GetMotorStatusByIndex(StringBuilder strBuildTmp, byte byIndex)
        {
            // strTmp keeps the original length for the Remove below. strStatus starts as that same
            // text, which is why an unmatched index falls back to it.
            string strTmp = strBuildTmp.ToString();
            string strStatus = strBuildTmp.ToString();
            switch (byIndex)
            {
                case 0:
                    strStatus = "IDLE";
                    break;
                case 1:
                    strStatus = "INITIAL";
                    break;
                case 2:
                    strStatus = "RSD";
                    break;
                case 3:
                    strStatus = "START";
                    break;
                case 4:
                    strStatus = "RUN";
                    break;
                case 5:
                    strStatus = "BRAKE";
                    break;
                case 6:
                    strStatus = "ALIGN";
                    break;
                case 7:
                    strStatus = "FAULT";
                    break;
                case 8:
                    strStatus = "SLEEP";
                    break;
                case 9:
                    strStatus = "RPD";
                    break;
            }
            int i32Len = strTmp.Length;
            // Passing 4 to a builder holding "IDLE" removes those four characters and leaves
            // "RUN"; passing 12 removes "IDLE" and appends "IDLE" back.
            if (i32Len > 0) strBuildTmp.Remove(0, i32Len);
            strBuildTmp.Append(strStatus);
            return true;
        }

        // Test Just Display in UI,not by the real driver ICc
        private int JustTestStatusDisplay(int i32Index)
        {
            // Each index from 0 to 14 sets a fixed status, fault word and speed. Indices 7 to 12
            // all give status 7, with exactly one fault bit each (1, 2, 4, 8, 16, 32), so each one
            // lights a single lamp in GetFaultStringByIndex. Any other index leaves the three
            // fields untouched. Always returns 0.
            switch (i32Index)
            {
                case 0:
                    m_byMotorStatus   = 0;
                    m_byFaultStatus   = 0;
                    m_wRunningSpeed   = 128;
                    break;
                case 1:
                    m_byMotorStatus   = 1;
                    m_byFaultStatus   = 0;
                    m_wRunningSpeed   = 256;
                    break;
                case 2:
                    m_byMotorStatus   = 2;
                    m_byFaultStatus   = 0;
                    m_wRunningSpeed   = 512;
                    break;
                case 3:
                    m_byMotorStatus = 3;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 1024;
                    break;
                case 4:
                    m_byMotorStatus = 4;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 2048;
                    break;
                case 5:
                    m_byMotorStatus = 5;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 4096;
                    break;
                case 6:
                    m_byMotorStatus = 6;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 4608;
                    break;

                case 7:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 1;
                    m_wRunningSpeed = 5120;
                    break;
                case 8:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 2;
                    m_wRunningSpeed = 6144;
                    break;
                case 9:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 4;
                    m_wRunningSpeed = 8192;
                    break;
                case 10:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 8;
                    m_wRunningSpeed = 9216;
                    break;
                case 11:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 16;
                    m_wRunningSpeed = 10240;
                    break;
                case 12:
                    m_byMotorStatus = 7;
                    m_byFaultStatus = 32;
                    m_wRunningSpeed = 12288;
                    break;
                case 13:
                    m_byMotorStatus = 8;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 12800;
                    break;
                case 14:
                    m_byMotorStatus = 9;
                    m_byFaultStatus = 0;
                    m_wRunningSpeed = 16384;
                    break;
                default:
                    break;
            }

            return 0;
        }

        public void InitControlEvent()
        {
            // The message hook can only be attached once the window's HwndSource exists, so it is
            // added in the SourceInitialized handler. This registration must happen before that
            // event fires.
            this.SourceInitialized += new EventHandler(win_SourceInitialized);  
        }

        public void InitUserControl()
        {          
            btnDebug.IsEnabled = false;
            btnStop.IsEnabled = false;
            btnRead.IsEnabled = false;
            btnDownload.IsEnabled = false;
            btn_ReadID.IsEnabled = false;
            btn_WriteID.IsEnabled = false;
            m_i32TotalCnt = 0;
            m_i32SuccCnt = 0;
            m_i32FailCnt = 0;
    

            // Clearing first keeps repeated calls from stacking duplicate items. EnumDevice
            // rebuilds this same seven-item order when a device connects or disconnects.
            statusBar1.Items.Clear();
            TextBlock textBlock = new TextBlock();
            textBlock.Text = "Device:";
            textBlock.Width = 50;
            statusBar1.Items.Add(textBlock);
            TextBlock textBlockDevSta = new TextBlock();
            textBlockDevSta.Text = "Disconnected";
            textBlockDevSta.Width = 80;
            statusBar1.Items.Add(textBlockDevSta);

            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = "Elaps Time:";
            textBlock2.Width = 80;
            statusBar1.Items.Add(textBlock2);
            TextBlock textBlockOperTime = new TextBlock();
            textBlockOperTime.Text = "00:00:00";
            textBlockOperTime.Width = 80;
            statusBar1.Items.Add(textBlockOperTime);

            Ellipse ellipse = new Ellipse();
            ellipse.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            ellipse.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            ellipse.Width = 12;
            ellipse.Height = 12;
            ellipse.Fill = Brushes.Gray;
            statusBar1.Items.Add(ellipse);
            TextBlock lblMessageNew = new TextBlock();
            StringBuilder strStatus = new StringBuilder();
            strStatus.Capacity = 30;
            // Index 0 puts "IDLE" in the builder, so the initial status text matches the gray
            // lamp.
            GetMotorStatusByIndex(strStatus, 0);
            lblMessageNew.Width = 80;
            lblMessageNew.Text = strStatus.ToString();
            statusBar1.Items.Add(lblMessageNew);
            TextBlock textBlockCopyRight = new TextBlock();
            textBlockCopyRight.Text = "All rights reserved.@2018 Selmerel Tech.";
            statusBar1.Items.Add(textBlockCopyRight);
        }

        /// <summary>
        /// Initialises the debugger library with conf\EvlaRel.ini and the given config path, which
        /// is relative to the current directory. It returns false when the library reports failure
        /// or throws; a throw is shown first.
        /// </summary>
        public bool InitUserConfig(string strConfigFile)
        {
            try
            {
                string pathDebuggerIniFile;
                string strConfigFilePath;
                pathDebuggerIniFile = Environment.CurrentDirectory + "\\conf\\EvlaRel.ini";
                // m_strFilePath is reset on every call, before the library call, so it changes
                // even when initialisation then fails.
                m_strFilePath = Environment.CurrentDirectory + "\\log\\FT8213OnoffTest.xls";
                // strConfigFile is joined to the current directory with no separator added, so it
                // must start with a backslash, as "\\conf\\EvlaRel.conf" from PluginUSBDevice
                // does.
                strConfigFilePath = Environment.CurrentDirectory + strConfigFile;
                bool bSucc = DllDebuggerAPI.DLL_GPL32DownloaderInitialize(pathDebuggerIniFile, strConfigFilePath, pfnStatusCallback);
                if (!bSucc) return false;

                // _strCurPath records the relative path only after the library reports success.
                _strCurPath = strConfigFile;
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                System.Windows.MessageBox.Show(ex.Message);
                System.Windows.MessageBox.Show("load dll failed.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Attaches WndProc to the window's message loop so device-change notifications reach the
        /// hook.
        /// </summary>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            // Begin listening to Windows messages.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // If the window has no HwndSource, no hook is added and device plug and unplug events
            // are never seen.
            if (source != null)
            {
                source.AddHook(this.WndProc);
            }
        }

        /// <summary>
        /// Reacts only to WM_DEVICE_CHANGE. It re-enumerates the debugger library, classifies the
        /// event as an arrival or a removal, and hands that decision to EnumDevice. It always
        /// returns zero and never sets handled, so the message also goes on to normal processing.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
                                          IntPtr lParam, ref bool handled)
        {
            try
            {
                if (WM_DEVICE_CHANGE == msg)
                {
                    // wParam carries the device event type. Only DBT_DEVICEARRIVAL and
                    // DBT_DEVICEREMOVECOMPLETE change the flag; other event types leave it at 0
                    // until the device count below is checked.
                    int i32UsbDevFlag = wParam.ToInt32();
                    OutputDebugString(i32UsbDevFlag.ToString());
                    i32DevChangeFlag = 0;

                    switch (i32UsbDevFlag)
                    {
                        case DBT_DEVICEARRIVAL:
                            {
                                // An arrival counts only when some removable drive is present.
                                // Otherwise i32DevChangeFlag stays 0, but the device count below overrides
                                // it anyway.
                                foreach (DriveInfo driveinfo in DriveInfo.GetDrives())
                                {
                                    if (driveinfo.DriveType == DriveType.Removable)
                                    {
                                        i32DevChangeFlag = 1;
                                        break;
                                    }
                                }
                                break;
                            }
                        case DBT_DEVICEREMOVECOMPLETE:
                            i32DevChangeFlag = 2;
                            break;
                    }
                    
                    // If enumeration fails here, the method returns before EnumDevice runs, so no
                    // list or button changes for this message.
                    bool bResult = DllDebuggerAPI.DLL_GPL32DownloaderEnumerateDevices();
                    if (!bResult) return System.IntPtr.Zero;
                    
                    // For example, an arrival with one debugger found gives 1, a removal with one
                    // still attached gives 2, and any message with no debugger found gives 2.
                    int i32DevCnt = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceCount();
                    // The live device count turns the message into an arrival when a debugger is
                    // attached, except that a removal message stays a removal, so a debugger
                    // pulled out while another is still attached is released.
                    if (i32DevCnt > 0 && i32DevChangeFlag != 2) i32DevChangeFlag = 1;
                    else i32DevChangeFlag = 2;

                    EnumDevice();
                    // i32DevChangeFlag is only a hint for EnumDevice while this message is handled: 1 means
                    // add devices, 2 means handle removal. It is reset to 0 afterwards so calls
                    // from elsewhere act on neither branch.
                    i32DevChangeFlag = 0;
                }
            }
            catch (Exception exp)
            {
                // Exceptions from the library or from EnumDevice are logged and shown to the user,
                // and the message still returns zero.
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show(exp.Message);
                
            }
            return System.IntPtr.Zero;
         
        }

        /// <summary>
        /// Brings the recorded debugger lists in line with the library's device list. arrDeviceSN
        /// and arrPortMapInfo are index-aligned: entry k of one belongs with entry k of the other.
        /// m_DevList holds one work-state item per device. It returns false when enumeration, a
        /// serial or port query, or plugging a device in fails, and true otherwise.
        /// </summary>
        public bool EnumDevice()
        {
            bool bResult = DllDebuggerAPI.DLL_GPL32DownloaderEnumerateDevices();
            if (!bResult) return false;

            int i32DevCnt = DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceCount();
            int i32RecordedDevCnt = arrDeviceSN.Count();

            // On an arrival, devices are added only while nothing is recorded; once any serial is
            // recorded, a further arrival returns without adding.
            if (i32DevChangeFlag == 1)
            {
                if (i32RecordedDevCnt > 0) return true;
            }
            else if (i32DevChangeFlag == 2)
            {
                // A removal with nothing recorded returns at once. With the flag at 0, neither
                // guard applies and only the shrink scan below can run.
                if (i32RecordedDevCnt <= 0) return true;
            }
            
            StringBuilder strDevSN = new StringBuilder();
            strDevSN.Capacity = 50;
            // Runs only when the library reports fewer devices than are recorded. Recorded serials
            // that do not match the queried serial move to arrPulloutDeviceSN. Their port mapping
            // moves to arrPulloutPortInfo at the same index, for PulloutUSBDevice, before the entry
            // is dropped.
            if (i32DevCnt < i32RecordedDevCnt)
            {
                // Worked case: recorded [A, B] and the library reports only A. For i = 0 the
                // serial is A. In the scan, A matches and m becomes 1, then B differs, so B and
                // arrPortMapInfo[1] move to the pull-out lists. The scan walks a ToArray copy so
                // Remove does not disturb the loop. m advances only on a match, because a removal
                // shifts the later entries down into the current slot.
                for (int i = 0; i < i32RecordedDevCnt; i++)
                {
                    DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceSerial(i, strDevSN);
                    int m = 0;
                    foreach (var item in arrDeviceSN.ToArray())
                    {
                        if (item.CompareTo(strDevSN.ToString()) != 0)
                        {
                            arrPulloutDeviceSN.Add(item);
                            arrDeviceSN.Remove(item);
                            
                            arrPulloutPortInfo.Add(arrPortMapInfo.ElementAt(m));
                            arrPortMapInfo.RemoveAt(m);
                        }
                        else
                        {
                            m += 1;
                        }
                    } 
                }
            }

            if (i32DevChangeFlag == 1)
            {
                // Adds one record per device the library reports. When m_DevList has items, the
                // item at the same index must be WS_IDLE for that device to be added.
                for (int i = 0; i < i32DevCnt; i++)
                {
                    if (m_DevList.Count > 0)
                    {
                        if (m_DevList.ElementAt(i).DevWorkState != CDevListItemData.WORKER_STATE.WS_IDLE)
                            continue;
                    }
                    
                    CDevListItemData newItem = new CDevListItemData();
                    try
                    {
                        // An empty serial ends the whole enumeration with false. An exception
                        // instead appends "fail" to the builder and goes on, so the device is
                        // recorded under that text.
                        DllDebuggerAPI.DLL_GPL32DownloaderGetDeviceSerial(i, strDevSN);
                        if(strDevSN == null || strDevSN.Length == 0)
                            return false;

                    }
                    catch (Exception e)
                    {
                        LOG.Write(e.ToString());
                        strDevSN.Append("fail");
                    }
                    // New items start as WS_READY, which the removal path treats like any state
                    // other than WS_DOINGTASK.
                    newItem.DevWorkState = CDevListItemData.WORKER_STATE.WS_READY;
                    // The port info is fetched first, so a failure leaves the three lists aligned.
                    DllDebuggerAPI.S_DevMapInfo devinfo = new DllDebuggerAPI.S_DevMapInfo();
                    bResult = DllDebuggerAPI.DLL_GPDwnLibGetUSBPortInfoByIdx(i, ref devinfo);
                    if (!bResult) return false;
                    arrDeviceSN.Add(strDevSN.ToString());
                    newItem.m_strDevSN = strDevSN.ToString();
                    m_DevList.Add(newItem);
                    arrPortMapInfo.Add(devinfo);
                    // By this point the serial, work item and port info are already recorded.
                    // PluginUSBDevice selects the device and re-runs library initialisation for
                    // it.
                    bResult = PluginUSBDevice(strDevSN.ToString(), devinfo.wHubIndex, devinfo.wPortIndex);
                    if (!bResult) return false;

                    // The status bar is rebuilt for each added device in the seven-item order of
                    // InitUserControl, with "Connected". The lamp colour and status text are
                    // copied from flagEllipse and lblMessage, so they show the current motor
                    // state.
                    statusBar1.Items.Clear();
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = "Device:";
                    textBlock.Width = 50;
                    textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    statusBar1.Items.Add(textBlock);
                    TextBlock textBlockDevSta = new TextBlock();
                    textBlockDevSta.Text = "Connected";
                    textBlockDevSta.Width = 70;
                    textBlockDevSta.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    textBlockDevSta.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    statusBar1.Items.Add(textBlockDevSta);

                    TextBlock textBlock2 = new TextBlock();
                    textBlock2.Text = "Elaps Time:";
                    textBlock2.Width = 80;
                    statusBar1.Items.Add(textBlock2);
                    TextBlock textBlockOperTime = new TextBlock();
                    textBlockOperTime.Text = "00:00:00";
                    textBlockOperTime.Width = 80;
                    statusBar1.Items.Add(textBlockOperTime);
                    Ellipse ellipse = new Ellipse();
                    ellipse.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    ellipse.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    ellipse.Width = 12;
                    ellipse.Height = 12;
                    ellipse.Fill = flagEllipse.Fill;
                    statusBar1.Items.Add(ellipse);
                    TextBlock lblMessageNew = new TextBlock();
                    lblMessageNew.Width = 80;
                    lblMessageNew.Text = lblMessage.Content.ToString();
                    statusBar1.Items.Add(lblMessageNew);
                    TextBlock textBlockCopyRight = new TextBlock();
                    textBlockCopyRight.Text = "All rights reserved.@2018 Selmerel Tech.";
                    statusBar1.Items.Add(textBlockCopyRight);

                    // A connected device enables read, download and both ID buttons. Which test
                    // buttons are enabled depends on the on/off test checkboxes below.
                    btnRead.IsEnabled = true;
                    btnDownload.IsEnabled = true;
                    btn_ReadID.IsEnabled = true;
                    btn_WriteID.IsEnabled = true;

                    // While an on/off test option is enabled, only the on/off test button works.
                    // Debug and stop are disabled so the two modes cannot run together.
                    bool bOnOffTestEn = (checkBox_EnNewOnOffTest.IsChecked == true || checkBox_EnOnOff_Page4.IsChecked==true) ? true : false;
                    btn_OnOffTest.IsEnabled = bOnOffTestEn;
                    btnDebug.IsEnabled = !bOnOffTestEn;
                    btnStop.IsEnabled = !bOnOffTestEn;
     
                    
                    m_bFindDev = true;
                    // On tab index 3, btn_WriteID is turned off again after the general enable
                    // above.
                    if(m_byTabIndex == 3 ) btn_WriteID.IsEnabled = false;
 
                }
            }

            // Releases each device recorded in arrPulloutDeviceSN that still has a matching item
            // in m_DevList. The pull-out list is not cleared here, so serials pulled out earlier
            // are checked again and simply find no match.
            if (i32DevChangeFlag == 2)
            {
                if (arrPulloutDeviceSN.Count > 0)
                {
                    int m = 0;
                    for (int i = 0; i < arrPulloutDeviceSN.Count; i++)
                    {
                        string strTmp = arrPulloutDeviceSN.ElementAt(i);
                        m = 0;
                        for (m = 0; m < m_DevList.Count; m++)
                        {
                            string item = m_DevList.ElementAt(m).m_strDevSN;
                            if (item.CompareTo(strTmp) == 0)
                            {
                                // A device in the middle of a task is not released until its state
                                // reaches WS_ENDEDTASK. The wait keeps the dispatcher running, so
                                // the window stays live and a worker that needs the UI thread can
                                // finish its task.
                                if (m_DevList.ElementAt(m).DevWorkState == CDevListItemData.WORKER_STATE.WS_DOINGTASK) 
                                {
                                    while (m_DevList.ElementAt(m).DevWorkState != CDevListItemData.WORKER_STATE.WS_ENDEDTASK)
                                    {
                                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                                    }
                                    // A device that was busy is released and dropped once its task
                                    // ends, and the status bar is left as it was.
                                    PulloutUSBDevice(strTmp);
                                    m_DevList.RemoveAt(m);
                                }
                                else
                                {
                                    // An idle device is released and dropped, then the window
                                    // returns to the disconnected look. It gets the seven-item
                                    // status bar with a gray lamp, status, fault and speed set to
                                    // 0, flagEllipse grayed, and "IDLE" written to lblMessage and
                                    // the status bar.
                                    PulloutUSBDevice(strTmp);
                                    m_DevList.RemoveAt(m);
                                    statusBar1.Items.Clear();
                                    TextBlock textBlock = new TextBlock();
                                    textBlock.Text = "Device:";
                                    textBlock.Width = 50;
                                    statusBar1.Items.Add(textBlock);
                                    TextBlock textBlockDevSta = new TextBlock();
                                    textBlockDevSta.Text = "Disconnected";
                                    textBlockDevSta.Width = 80;
                                    statusBar1.Items.Add(textBlockDevSta);

                                    TextBlock textBlock2 = new TextBlock();
                                    textBlock2.Text = "Elaps Time:";
                                    textBlock2.Width = 80;
                                    statusBar1.Items.Add(textBlock2);
                                    TextBlock textBlockOperTime = new TextBlock();
                                    textBlockOperTime.Text = "00:00:00";
                                    textBlockOperTime.Width = 80;
                                    statusBar1.Items.Add(textBlockOperTime);

                                    Ellipse ellipse = new Ellipse();
                                    ellipse.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                                    ellipse.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                                    ellipse.Width = 12;
                                    ellipse.Height = 12;
                                    ellipse.Fill = System.Windows.Media.Brushes.Gray;
                                    statusBar1.Items.Add(ellipse);

                                    m_byMotorStatus = 0;
                                    m_byFaultStatus = 0;
                                    m_wRunningSpeed = 0;
                                    flagEllipse.Fill = Brushes.Gray;

                                    TextBlock lblMessageNew = new TextBlock();
                                    lblMessageNew.Width = 80;
                                    textBox_MotorStatus.Text = m_byMotorStatus.ToString();
                                    StringBuilder strStatus = new StringBuilder();
                                    strStatus.Capacity = 30;
                                    GetMotorStatusByIndex(strStatus, m_byMotorStatus);
                                    lblMessage.Content = strStatus.ToString();
                                    lblMessageNew.Text = lblMessage.Content.ToString();
                                    statusBar1.Items.Add(lblMessageNew);
                                    TextBlock textBlockCopyRight = new TextBlock();
                                    textBlockCopyRight.Text = "All rights reserved.@2018 Selmerel Tech.";
                                    statusBar1.Items.Add(textBlockCopyRight);
                                }
                            }

                        }
                    }

                }
                // Every removal pass disables all device buttons, including the on/off test
                // button, and clears m_bFindDev, whether or not any entry was matched.
                btnDebug.IsEnabled = false;
                btnStop.IsEnabled = false;
                btnRead.IsEnabled = false;
                btnDownload.IsEnabled = false;
                btn_ReadID.IsEnabled = false;
                btn_WriteID.IsEnabled = false;
                btn_OnOffTest.IsEnabled = false;
                
                m_bFindDev = false;
            }
            // Reached after a normal add or removal pass. Paths that stop early because of a
            // library failure return false before this point.
            return true;
        }

        /// <summary>
        /// Makes the given serial the library's current device, then re-initialises the library
        /// with the fixed "\\conf\\EvlaRel.conf" file through InitUserConfig. The result is false
        /// if either step fails. The hub and port arguments play no part in the result.
        /// </summary>
        private bool PluginUSBDevice(string lpszDeviceSN, UInt16 wHubIndex, UInt16 wPortIndex)
        {
            bool bResult = false;
            bResult = DllDebuggerAPI.DLL_GPL32DownloaderSelectDevice(lpszDeviceSN);
            if (!bResult) return false;

            string strConfigFile;
            strConfigFile = "\\conf\\EvlaRel.conf";
            
            bResult = InitUserConfig(strConfigFile);

            if (!bResult) return false;

            // Both failures have returned already, so bResult is true here.
            return bResult;
        }

        /// <summary>
        /// Tells the library that a device is unplugged, using the serial and the hub and port
        /// recorded for it. The serial must already be in arrPulloutDeviceSN with a matching entry
        /// in arrPulloutPortInfo at the same index, as EnumDevice's shrink scan leaves them.
        /// </summary>
        private bool PulloutUSBDevice(string lpszDeviceSN)
        {
            bool bResult;
            // Uses the hub and port captured for this serial during its latest removal scan.
            int i = arrPulloutDeviceSN.LastIndexOf(lpszDeviceSN);
            bResult = DllDebuggerAPI.DLL_GPL32DownloadPlugOutDevice(arrPulloutPortInfo.ElementAt(i).wHubIndex, arrPulloutPortInfo.ElementAt(i).wPortIndex, lpszDeviceSN);
            if (!bResult) return false;

            return true;
       
        }

        /// <summary>
        /// Shows the names of the old and new tree selections in quotes, then refreshes the content
        /// area for the new selection.
        /// </summary>
        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            PropertyNodeItem newItem = e.NewValue as PropertyNodeItem;
            PropertyNodeItem oldItem = e.OldValue as PropertyNodeItem;

            // The old-item text is updated only when the previous selection was a
            // PropertyNodeItem; otherwise it keeps its earlier value. A new selection that is not
            // a PropertyNodeItem shows as ''.
            if (oldItem != null)
                txtOldItem.Text = string.Format("'{0}'", oldItem == null ? string.Empty : oldItem.Name);
            
            txtNewItem.Text = string.Format("'{0}'", newItem == null ? string.Empty : newItem.Name);

            // switch the display content
            ShowContent();
        }
    }
}
