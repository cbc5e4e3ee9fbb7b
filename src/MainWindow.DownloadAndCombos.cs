/*
 * Writes and reads the chip's efuse through the DllDebuggerAPI pass-through command, and copies
 * each motor-parameter combo box selection into the matching byte of m_sMotorParamCfg. The write
 * path takes the 34 byte values in the shared sPreReg field, spreads them into 272 one-bit entries
 * and sends them with WRITE_EFUSE_CMD. The read path builds the same bit addresses, sends
 * READ_EFUSE_CMD and packs the returned entries back into m_byREfuseArr. Both paths need a
 * connected device (btnRead enabled) and a stopped motor (m_wRunningSpeed of 0), clear
 * DllDebuggerAPI._sReadThreadEn while they work, and rebuild statusBar1 as seven items whose
 * positions later steps rely on. The control-mode and speed-control handlers also change which
 * other controls are enabled or shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;


namespace EvlaRel
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
        /// <summary>
        /// Returns 0 on success and 1 when no device is connected or the user declines the one-time
        /// write. It returns 2 when the motor is running, the option type cannot be set or the
        /// write command fails, and passes on any other nonzero code from InitParamBeforeDebug
        /// unchanged. Both callers ignore the return value.
        /// </summary>
        private int HandleDownloadEfuse()
        {   int iRet = 0;
           
            // A disabled Read button is taken as meaning no device is connected. Nothing has been
            // changed yet when this check returns.
            if (btnRead.IsEnabled == false)
            {
                MessageBox.Show("please connect device...", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return 1;
            }
            // Answering No returns 1 before any state, status bar or register data is touched.
            MessageBoxResult mressult = MessageBox.Show("Are you sure to write efuse? It will be written only one time.", "Warning",
                  MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if(mressult == MessageBoxResult.No) return 1;

            // The motor check comes after the confirmation. Dismissing the warning returns 2 with
            // the status bar and the read-thread flag still untouched.
            if (m_wRunningSpeed != 0)
            {
                MessageBoxResult result = MessageBox.Show("please stop motor before write efuse.", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                if (result == MessageBoxResult.OK)
                    return 2;
            }

            

            // Cleared before the transfer. Only the end of a successful write sets it back to 1,
            // and only when m_wRunningSpeed is nonzero, so every early return below leaves it at
            // 0.
            DllDebuggerAPI._sReadThreadEn = 0;
            // The bar is rebuilt in a fixed order: 0 Device label, 1 state text, 2 elapsed label,
            // 3 elapsed value, 4 flag ellipse, 5 status text, 6 progress bar. Later code fetches
            // items 3 and 6 by index and casts them, so adding or reordering items here breaks
            // those casts.
            statusBar1.Items.Clear();
            //status bar 1 device
            TextBlock Device = new TextBlock();
            Device.Text = "Device:";
            Device.Width = 50;
            Device.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(Device);
            //status bar 1 state
            TextBlock tbk = new TextBlock();
            tbk.Text = "downloading...";
            tbk.Width = 80;
            tbk.HorizontalAlignment = HorizontalAlignment.Left;
            tbk.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(tbk);
            //status bar elaps time
            TextBlock ElapsTime = new TextBlock();
            ElapsTime.Text = "Elaps Time:";
            ElapsTime.Width = 80;
            statusBar1.Items.Add(ElapsTime);
            TextBlock tbkElapsTime = new TextBlock();
            tbkElapsTime.Text = "00:00:00";
            tbkElapsTime.Width = 80;
            statusBar1.Items.Add(tbkElapsTime);
            //status bar flag
            Ellipse ell = new Ellipse();
            ell.HorizontalAlignment = HorizontalAlignment.Right;
            ell.VerticalAlignment = VerticalAlignment.Center;
            ell.Width = 12;
            ell.Height = 12;
            // The ellipse shares flagEllipse's Brush object, so it shows the same colour the main
            // flag has at this moment.
            ell.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(ell);
            //status bar 3 state
            TextBlock tblStatus = new TextBlock();
            // Copies the label's current text once. Later changes to lblMessage do not reach the
            // status bar.
            tblStatus.Text = lblMessage.Content.ToString();
            tblStatus.Width = 80;
            statusBar1.Items.Add(tblStatus);
            //statub bar 4 ProgressBar
            ProgressBar progress=new ProgressBar(); 
            progress.Width = 480;
            progress.Height = 20;
             // A DoubleAnimation given only a target animates from the bar's current value (0 for
             // a new bar) to 20 over one second. Later stages of this method animate the same bar
             // to 60 and then 100.
             Duration duration1 = new Duration(TimeSpan.FromSeconds(1d));
             DoubleAnimation doubleanimation1=new DoubleAnimation(20,duration1);
             progress.BeginAnimation(ProgressBar.ValueProperty, doubleanimation1);
             ToolTip pbtl1 = new ToolTip();
             pbtl1.Content = "write efs: 20%" ;
             progress.ToolTip = pbtl1;

            statusBar1.Items.Add(progress);

            // Start time for the elapsed-time value written into item 3 after the write finishes.
            dtBeginTime=DateTime.Now;
            
            // Its return code is checked only after registers 32 and 33 are filled below, so those
            // two entries of sPreReg are set even when it fails.
            iRet = InitParamBeforeDebug();
            Int32 i = 0;
            
            //Write Efuse
            
            i = 32;
            // Registers 32 and 33 get byte addresses 54 and 55 (16 + i + 6) and take their values
            // from m_byEfuseArr[36] and m_byEfuseArr[37]. Entries 0 to 31 of sPreReg keep whatever
            // they already hold.
            sPreReg.adwRegAdd[i] = (UInt32)(16 + i + 6);
            sPreReg.adwRegVal[i] = m_byEfuseArr[i + 4];
            i = 33;
            sPreReg.adwRegAdd[i] = (UInt32)(16 + i + 6);
            sPreReg.adwRegVal[i] = m_byEfuseArr[i + 4];

          

            
            if (iRet != 0)
            {
                
                return iRet;                
            }

            Int32 j = 0;
            i = 0;

            // Fresh bit-level request whose arrays have 384 slots, of which the 34 registers need
            // 272. New UInt32 arrays start at zero, so a slot whose bit is clear keeps address 0
            // and value 0 when sent.
            DllDebuggerAPI.S_PreReg sPreReg1 = new DllDebuggerAPI.S_PreReg();
            sPreReg1.adwRegAdd = new UInt32[384];
            sPreReg1.adwRegVal = new UInt32[384];

            // Fixed at 34 registers, 32 plus the two at 54 and 55. This count drives both loops
            // below and the 272 entries sent.
            sPreReg.byRegisterNum = 34;
            

            for (i = 0; i < sPreReg.byRegisterNum; i++)
            {
                sPreReg1.adwRegAdd[i] = 0;
                sPreReg1.adwRegVal[i] = 0;
            }

            // Item 6 is the progress bar built above. It moves from 20 to 60 before the bit
            // entries are built.
            ProgressBar pb6 = (ProgressBar)statusBar1.Items.GetItemAt(6);           
            Duration tduration6 = new Duration(TimeSpan.FromSeconds(1d));
            DoubleAnimation tdoubleanimation6 = new DoubleAnimation(60, tduration6);
            pb6.BeginAnimation(ProgressBar.ValueProperty, tdoubleanimation6); 

            ToolTip tkp2 = new ToolTip();
            tkp2.Content = "writing efs:60%";
            pb6.ToolTip = tkp2;

            statusBar1.Items.Refresh();
            
            // Each of the 34 values in sPreReg is spread into eight single-bit entries of
            // sPreReg1. A set bit becomes val 1 at flat index i*8+j. Example: with value 0x05 at
            // i=2, slots 16 and 18 are set to 1 with addresses 16 and 18. Registers 32 and 33
            // take the bit addresses 304..319, as in the efuse read and in Write Efuse.
            for (i = 0; i < sPreReg.byRegisterNum; i++)
            {
                byte index;
                index = 1;
                
                if (index == 1)
                {
                    UInt32 Efusedata = 0;
                    UInt32 dwBitVal = 1;

                    Efusedata = sPreReg.adwRegVal[i];
                    for (j = 0; j < 8; j++)
                    {
                        dwBitVal = (UInt32)(((0x01 << j) & Efusedata) >> j);
                        if (dwBitVal == 1)
                        {
                            sPreReg1.adwRegVal[i * 8 + j] = 1;
                            sPreReg1.adwRegAdd[i * 8 + j] = (UInt32)((i > 31 ? i + 6 : i) * 8 + j);
                        }
                    }

                }
            }

            // 34 * 8 = 272 entries, covering every bit slot including the cleared ones. This fits
            // both the 384-slot arrays and the UInt16 count.
            sPreReg1.byRegisterNum = (UInt16)(sPreReg.byRegisterNum * 8);
            // Clock and data-length bytes for DLL_GPLB32SetOptType. The read path passes the same
            // pair, 5 and 0x13.
            byte byClk = 5;
            byte byDatLen = 0x13;

           
            // A false result returns 2 without any message box.
            if (!DllDebuggerAPI.DLL_GPLB32SetOptType(byClk, byDatLen))
            {
                iRet = 2;
                return iRet;
            }
            

            // Only the return code is inspected. Any nonzero value shows a message and is turned
            // into 2.
            iRet = DllDebuggerAPI.DLL_GPLB32CmdPassThrough((Int32)(DllDebuggerAPI.E_RW_CMD.WRITE_EFUSE_CMD), ref sPreReg1);         
            
            if (iRet != 0)
            {
                MessageBox.Show("Write efuse Fail...");
                return 2;
            }

            System.Threading.Thread.Sleep(10);


            //statusbar
            dtEndTime = DateTime.Now;
            TimeSpan ts1= dtEndTime.Subtract(dtBeginTime);
               
            string strRunTimeTotal = ts1.ToString();
            // TimeSpan.ToString gives hh:mm:ss followed by seven fraction digits. Keeping the
            // first 11 characters keeps hundredths, so 1.2345678 seconds becomes 00:00:01.23.
            string strRunTime = strRunTimeTotal.Substring(0, 11);
            // Item 3 is the elapsed-value TextBlock that started as 00:00:00.
            TextBlock tbkTotalTime = (TextBlock)statusBar1.Items.GetItemAt(3);
            tbkTotalTime.Text = strRunTime;

            statusBar1.Items.Refresh();
            ProgressBar pro7 = (ProgressBar)statusBar1.Items.GetItemAt(6);          
            Duration tDuration7 = new Duration(TimeSpan.FromSeconds(1d));
            DoubleAnimation tdoubleanimation7 = new DoubleAnimation(100, tDuration7);
            pro7.BeginAnimation(ProgressBar.ValueProperty, tdoubleanimation7);       

            ToolTip tpb7 = new ToolTip();
            tpb7.Content = "downloading:100%";
            pro7.ToolTip = tpb7;

            statusBar1.Items.Refresh();
            
           

            // In the write path the log depends on the SimulateComm check box. The read path logs
            // on every success.
            if (checkBox_SimulateComm.IsChecked == true)
            {
                this.LogWriteEfuseToTxt();
            }         
            if (m_wRunningSpeed != 0)
                DllDebuggerAPI._sReadThreadEn = 1;
            // iRet is 0 here, because every nonzero code returned earlier.
            return iRet;
        }

        /// <summary>
        /// The toolbar button and the menu item both call HandleDownloadEfuse, so they run the same
        /// checks and prompts.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            //Handel Write Efuse
            HandleDownloadEfuse();
        }
     
        private void MenuWriteEfuse_Click(object sender, RoutedEventArgs e)
        {
            //Handel Write Efuse
            HandleDownloadEfuse();
        }

        /// <summary>
        /// Reads all 34 efuse bytes bit by bit into m_byREfuseArr and then logs them with
        /// LogReadEfueToTxt. Unlike the write path it asks for no confirmation and returns nothing.
        /// A failed command shows a message box; a failed option-type call returns silently.
        /// </summary>
        private void MenuReadEfuse_Click(object sender, RoutedEventArgs e)
        {
            
            Int32 iRet = 0;
            Int32 i = 0;
            Int32 j = 0;           
            if (btnRead.IsEnabled == false)
            {
                MessageBox.Show("please connect device...", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return ;
            }

            // Same stopped-motor rule as the write. Returning here leaves the status bar and the
            // read-thread flag as they were.
            if (m_wRunningSpeed != 0)
            {
                MessageBoxResult result = MessageBox.Show("please stop motor before read efuse.", "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                if (result == MessageBoxResult.OK)
                    return;
            }

            // Cleared here and again after the bar is built. It is restored only after a
            // successful read with a nonzero m_wRunningSpeed.
            DllDebuggerAPI._sReadThreadEn = 0;
            // Same seven-item layout as the write path, so indices 3 and 6 below refer to the
            // elapsed value and the progress bar.
            statusBar1.Items.Clear();
            //status bar 1 device
            TextBlock Device = new TextBlock();
            Device.Text = "Device:";
            Device.Width = 50;
            Device.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(Device);
            //status bar 1 state
            TextBlock tbk = new TextBlock();
            tbk.Text = "reading efuse...";
            tbk.Width = 80;
            tbk.HorizontalAlignment = HorizontalAlignment.Left;
            tbk.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(tbk);
            //status bar elaps time
            TextBlock ElapsTime = new TextBlock();
            ElapsTime.Text = "Elaps Time:";
            ElapsTime.Width = 80;
            statusBar1.Items.Add(ElapsTime);
            TextBlock tbkElapsTime = new TextBlock();
            tbkElapsTime.Text = "00:00:00";
            tbkElapsTime.Width = 80;
            statusBar1.Items.Add(tbkElapsTime);
            //status bar flag
            Ellipse ell = new Ellipse();
            ell.HorizontalAlignment = HorizontalAlignment.Right;
            ell.VerticalAlignment = VerticalAlignment.Center;
            ell.Width = 12;
            ell.Height = 12;
            ell.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(ell);
            //status bar 3 state
            TextBlock tblStatus = new TextBlock();
            tblStatus.Text = lblMessage.Content.ToString();
            tblStatus.Width = 80;
            statusBar1.Items.Add(tblStatus);
            //statub bar 4 ProgressBar
            ProgressBar progress=new ProgressBar(); 
            progress.Width = 480;
            progress.Height = 20;
            Duration duration1 = new Duration(TimeSpan.FromSeconds(1d));
            DoubleAnimation doubleanimation1=new DoubleAnimation(20,duration1);
            progress.BeginAnimation(ProgressBar.ValueProperty, doubleanimation1);
            ToolTip pbtl1 = new ToolTip();
            pbtl1.Content = "reading: 20%";
            progress.ToolTip = pbtl1;

            statusBar1.Items.Add(progress);

            dtBeginTime = DateTime.Now;

            //Read Efuse
            DllDebuggerAPI._sReadThreadEn = 0;

            // Bit-level request with 384 slots, of which 272 are used. The count of 34 set here is
            // replaced by 272 before the call.
            DllDebuggerAPI.S_PreReg sPreRegE = new DllDebuggerAPI.S_PreReg();
            sPreRegE.adwRegAdd = new UInt32[384];
            sPreRegE.adwRegVal = new UInt32[384];
            sPreRegE.byRegisterNum = 34;
            sPreReg.byRegisterNum = 34;

            for (i = 0; i < sPreRegE.byRegisterNum; ++i)
            {
                sPreRegE.adwRegAdd[i] = 0;
                sPreRegE.adwRegVal[i] = 0;
            }


            // Byte addresses in the shared sPreReg: registers 0 to 31 map to 16..47, and 32 and 33
            // map to 54 and 55, the same pair the write path sets. The read command itself is sent
            // with sPreRegE.
            sPreReg.byRegisterNum = 34;
            for (i = 0; i < sPreReg.byRegisterNum; ++i)
            {

                if (i > 31)
                {
                    sPreReg.adwRegAdd[i] = (UInt32)(16 + i + 6);
                }
                else
                {
                    sPreReg.adwRegAdd[i] = (UInt32)(16 + i);
                }
            }

            // Bit addresses for each register. Registers 0 to 31 use i*8+j, giving 0..255;
            // registers 32 and 33 use (i+6)*8+j, giving 304..319. Example: register 33, bit 7 sits
            // in slot 271 with address 319.
            for (i = 0; i < sPreReg.byRegisterNum; ++i)
            {
                for (j = 0; j < 8; j++)
                {
                    if (i > 31)
                        sPreRegE.adwRegAdd[i * 8 + j] = (UInt32)((i + 6) * 8 + j);
                    else
                        sPreRegE.adwRegAdd[i * 8 + j] = (UInt32)(i * 8 + j);
                }
            }

            // 34 * 8 = 272 bit entries are requested.
            sPreRegE.byRegisterNum = (UInt16)(sPreReg.byRegisterNum * 8);

            byte byClk = 5;
            byte byDatLen = 0x13;

            // Same clock and length bytes as the write. On failure iRet becomes 2 and the handler
            // returns with no message and no log.
            if (!DllDebuggerAPI.DLL_GPLB32SetOptType(byClk, byDatLen))
            {
                iRet = 2;
                return;
            }

            // The loop below reads the results from sPreRegE.adwRegVal in the same slot order in
            // which the addresses were set.
            iRet = DllDebuggerAPI.DLL_GPLB32CmdPassThrough((Int32)(DllDebuggerAPI.E_RW_CMD.READ_EFUSE_CMD), ref sPreRegE);

            if (iRet != 0)
            {
                // On failure m_byREfuseArr is left as it was, nothing is logged and the
                // read-thread flag stays at 0.
                MessageBox.Show("read efuse Fail...");
            }
            else
            {

                // The same progress bar moves from 20 to 40 once the command succeeds.
                ProgressBar pb6 = (ProgressBar)statusBar1.Items.GetItemAt(6);       
                Duration tduration6 = new Duration(TimeSpan.FromSeconds(1d));
                DoubleAnimation tdoubleanimation6 = new DoubleAnimation(40, tduration6);
                pb6.BeginAnimation(ProgressBar.ValueProperty, tdoubleanimation6);

                ToolTip tkp2 = new ToolTip();
                tkp2.Content = "reading efs:60%";
                pb6.ToolTip = tkp2;

                statusBar1.Items.Refresh();

                Byte byData = 0;
                // Packs each group of eight entries back into one byte, low bit first.
                for (i = 0; i < sPreReg.byRegisterNum; ++i)
                {
                    // Clears index i before its bits are OR-ed in. Entry i*8+n holds bit n of
                    // register i, registers 32 and 33 included, as in HandleVerifyFlow.
                    m_byREfuseArr[i] = 0;

                    {
                        // A bit counts as set only when the low byte of its entry is 255. Any
                        // other value, including 1, leaves it clear. Example: if slots 8 and 10
                        // come back as 255 and the rest as 0, m_byREfuseArr[1] becomes 0x05.
                        byData = (Byte)sPreRegE.adwRegVal[i * 8];
                        if (byData == 255) m_byREfuseArr[i] |= 0x01;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 1];
                        if (byData == 255) m_byREfuseArr[i] |= 0x02;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 2];
                        if (byData == 255) m_byREfuseArr[i] |= 0x04;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 3];
                        if (byData == 255) m_byREfuseArr[i] |= 0x08;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 4];
                        if (byData == 255) m_byREfuseArr[i] |= 0x10;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 5];
                        if (byData == 255) m_byREfuseArr[i] |= 0x20;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 6];
                        if (byData == 255) m_byREfuseArr[i] |= 0x40;
                        byData = (Byte)sPreRegE.adwRegVal[i * 8 + 7];
                        if (byData == 255) m_byREfuseArr[i] |= 0x80;
                    }


                }


                //statusbar
                Thread.Sleep(10);

                dtEndTime = DateTime.Now;
                TimeSpan ts1= dtEndTime.Subtract(dtBeginTime);
      
                string strRunTimeTotal = ts1.ToString();
                // Same hundredths format as the write path, for example 00:00:00.05.
                string strRunTime = strRunTimeTotal.Substring(0, 11);
                TextBlock tbkTotalTime = (TextBlock)statusBar1.Items.GetItemAt(3);
                tbkTotalTime.Text = strRunTime;

                statusBar1.Items.Refresh();
                ProgressBar pro7 = (ProgressBar)statusBar1.Items.GetItemAt(6);     
                Duration tDuration7 = new Duration(TimeSpan.FromSeconds(1d));
                DoubleAnimation tdoubleanimation7 = new DoubleAnimation(100, tDuration7);
                pro7.BeginAnimation(ProgressBar.ValueProperty, tdoubleanimation7);      

                ToolTip tpb7 = new ToolTip();
                tpb7.Content = "100%, read efuse completely";
                pro7.ToolTip = tpb7;

                statusBar1.Items.Refresh();
           
                // Runs on every successful read, after m_byREfuseArr has been filled.
                this.LogReadEfueToTxt();

                if (m_wRunningSpeed != 0)
                    DllDebuggerAPI._sReadThreadEn = 1;
            }

        }
   
        /// <summary>
        /// The operation type is set first, so it is already in place when ExecuteStopOperation
        /// runs.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            m_eBtnOptType = E_BtnOptType.eBtn_OPT_STOP;

            this.ExecuteStopOperation();
        }

        /// <summary>
        /// Like the other combo handlers here, it stores SelectedIndex cast to byte, which is the
        /// list position and not the item text. With no selection SelectedIndex is -1, which
        /// becomes 255 in the default unchecked context.
        /// </summary>
        private void comboBox_FanDaBeiShu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //fan da bei shu
            m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu = (byte)comboBox_FanDaBeiShu.SelectedIndex;
        }

        private void comboBox_ADCRefVoltage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Changing the frequency base recomputes the displayed speed base. isModified is true
        /// unless a user config is shown (m_byIsUserCfgLoaded == 1).
        /// </summary>
        private void comboBox_FreqBase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The frequency base is stored before GetSpeedBase is called.
            m_sMotorParamCfg.m_sFocParamCfg.byFreqBase = (byte)comboBox_FreqBase.SelectedIndex;


            UInt32 dwTemp = 0;
            bool isModified = false;
            if (m_byIsUserCfgLoaded != 1) isModified = true;
            else isModified = false;
            // The result is shown in textBox_SpeedBase as a plain decimal number.
            dwTemp = GetSpeedBase(isModified);
            textBox_SpeedBase.Text = dwTemp.ToString();
        }

        private void comboBox_SVPWM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //svpwm mode
            m_sMotorParamCfg.m_sFocParamCfg.bySvpwm = (byte)comboBox_SVPWM.SelectedIndex;
        }

        private void comboBox_DeadTimeEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //deadtime enable
            m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn = (byte)comboBox_DeadTimeEn.SelectedIndex;
        }

        private void comboBox_EBWMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //EBW Mode
            m_sMotorParamCfg.m_sFocParamCfg.byEbwMode = (byte)comboBox_EBWMode.SelectedIndex;
        }

        private void comboBox_EKNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //EK number
            m_sMotorParamCfg.m_sFocParamCfg.byEkNum = (byte)comboBox_EKNum.SelectedIndex;
        }

        private void comboBoxl_LeadAngleSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Lead Angle set
            m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet = (byte)comboBoxl_LeadAngleSet.SelectedIndex;
        }

        /// <summary>
        /// The three alignment handlers below write into m_sIpdAlignCfg.
        /// </summary>
        private void comboBox_PreLocationEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn = (byte)comboBox_PreLocationEn.SelectedIndex;
        }

        private void comboBox_PreLocTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime = (byte)comboBox_PreLocTime.SelectedIndex;
        }

        private void comboBox_PreCurrent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty = (byte)comboBox_PreCurrent.SelectedIndex;
        }

        /// <summary>
        /// The start-up handlers from here write into m_sStartCfg. This control's value goes to
        /// byFocEfreqMinx.
        /// </summary>
        private void comboBox_FocDfreqMin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx = (byte)comboBox_FocDfreqMin.SelectedIndex;
        }

        private void comboBox_FocEfreqHold_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx = (byte)comboBox_FocEfreqHold.SelectedIndex;
        }

        private void comboBox_CloSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sStartCfg.byCloSpeed = (byte)comboBox_CloSpeed.SelectedIndex;
        }

        private void comboBox_StartDuty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sStartCfg.byStartDuty = (byte)comboBox_StartDuty.SelectedIndex;
        }

        private void comboBox_StartDutyInc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sStartCfg.byStartDutyInc = (byte)comboBox_StartDutyInc.SelectedIndex;
        }

        /// <summary>
        /// The mode is stored first and then read back to choose what is shown.
        /// </summary>
        private void comboBox_ControlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sRunCfg.byControlMode = (byte)comboBox_ControlMode.SelectedIndex;

            byte byControlMode = 0;
            byControlMode = m_sMotorParamCfg.m_sRunCfg.byControlMode;

            // Follows the same rule as the frequency-base handler: the second argument is false
            // when a user config is loaded (m_byIsUserCfgLoaded == 1) and true otherwise.
            if (m_byIsUserCfgLoaded == 1)
                HandleControlModeShow(byControlMode, false);
            else
                HandleControlModeShow(byControlMode, true);
        }

        private void comboBox_WoutMax_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sRunCfg.byWoutMax = (byte)comboBox_WoutMax.SelectedIndex;
        }

        /// <summary>
        /// The wind-handling handlers from here write into m_sWindHandleCfg.
        /// </summary>
        private void comboBox_ISDEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn = (byte)comboBox_ISDEn.SelectedIndex;
        }

        private void comboBox_ISDBrakeEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn = (byte)comboBox_ISDBrakeEn.SelectedIndex;
        }

        private void comboBox_ISDBrakeMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode = (byte)comboBox_ISDBrakeMode.SelectedIndex;
        }

        private void comboBox_ISDStaTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime = (byte)comboBox_ISDStaTime.SelectedIndex;
        }

        private void comboBox_RevBrakeSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed = (byte)comboBox_RevBrakeSpeed.SelectedIndex;
        }
        
        private void comboBox_BrakeTime_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime = (byte)comboBox_BrakeTime.SelectedIndex;
        }

        /// <summary>
        /// Stores the mode and then enables or locks the SPI debug and motor-direction combos to
        /// match it.
        /// </summary>
        private void comboBox_SpdCtrlMD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //speed sdj mode
            m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd = (byte)comboBox_SpdCtrlMD.SelectedIndex;
            byte bySpdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
            HandleSpdCtrlShow(bySpdCtrlMd);
        }

        /// <summary>
        /// In analog or digital speed control, the SPI debug combo is forced to index 0 and locked
        /// together with the motor-direction combo. Any other mode unlocks both without changing
        /// their selections. Setting SelectedIndex raises comboBox_SpiDebug's SelectionChanged when
        /// the index actually changes. Always returns 0.
        /// </summary>
        private Int32 HandleSpdCtrlShow(byte bySpdCtrlMd)
        {
            if (bySpdCtrlMd == SpdCtrlM_Anolog || bySpdCtrlMd == SpdCtrlM_DIGITAL)
            {
                comboBox_SpiDebug.SelectedIndex = 0;
                comboBox_SpiDebug.IsEnabled = false;
                comboBox_MotorDir.IsEnabled = false;
            }
            else
            {
                comboBox_SpiDebug.IsEnabled = true;
                comboBox_MotorDir.IsEnabled = true;
            }
            return 0;
        }

        /// <summary>
        /// The handlers from here to the PWM reverse enable write into m_sOhterCfg, the same struct
        /// as the speed-control mode.
        /// </summary>
        private void comboBox_PwmOffMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode = (byte)comboBox_PwmOffMode.SelectedIndex;
        }

        private void comboBox_FGRD_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgRd = (byte)comboBox_FGRD.SelectedIndex;
        }

        private void comboBox_FGSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgSet = (byte)comboBox_FGSet.SelectedIndex;
        }

        private void comboBox_FGMUL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgMul = (byte)comboBox_FGMUL.SelectedIndex;
        }

        private void comboBox_FGDIV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byFgDiv = (byte)comboBox_FGDIV.SelectedIndex;
        }

        private void comboBox_PWMOnMAX_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax = (byte)comboBox_PWMOnMAX.SelectedIndex;

        }

        private void comboBox_PWMRevEN_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn = (byte)comboBox_PWMRevEN.SelectedIndex;
        }
      
        /// <summary>
        /// The protection handlers write into m_sProtectCfg. The stored value is the list position,
        /// so its meaning depends on the order of items in the combo.
        /// </summary>
        private void comboBox_FaultRestoreTimes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
            m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes = (byte)comboBox_FaultRestoreTimes.SelectedIndex;
        }

      
      
        private void comboBox_ProtectLock0_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLock0 = (byte)comboBox_ProtectLock0.SelectedIndex;
        }
	}
}
