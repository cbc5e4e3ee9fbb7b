/*
 * Writes a 272-bit efuse image to the connected device and reads it back to verify it, and also
 * holds a few register helpers for the device's I2C address and link status. The write handler
 * expands either the write or the read bit buffer into a per-bit address/value table, sends it
 * through DllDebuggerAPI after selecting an operation type, and then calls the same read-back
 * routine that the verify handler uses. That routine reads the bits, packs them into bytes in
 * m_byREfuseArr, unpacks them again into m_byAdminREfuseBitArr and stores a CRC16 of those 272
 * bits in m_wTgtSrcVal, which CompreCrcVal compares with the hex value in label_SrcCrc. Both
 * handlers rebuild statusBar1 with seven items in a fixed order and later fetch items 3 and 6 by
 * index, so the order of the Add calls must be kept. The sPreReg field is shared: HandleVerifyFlow
 * and Bit2Byte both overwrite it, while several methods declare a local of the same name that
 * hides it.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Threading;

using NPOI.HSSF.UserModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using NPOI.OpenXmlFormats.Dml.Spreadsheet;
using ZedGraph;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// Interface between EEPROM and I2C 
    /// </summary>
    public partial class MainWindow : Window
    {
        //Efuse write button
        private void btn_WriteEfuse_Click(object sender, RoutedEventArgs e)
        {

            #region "Step00 --- Pre-defined debug and efuse writing code"
            // Runs the whole write-then-verify sequence on the UI thread. A disabled btnRead is
            // treated as no device connected, so nothing is sent and the read thread is not
            // suspended.
            if (false == btnRead.IsEnabled)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Only the emptiness of the path text is checked here; this method does not open the
            // file itself.
            string str_codefile_chk = textBox_CodeFile.Text;

            //Check if target dll file available
            if (0 == str_codefile_chk.Length)
            {
                MessageBox.Show("code file is empty, please generate or open first.");
                return;
            }

            // ret holds the return codes of the helper calls; 0 means success for each helper used
            // here.
            int ret = 0;

            //Suspend read status thread
            SurspendReadThread();
            //Stop arm motor flow
            ret = StopMotorFlow();
            // A nonzero StopMotorFlow result aborts the write, and the read thread suspended just
            // above is resumed so that status polling continues.
            if (0 != ret)
            {
                //Start status read thread
                RestoreReadThread();
                return;
            }
            // Resets the verify indicator and the target CRC label, so a result from an earlier
            // run is not shown while this one is in progress.
            ClearWriteEfuseStatus();

            //Initialize efuse download status
            m_wDownloadFlag = 0;

            //Progress bar for download progress
            #region UI Status Display
            statusBar1.Items.Clear();

            // Seven items are added in this order: 0 title, 1 device text, 2 elapsed label, 3
            // elapsed value, 4 status ellipse, 5 message, 6 progress bar. Later code fetches
            // indices 3 and 6 with GetItemAt, so inserting or reordering items here would make
            // those casts yield null.
            TextBlock DeviceTitle = new TextBlock();
            DeviceTitle.Text = "Device:";
            DeviceTitle.Width = 50;
            DeviceTitle.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(DeviceTitle);

            TextBlock DeviceName = new TextBlock();
            DeviceName.Text = "downloading...";
            DeviceName.Width = 80;
            DeviceName.HorizontalAlignment = HorizontalAlignment.Left;
            DeviceName.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(DeviceName);

            TextBlock ElapsedTime = new TextBlock();
            ElapsedTime.Text = "Elaps Time:";
            ElapsedTime.Width = 80;
            statusBar1.Items.Add(ElapsedTime);

            TextBlock EcelpsedTimeValue = new TextBlock();
            EcelpsedTimeValue.Text = "00:00:00";
            EcelpsedTimeValue.Width = 80;
            statusBar1.Items.Add(EcelpsedTimeValue);

            Ellipse StatusFlag = new Ellipse();
            StatusFlag.HorizontalAlignment = HorizontalAlignment.Right;
            StatusFlag.VerticalAlignment = VerticalAlignment.Center;
            StatusFlag.Width = 12;
            StatusFlag.Height = 12;
            // Shares the brush object that flagEllipse holds at this moment; this method does not
            // set it again.
            StatusFlag.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(StatusFlag);

            TextBlock StatusMessage = new TextBlock();
            // lblMessage.Content must be non-null here, because ToString is called on it directly.
            StatusMessage.Text = lblMessage.Content.ToString();
            StatusMessage.Width = 80;
            statusBar1.Items.Add(StatusMessage);

            ProgressBar StatusProgress = new ProgressBar();
            StatusProgress.Width = 480;
            StatusProgress.Height = 20;

            Duration Durationtime_WriteEFS = new Duration(TimeSpan.FromSeconds(1));
            // A DoubleAnimation given only a target value animates from the bar's current value (0
            // for a new bar) to 20 over one second.
            DoubleAnimation Process_Val_WriteEFS = new DoubleAnimation(20, Durationtime_WriteEFS);
            StatusProgress.BeginAnimation(ProgressBar.ValueProperty, Process_Val_WriteEFS);
            ToolTip Process_val_WriteEFS_ToolTip = new ToolTip();
            Process_val_WriteEFS_ToolTip.Content = "write efs: 20%";
            StatusProgress.ToolTip = Process_val_WriteEFS_ToolTip;

            statusBar1.Items.Add(StatusProgress);

            // Start time for the elapsed-time text that is written into item 3 after the write.
            dtBeginTime = System.DateTime.Now;
            #endregion
            int j = 0;
            // Staging table for the pass-through write: each entry is one efuse bit with its bit
            // address. 384 slots are allocated, and at most index 319 is filled below.
            DllDebuggerAPI.S_PreReg sPreRegTemp = new DllDebuggerAPI.S_PreReg();
            sPreRegTemp.adwRegAdd = new UInt32[384];
            sPreRegTemp.adwRegVal = new UInt32[384];
            sPreReg.byRegisterNum = 34;                                 //17x2 ,wfs + rfs

            for (j = 0; j < sPreReg.byRegisterNum; j++)
            {
                sPreRegTemp.adwRegAdd[j] = 0;
                sPreRegTemp.adwRegVal[j] = 0;
            }

            //Progress bar for download progress
            ProgressBar StatusProgressFirst = (statusBar1.Items.GetItemAt(6) as ProgressBar);
            // Moves the same bar (item 6) on to 60 before the bits are copied and sent.
            Duration Durationtime_WriteSuccess = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation Process_Val_WriteSuccess = new DoubleAnimation(60, Durationtime_WriteSuccess);
            StatusProgressFirst.BeginAnimation(ProgressBar.ValueProperty, Process_Val_WriteSuccess);
            ToolTip Process_val_WriteSuccess_ToolTip = new ToolTip();
            Process_val_WriteSuccess_ToolTip.Content = "writing efs:60%";
            StatusProgressFirst.ToolTip = Process_val_WriteSuccess_ToolTip;

            statusBar1.Items.Refresh();


            // Expands 34 bytes of source bits into per-bit entries. Bytes 0..31 map to bit
            // addresses 0..255 at the same index. Bytes 32 and 33 are shifted up by six bytes, so
            // byte 32 bit 0 goes to index and address (32+6)*8 = 304, and byte 33 bit 7 ends at
            // 319. Slots 256..303 stay zero.
            for (j = 0; j < sPreReg.byRegisterNum; j++)
            {
                // byRegType is fixed at 1, so the per-bit branch below is always taken.
                byte byRegType = 1;
                if (1 == byRegType)
                {
                    for (int nbit = 0; nbit < 8; nbit++)
                    {
                        // m_byWriteBufSrcMode 1 takes the bits from m_byWEfuseBitArr and 2 takes
                        // them from m_byREfuseBitArr; any other value leaves the staging table all
                        // zero but still sends it.
                        if (1 == m_byWriteBufSrcMode)
                        {
                            if (j <= 31)
                            {
                                sPreRegTemp.adwRegVal[j * 8 + nbit] = m_byWEfuseBitArr[j * 8 + nbit];
                                sPreRegTemp.adwRegAdd[j * 8 + nbit] = (UInt32)(j * 8 + nbit);
                            }
                            else
                            {
                                // The source index stays j*8+nbit (compact, up to 271), while the
                                // destination index and the address use j+6.
                                sPreRegTemp.adwRegVal[(j+6) * 8 + nbit] = m_byWEfuseBitArr[j * 8 + nbit];
                                sPreRegTemp.adwRegAdd[(j+6) * 8 + nbit] = (UInt32)((j+6) * 8 + nbit);

                            }
                            

                        }
                        else if (2 == m_byWriteBufSrcMode)
                        {
                            if (j <= 31)
                            {
                                sPreRegTemp.adwRegVal[j * 8 + nbit] = m_byREfuseBitArr[j * 8 + nbit];
                                sPreRegTemp.adwRegAdd[j * 8 + nbit] = (UInt32)(j * 8 + nbit);
                            }
                            else
                            {
                                sPreRegTemp.adwRegVal[(j + 6) * 8 + nbit] = m_byREfuseBitArr[j * 8 + nbit];
                                sPreRegTemp.adwRegAdd[(j + 6) * 8 + nbit] = (UInt32)((j + 6) * 8 + nbit);

                            }

                        }
                    }
                }
            }

            
            // The count covers the whole span 0..319: (34+6)*8 = 320 entries, including the zero
            // slots 256..303.
            sPreRegTemp.byRegisterNum = (UInt16)((sPreReg.byRegisterNum + 6)*8);             //wfs + rfs + 36-bit modify + 44-bit model
            byte byOptTypeMSB = 0x05;
            byte byOptTypeLSB = 0x13;
            // The MSB/LSB pair is selected before the pass-through command; HandleVerifyFlow
            // selects the same pair before its read.
            bool bret = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptTypeMSB, byOptTypeLSB);
            if (false == bret)
            {
                // A failure here ends the handler; the pass/fail counters stay as they were and
                // m_wDownloadFlag stays at the 0 set above.
                ret = 2;
                MessageBox.Show("Write efuse Fail...");
                return;
            }

            // Sends the staging table by ref; a nonzero return ends the handler with the same
            // message as a failed type selection.
            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough((Int32)(DllDebuggerAPI.E_RW_CMD.WRITE_EFUSE_CMD), ref sPreRegTemp);
            if (0 != ret)
            {
                MessageBox.Show("Write efuse Fail...");
                return;
            }

            //Verify efuse
            Thread.Sleep(10);


            // With communication simulation checked, Bit2Byte also packs the chosen source bits
            // into bytes in the shared sPreReg field, and the text log is written after that
            // packing. HandleVerifyFlow later rewrites sPreReg's addresses and count but not its
            // values.
            if (true == checkBox_SimulateComm.IsChecked)
            {
                if (1 == m_byWriteBufSrcMode)
                    Bit2Byte(sPreReg.byRegisterNum, m_byWEfuseBitArr);
                else if (2 == m_byWriteBufSrcMode)
                    Bit2Byte(sPreReg.byRegisterNum, m_byREfuseBitArr);

                LogWriteEfuseToTxt();
            }



            //Progress bar for download progress
            dtEndTime = System.DateTime.Now;
            // TimeSpan.ToString gives hh:mm:ss followed by a fraction; Substring(0, 11) keeps it
            // to hundredths, e.g. 00:00:01.2345678 becomes 00:00:01.23.
            TimeSpan ts = dtEndTime.Subtract(dtBeginTime);
            string strts = ts.ToString();
            String strMMSS = strts.Substring(0, 11);

            // Item 3 is the elapsed-value TextBlock added above; this index depends on the add
            // order.
            TextBlock ElapsedTimeValue = (statusBar1.Items.GetItemAt(3) as TextBlock);
            ElapsedTimeValue.Text = strMMSS;
            statusBar1.Items.Refresh();

            //Progress bar for download progress
            ProgressBar StatusProgressSecond = (statusBar1.Items.GetItemAt(6) as ProgressBar);
            Duration Durationtime_80Percent = new Duration(TimeSpan.FromSeconds(1));
            // 80 marks the write as done before the read-back starts.
            DoubleAnimation Process_Val_80Percent = new DoubleAnimation(80, Durationtime_80Percent);
            StatusProgressSecond.BeginAnimation(ProgressBar.ValueProperty, Process_Val_80Percent);
            ToolTip Process_val_80Percent_ToolTip = new ToolTip();
            Process_val_80Percent_ToolTip.Content = "downloading:80%";
            StatusProgressSecond.ToolTip = Process_val_80Percent_ToolTip;
            statusBar1.Items.Refresh();


            //Verify every byte of EEPROM memory region
            ret = HandleVerifyFlow();
            // A read-back failure only shows a message: the pass/fail counters and m_wDownloadFlag
            // are left unchanged, with the flag still 0.
            if (0 != ret)
            {
                MessageBox.Show("read efuse fail");
            }
            else
            {
                //Check checksum values 
                ret = CompreCrcVal(m_wTgtSrcVal);
                // CompreCrcVal compares the read-back CRC with label_SrcCrc. A mismatch counts as
                // a failed write and sets m_wDownloadFlag to 0x02; a match counts as passed and
                // sets it to 0x01.
                if (0 != ret)
                {
                    m_dwFailCnt += 1;
                    textBox_FailedCnt.Text = m_dwFailCnt.ToString();
                    m_wDownloadFlag = 0x02;
                }
                else
                {
                    m_dwPassCnt += 1;
                    m_wDownloadFlag = 0x01;
                    textBox_PassedCnt.Text = m_dwPassCnt.ToString();

                    //Progress bar for download progress
                    ProgressBar StatusProgressCompleted = (statusBar1.Items.GetItemAt(6) as ProgressBar);
                    Duration Durationtime_Completed = new Duration(TimeSpan.FromSeconds(1));
                    DoubleAnimation Process_Val_Completed = new DoubleAnimation(100, Durationtime_Completed);
                    StatusProgressCompleted.BeginAnimation(ProgressBar.ValueProperty, Process_Val_Completed);
                    ToolTip Process_val_Completed_ToolTip = new ToolTip();
                    Process_val_Completed_ToolTip.Content = "downloading:100%";
                    StatusProgressCompleted.ToolTip = Process_val_Completed_ToolTip;
                    statusBar1.Items.Refresh();

                }

                // The total is recomputed from both counters rather than incremented, e.g. 5
                // passed and 2 failed give 7; read-back failures are not counted in it.
                m_dwTotalCnt = m_dwPassCnt + m_dwFailCnt;
                textBox_TotalCnt.Text = m_dwTotalCnt.ToString();
            }
            #endregion
        }

        #region "Efuse conversion and verify"
        //Convert efuse bit value return by verify function to physical byte value
        private int Bit2Byte(UInt16 wByteNum, byte[] byDataBuf)
        {
            // Packs wByteNum groups of eight bits from byDataBuf into bytes in the shared sPreReg
            // field, bit 0 first: bits 1,0,1,0,0,0,0,0 in one group give 0x05. Each source entry
            // must be 0 or 1, because it is shifted and ORed without a mask. Addresses follow the
            // same six-byte gap as the write table: group i gets 16+i up to i = 31 and 16+i+6
            // after that, so groups 32 and 33 get 54 and 55. Always returns 0.
            int ret = 0;

            for (int i = 0; i < wByteNum; i++)
            {
                if (i <= 31)
                    sPreReg.adwRegAdd[i] = (byte)(16 + i);
                else
                    sPreReg.adwRegAdd[i] = (byte)(16 + i + 6);
                
                // The byte cast keeps the low eight bits; with 0/1 inputs nothing is lost.
                sPreReg.adwRegVal[i] = (byte)((byDataBuf[i * 8 + 7] << 7) |
                                              (byDataBuf[i * 8 + 6] << 6) |
                                              (byDataBuf[i * 8 + 5] << 5) |
                                              (byDataBuf[i * 8 + 4] << 4) |
                                              (byDataBuf[i * 8 + 3] << 3) |
                                              (byDataBuf[i * 8 + 2] << 2) |
                                              (byDataBuf[i * 8 + 1] << 1) |
                                              (byDataBuf[i * 8 + 0] << 0));

            }
            return ret;
        }
        //Convert physical byte value to efuse bit value reference
        private int Byte2Bit(UInt16 wByteNum, byte[] byDataBuf)
        {
            // Reverses Bit2Byte's packing: byte i of byDataBuf becomes eight 0/1 entries at
            // m_byAdminREfuseBitArr[i*8 .. i*8+7], bit 0 first, so 0x05 gives 1,0,1,0,0,0,0,0. It
            // writes into that field whichever buffer is passed in, and always returns 0.
            int ret = 0;
            for (int i = 0; i < wByteNum; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    m_byAdminREfuseBitArr[i * 8 + j] = (byte)((byDataBuf[i] >> j) & 0x01);
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads the efuse back and checks its CRC without writing anything. The guards and the
        /// suspend/stop sequence match the write handler, but here a CRC mismatch only sets
        /// m_wDownloadFlag to 0x02 and leaves the pass/fail counters alone.
        /// </summary>
        private void btn_Verify_Click(object sender, RoutedEventArgs e)
        {
            int ret = 0;

            if (false == btnRead.IsEnabled)
            {
                MessageBox.Show("please connect device...", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            //Check if efuse code file available
            string strcodefile = textBox_CodeFile.Text;
            if (0 == strcodefile.Length)
            {
                MessageBox.Show("code file is empty, please generate or open first.");
                return;
            }

           ret = 0;
           // Emits a debug marker through OutputDebugString before the flow starts.
           OutputDebugString("38");

            //Suspend read status thread
            SurspendReadThread();
            //Stop arm motor flow
            ret = StopMotorFlow();
            // As on the write path, the read thread is resumed before returning.
            if (0 != ret)
            {
                RestoreReadThread();
                return;
            }
            ClearWriteEfuseStatus();

            //Initialize efuse download status
            m_wDownloadFlag = 0;

            // Pauses 50 ms on the UI thread after the motor stop, before the status bar is rebuilt
            // and the read starts.
            System.Threading.Thread.Sleep(50);

            //Progress bar for read progress
            #region UI Status Display
            statusBar1.Items.Clear();

            // Uses the same seven-item layout as the write handler; items 3 and 6 are fetched by
            // index further down.
            TextBlock ReadDeviceTitle = new TextBlock();
            ReadDeviceTitle.Text = "Device:";
            ReadDeviceTitle.Width = 50;
            ReadDeviceTitle.HorizontalAlignment = HorizontalAlignment.Left;
            statusBar1.Items.Add(ReadDeviceTitle);

            TextBlock ReadDeviceName = new TextBlock();
            ReadDeviceName.Text = "reading efuse...";
            ReadDeviceName.Width = 80;
            ReadDeviceName.HorizontalAlignment = HorizontalAlignment.Left;
            ReadDeviceName.VerticalAlignment = VerticalAlignment.Stretch;
            statusBar1.Items.Add(ReadDeviceName);

            TextBlock ReadElapsedTime = new TextBlock();
            ReadElapsedTime.Text = "Elaps Time:";
            ReadElapsedTime.Width = 80;
            statusBar1.Items.Add(ReadElapsedTime);

            TextBlock ReadEcelpsedTimeValue = new TextBlock();
            ReadEcelpsedTimeValue.Text = "00:00:00";
            ReadEcelpsedTimeValue.Width = 80;
            statusBar1.Items.Add(ReadEcelpsedTimeValue);

            Ellipse ReadStatusFlag = new Ellipse();
            ReadStatusFlag.HorizontalAlignment = HorizontalAlignment.Right;
            ReadStatusFlag.VerticalAlignment = VerticalAlignment.Center;
            ReadStatusFlag.Width = 12;
            ReadStatusFlag.Height = 12;
            ReadStatusFlag.Fill = flagEllipse.Fill;
            statusBar1.Items.Add(ReadStatusFlag);

            TextBlock ReadStatusMessage = new TextBlock();
            ReadStatusMessage.Text = lblMessage.Content.ToString();
            ReadStatusMessage.Width = 80;
            statusBar1.Items.Add(ReadStatusMessage);

            ProgressBar StatusProgress = new ProgressBar();
            StatusProgress.Width = 480;
            StatusProgress.Height = 20;

            Duration Durationtime_ReadEFS = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation Process_Val_ReadEFS = new DoubleAnimation(20, Durationtime_ReadEFS);
            StatusProgress.BeginAnimation(ProgressBar.ValueProperty, Process_Val_ReadEFS);
            ToolTip Process_val_ReadEFS_ToolTip = new ToolTip();
            Process_val_ReadEFS_ToolTip.Content = "reading: 20%";
            StatusProgress.ToolTip = Process_val_ReadEFS_ToolTip;

            statusBar1.Items.Add(StatusProgress);

            // The elapsed time is shown only when the CRC matches; on a read failure or a
            // mismatch, item 3 keeps 00:00:00.
            dtBeginTime = System.DateTime.Now;

            // Item 6 is the bar created just above, now animated on to 40.
            ProgressBar StatusProgressSecond = (statusBar1.Items.GetItemAt(6) as ProgressBar);
            Duration Durationtime_SuccessReadSome = new Duration(TimeSpan.FromSeconds(1));
            DoubleAnimation Process_Val_SuccessReadSome = new DoubleAnimation(40, Durationtime_SuccessReadSome);
            StatusProgressSecond.BeginAnimation(ProgressBar.ValueProperty, Process_Val_SuccessReadSome);
            ToolTip Process_val_SuccessReadSome_ToolTip = new ToolTip();
            Process_val_SuccessReadSome_ToolTip.Content = "reading efs:60%";
            StatusProgressSecond.ToolTip = Process_val_SuccessReadSome_ToolTip;
            statusBar1.Items.Refresh();

            #endregion

            //Verify every byte
            ret = HandleVerifyFlow();
            // On a read failure no status flag is set, so m_wDownloadFlag stays at the 0 from the
            // reset above.
            if (0 != ret)
            {
                MessageBox.Show("read efuse fail");
            } 
            else
            {
                //Check checksum values 
                ret = CompreCrcVal(m_wTgtSrcVal);
                if (0 != ret)
                {
                    m_wDownloadFlag = 0x02;
                }
                else
                {
                    #region "Update Verify & Operation Status"
                    m_wDownloadFlag = 0x01;

                    // This 10 ms pause comes before the end time is taken, so it is included in
                    // the elapsed time shown.
                    Thread.Sleep(10);
                    dtEndTime = System.DateTime.Now;
                    TimeSpan ts = dtEndTime.Subtract(dtBeginTime);
                    string strts = ts.ToString();
                    // Uses the same 11-character cut as the write path, e.g. 00:00:00.5123456
                    // becomes 00:00:00.51.
                    String strMMSS = strts.Substring(0, 11);

                    TextBlock ElapsedTimeValue = (statusBar1.Items.GetItemAt(3) as TextBlock);
                    ElapsedTimeValue.Text = strMMSS;
                    statusBar1.Items.Refresh();

                    ProgressBar StatusProgressSchedule = (statusBar1.Items.GetItemAt(6) as ProgressBar);
                    Duration Durationtime_CompletedReadEFS = new Duration(TimeSpan.FromSeconds(1));
                    DoubleAnimation Process_Val_CompletedReadEFS = new DoubleAnimation(100, Durationtime_CompletedReadEFS);
                    StatusProgressSchedule.BeginAnimation(ProgressBar.ValueProperty, Process_Val_CompletedReadEFS);
                    ToolTip Process_val_CompletedReadEFS_ToolTip = new ToolTip();
                    Process_val_CompletedReadEFS_ToolTip.Content = "100%, read efuse completely";
                    StatusProgressSchedule.ToolTip = Process_val_CompletedReadEFS_ToolTip;
                    statusBar1.Items.Refresh();
                    // This 100 ms pause comes after the bar update and is not counted in the
                    // elapsed time.
                    Thread.Sleep(100);
                    #endregion

                }

            }
        }

        /// <summary>
        /// Reads 34 efuse bytes bit by bit, rebuilds them in m_byREfuseArr, and leaves the CRC16 of
        /// the 272 bits in m_wTgtSrcVal. Returns 2 if the operation type cannot be selected, the
        /// DLL's code if the read fails, and 0 otherwise.
        /// </summary>
        public int HandleVerifyFlow()
        {
            int ret = 0;
            // Cleared first, so a failed read leaves 0 rather than the CRC from an earlier run.
            m_wTgtSrcVal = 0;

            //Read flash efuse data (8 x 16)
            DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
            // This local hides the field of the same name: plain sPreReg below is the per-bit read
            // table, and this.sPreReg is the per-byte field.
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];
            sPreReg.byRegisterNum = 34;                                  //8 bit has been 1
            for (int i = 0; i < sPreReg.byRegisterNum; i++)
            {
                sPreReg.adwRegAdd[i] = 0;
                sPreReg.adwRegVal[i] = 0;
            }

            //Write chip register table
            this.sPreReg.byRegisterNum = 34;

            // The field addresses use the byte mapping 16+i, then 16+i+6 from i = 32, giving 54
            // and 55 for the last two bytes, the same as Bit2Byte.
            for (int i = 0; i < sPreReg.byRegisterNum; i++)
            {
                if (i <= 31)
                    this.sPreReg.adwRegAdd[i] = (UInt32)(16 + i);
                else
                    this.sPreReg.adwRegAdd[i] = (UInt32)(16 + i + 6);

            }

            // Unlike the write table, the read table stays compact: bytes 32 and 33 keep indices
            // 256..271 while their addresses are shifted to 304..319.
            for (int i = 0; i < sPreReg.byRegisterNum; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    if (i <= 31)
                        sPreReg.adwRegAdd[i * 8 + j] = (UInt32)(i * 8 + j);
                    else
                        sPreReg.adwRegAdd[i * 8 + j] = (UInt32)((i + 6) * 8 + j);

                }
            }
            // This gives 272 entries for the read.
            sPreReg.byRegisterNum = (UInt16)(this.sPreReg.byRegisterNum * 8);          //34 * 8, by bit wise operation for data


            byte byOptTypeMSB = 0x05;
            byte byOptTypeLSB = 0x13;
            bool bret = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptTypeMSB, byOptTypeLSB);
            if (false == bret)
            {
                ret = 2;
                return ret;
            }

            // A failed read shows its own message here, and both callers show another one on the
            // nonzero return.
            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough((Int32)(DllDebuggerAPI.E_RW_CMD.READ_EFUSE_CMD), ref sPreReg);
            if (0 != ret)
            {
                MessageBox.Show("read efuse Fail...");
                return ret;
            }

            byte byValTemp = 0;

            // A bit counts as 1 only when the low byte of its returned value is exactly 0xFF; any
            // other value, e.g. 0x01 or 0xFE, gives 0. Byte i is rebuilt from entries i*8..i*8+7,
            // bit 0 first.
            for (int i = 0; i < this.sPreReg.byRegisterNum; i++)
            {
                m_byREfuseArr[i] = 0;

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 0)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 1] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 1)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 2] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 2)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 3] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 3)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 4] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 4)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 5] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 5)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 6] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 6)));

                byValTemp = (byte)(sPreReg.adwRegVal[i * 8 + 7] & 0xFF);
                if (0xFF == byValTemp)
                    m_byREfuseArr[i] = (byte)(m_byREfuseArr[i] | ((byte)(0x01 << 7)));
            }

            //CRC16 -  based on 272 bit
            UInt16 wCheckSum = 0;
            // The byte count comes from this.sPreReg, set to 34 above, so Byte2Bit fills bit
            // entries 0..271 and crc16 covers exactly those 272.
            UInt16 wByteNum = this.sPreReg.byRegisterNum;
            Byte2Bit(wByteNum, m_byREfuseArr);              //Reference 272 bit from the read bytes
            wCheckSum = crc16(m_byAdminREfuseBitArr, 272);
            // CompreCrcVal and LogEfuse2Bin read this value after the call.
            m_wTgtSrcVal = wCheckSum;


            return ret;
        }

        /// <summary>
        /// Saves the last read-back bits to a binary file with a trailer, then writes the text log.
        /// It reuses m_byAdminREfuseBitArr and m_wTgtSrcVal as they are, so HandleVerifyFlow has to
        /// have run first.
        /// </summary>
        public int LogEfuse2Bin(string strUserFilePath)
        {
            int ret = 0;

            UInt16 wCheckSum = 0;

            wCheckSum = m_wTgtSrcVal;

            //ASCII code = FT8213
            m_byAdminREfuseBitArr[384] = 70;
            m_byAdminREfuseBitArr[385] = 84;
            m_byAdminREfuseBitArr[386] = 56;
            m_byAdminREfuseBitArr[387] = 50;
            m_byAdminREfuseBitArr[388] = 49;
            m_byAdminREfuseBitArr[389] = 51;
            // The checksum is stored low byte first: 0x1234 puts 0x34 at 390 and 0x12 at 391.
            m_byAdminREfuseBitArr[390] = (byte)(wCheckSum & 0xFF);
            m_byAdminREfuseBitArr[391] = (byte)((wCheckSum & 0xFF00) >> 8);


            // The result of WriteEfuse2Bin is what this method returns; the text log call that
            // follows does not change it.
            ret = WriteEfuse2Bin(true, m_byAdminREfuseBitArr, strUserFilePath);

            LogReadEfueToTxt();

            return ret;
        }


        //Clear UI status for efuse download status

        private int ClearWriteEfuseStatus()
        {
            // Returns the verify indicator to its idle look: a gray ellipse, empty status text and
            // a target CRC of 0x0000. Always returns 0.
            ellipse_Verify.Fill = System.Windows.Media.Brushes.LightGray;
            label_VerifyStatus.Content = "";
            UInt16 wVal = 0x0000;
            string strVal = string.Format("0x{0:X4}", wVal);

            label_TargetCrc.Content = strVal;

            return 0;
        }


        //Compare target checksum and source checksum
        private int CompreCrcVal(UInt16 wCrcVal)
        {
            // Returns 0 when the hex text in label_SrcCrc equals wCrcVal and 1 otherwise; in both
            // cases it shows wCrcVal in label_TargetCrc.
            int ret = 0;

            string str = label_SrcCrc.Content.ToString();
            // Convert.ToUInt16 with base 16 accepts an optional 0x prefix, so 0x1A2B parses to
            // 0x1A2B. Text that is not hex or exceeds 0xFFFF throws instead of returning 1.
            UInt16 srcval = Convert.ToUInt16(str, 16);

            if (srcval == wCrcVal)
            {
                ret = 0;
            }
            else
            {
                ret = 1;
            }

            // X4 pads to four uppercase digits, e.g. 0xABC shows as 0x0ABC.
            string strVal = string.Format("0x{0:X4}", wCrcVal);
            label_TargetCrc.Content = strVal;

            return ret;
        }

        #endregion "end"


        // Login window accessible by control+f+t
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Checks the live key state, so the keys can be pressed in any order as long as left
            // Ctrl, F and T are all held when a key-down arrives; right Ctrl does not count.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.F) && Keyboard.IsKeyDown(Key.T))
            {
                LoginWindow windowLogin = new LoginWindow();
                // ShowDialog blocks this handler until the login window is dismissed.
                windowLogin.ShowDialog();
                windowLogin.Close();
            }
        }


        /// <summary>
        /// Writes the slave address and UID1, typed in hex, into two device registers through
        /// pass-through command 1, updating the config struct and the m_byREfuseArr copies on the
        /// way.
        /// </summary>
        private int WriteChipIDReg()
        {
            int ret = 0;
            //Read Global Param to EEPROM Register
            DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];
            sPreReg.byRegisterNum = 2;                                      //17 16

            //Input slave id and UID1 id
            string strValue = textBox_SlvID.Text;
            // Convert.ToByte with base 16 throws on empty text, non-hex text or values above 0xFF,
            // before anything is sent.
            byte tempValue = Convert.ToByte(strValue, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = tempValue;

            strValue = textBox_UID1.Text;
            tempValue = Convert.ToByte(strValue, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = tempValue;


            byte SlaveId = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            byte isd_DRVMO = m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM;
            // Register 54 packs the slave id above bit 0 and the low bit of byIsdDrvM into bit 0:
            // SlaveId 0x2A with byIsdDrvM 1 gives 0x55. The byte cast drops the top bit of
            // SlaveId, so 0x80 and 0x00 give the same value.
            sPreReg.adwRegVal[1] = (byte)((SlaveId << 1) + (isd_DRVMO & 0x01));
            sPreReg.adwRegAdd[1] = 54;
            // Mirrors each register value into m_byREfuseArr at 38 and 39 before the send, so the
            // copies change even if the send fails.
            m_byREfuseArr[38] = (byte)sPreReg.adwRegVal[1];

            byte UID1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            // Table entry 0 holds register 55 and entry 1 holds register 54, so the entry order
            // differs from the address order.
            sPreReg.adwRegVal[0] = UID1;
            sPreReg.adwRegAdd[0] = 55;
            m_byREfuseArr[39] = (byte)sPreReg.adwRegVal[0];

            byte byOptTypeMSB = (byte)eOptStruct.eScalInTer2;
            byte byOptTypeLSB = 0x13;
            bool B_GPLB32SetOptType = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptTypeMSB, byOptTypeLSB);
            if (false == B_GPLB32SetOptType)
            {
                ret = 2;
                return ret;
            }

            // Both branches return ret: 0 on success, or the DLL's code on failure.
            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref sPreReg);
            if (0 != ret)
                return ret;
            else
                return ret;
        }


        //Set I2C address.
        private int SetCurrentDevID()
        {
            // Sends the address typed in textBox_SetI2CAddr to register 54, and 0 to register 55,
            // through pass-through command 4. Unlike WriteChipIDReg, the typed byte is sent as is,
            // without a shift or an extra low bit.
            int ret = 0;

            //Read Global Param to EEPROM Register
            DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];
            sPreReg.byRegisterNum = 2;                                      //17 16


            // I2C Device ID
            sPreReg.adwRegAdd[0] = 54;
            string strValue = textBox_SetI2CAddr.Text;
            // Parses the text as hex; invalid text or a value over 0xFF throws before the
            // operation type is set.
            byte tempValue = Convert.ToByte(strValue, 16);
            sPreReg.adwRegVal[0] = tempValue;

            sPreReg.adwRegAdd[1] = 55;
            sPreReg.adwRegVal[1] = 0;

            byte byOptTypeMSB = (byte)eOptStruct.eScalInTer2;
            byte byOptTypeLSB = 0x13;
            bool B_GPLB32SetOptType = DllDebuggerAPI.DLL_GPLB32SetOptType(byOptTypeMSB, byOptTypeLSB);
            if (false == B_GPLB32SetOptType)
            {
                ret = 2;
                return ret;
            }

            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(4, ref sPreReg);
            if (0 != ret)
            {
                return ret;
            }
            else
                return ret;

        }


        //Get communication status. If communication is true - Open Device.
        private int GetCommStatus()
        {
            // Queries the link through command 3 without selecting an operation type first. On a
            // call error it returns the DLL code, and m_byCommunicationStatus keeps the 0 set
            // here, the same value that means success below, so only the return value tells a call
            // error apart.
            int ret = 0;

            m_byCommunicationStatus = 0;    //Communication commucation.

            //Global Param to EEPROM Register
            DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];
            sPreReg.byRegisterNum = 2;  // Common 16 with global 17 reg.

            sPreReg.adwRegVal[0] = 0x00;
            // Entry 1 is preset to 1 before the call; afterwards its low byte is read back as the
            // status, with 0 meaning the device answered.
            sPreReg.adwRegVal[1] = 0x01;

            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(3, ref sPreReg);
            if (0 != ret)
            {
                return ret;
            }

            m_byCommunicationStatus = (byte)(sPreReg.adwRegVal[1] & 0xFF);

            if (0 == m_byCommunicationStatus)
            {
                //I2C Slave Device Address
                byte byTemp = 0;
                // On status 0, entry 0 carries the current slave address, which is stored in the
                // config and shown as two uppercase hex digits, e.g. 42 shows as 0x2A.
                byTemp = (byte)(sPreReg.adwRegVal[0] & 0xFF);
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = (byte)(byTemp & 0xFF);
                //Update current device address to textbox
                string strTmp = string.Format("0x{0:X2}", m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId);
                textBox_SetI2CAddr.Text = strTmp;

            }
            return ret;
        }


        //Scan IIC Devide ID
        //Scan EEPROM I2C Address, Scan I2C Address from standard I2C device address.
        private int ScanI2CAddrDevID()
        {
            // Issues the same command 3 query as GetCommStatus, with both entries preset to 0.
            // Status 1 shows a warning; any other status takes entry 0 as the slave address but,
            // unlike GetCommStatus, leaves textBox_SetI2CAddr unchanged.
            int ret = 0;

            //Read Global Param to EEPROM Register
            DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
            sPreReg.byRegisterNum = 2;                                      //17 16
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];

            sPreReg.adwRegVal[0] = 0;
            sPreReg.adwRegVal[1] = 0;

            ret = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(3, ref sPreReg);
            if (0 != ret)
            {
                return ret;
            }
            int tempaddr = 0;


            m_byCommunicationStatus = (byte)(sPreReg.adwRegVal[1] & 0xFF);

            // Returns ret (0) after the warning, so the return value reports success; only
            // m_byCommunicationStatus shows that the link failed.
            if (1 == m_byCommunicationStatus)
            {
                MessageBox.Show("Communication fail, Are you sure to connect the target?");
                return ret;
            }
            else
            {
                //Target device address, kept where GetCommStatus keeps it
                tempaddr = (byte)(sPreReg.adwRegVal[0] & 0xFF);
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = (byte)tempaddr;
                return ret;
            }
        }
    }
}
