/*
 * Backs the motor-configuration window: focus-loss handlers range-check typed settings, and
 * Generate and Open build or load an efuse image file. Each check parses its text box, shows the
 * allowed range on bad input and puts back the loaded config value or the resource default. Valid
 * input is left in the box as typed. Generate takes the slave ID and UID1 boxes into registers 32
 * and 33 of sPreReg and spreads the 34 registers into one byte per bit. It appends a tag and a
 * CRC, writes the file, shows the CRC and the I2C address, and starts Downloadtimer. StopMotorFlow
 * reads the device status and, if the motor runs, may call StopMotor, which sends a change-speed
 * command and polls m_wRunningSpeed while the read thread updates it.
 */
namespace EvlaRel
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Remoting.Messaging;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using ZedGraph;

    public partial class MainWindow : Window
    {
        //////////////////////////configuration parameter for Basic item

        private void textBox_LimitSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            // The three bases are zeroed and then recomputed by CacluCurrenAndSpeedBase on each
            // focus loss, so the limit below comes from that call's current result and not from an
            // earlier one.
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0; 
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();

            int iRet = 0;
            float maxCurrent = m_fMotorCurrentBase;
            // The cast drops the fraction. A speed base of 3000.9 gives an upper limit of 3000.
            UInt16 wMaxRpm = (UInt16)(m_fMotorSpeedBase);
            string strText = this.textBox_LimitSpeed.Text;
            UInt16 num = 0;
            try
            {
                // UInt16.Parse throws on text, on negative values and on values above 65535, so
                // all of these reach the catch block with the same message as an over-limit value.
                num = UInt16.Parse(strText);
                if (num > wMaxRpm)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + wMaxRpm.ToString());
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + wMaxRpm.ToString());
                iRet = 1;
            }
            if (iRet != 0)
            {
                // After a failed check, the field is restored to the loaded config value if a
                // user config is shown, and otherwise to the resource default.
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LimitSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wLimitSpeed.ToString();
                }
                else
                {
                    this.textBox_LimitSpeed.Text = (string)this.FindResource("Cfg_RunLimitSpeed");
                }
                return;
            }
        }

        private void textBox_LockFlux_LostFocus(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            string strText = this.textBox_LockFlux.Text;
            byte num = 0;
            try
            {
                // Byte.Parse throws for anything outside 0 to 255, so the catch block is where
                // out-of-range values end up here.
                num = Byte.Parse(strText);
                if (num > 255)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 255.");
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 255.");
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LockFlux.Text = m_sMotorParamCfg.m_sProtectCfg.wLockFlux.ToString();
                }
                else
                {
                    this.textBox_LockFlux.Text = (string)this.FindResource("Cfg_PtLockFlux");
                }
                return;
            }
        }

        private void textBox_LPLowCur_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0; 
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int iRet = 0;
            // Both low-power current limits are half the current base. For example, a base of 10.0
            // allows values from 0.0 up to 5.0.
            float maxCurrent = m_fMotorCurrentBase / 2;
            string strText = this.textBox_LPLowCur.Text;
            float num = 0.0f;
            try
            {
                num = float.Parse(strText);
                // Negative text parses as a float, so the explicit lower bound is what rejects it
                // here.
                if (num < 0 || num > maxCurrent)
                {
                    System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent.ToString());
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent.ToString());
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LPLowCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent.ToString();
                }
                else
                {
                    this.textBox_LPLowCur.Text = (string)this.FindResource("Cfg_PtLPLowCurrent");
                }
                return;
            }
        }

        private void textBox_LPNorhCur_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0; 
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int iRet = 0;
            float maxCurrent = m_fMotorCurrentBase / 2;
            string strText = this.textBox_LPNorhCur.Text;
            float num = 0.0f;
            try
            {
                num = float.Parse(strText);
                if (num < 0 || num > maxCurrent)
                {
                    System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent.ToString());
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent.ToString());
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LPNorhCur.Text = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent.ToString(); 
                }
                else
                {
                    this.textBox_LPNorhCur.Text = (string)this.FindResource("Cfg_PtLPNorhCurrent");
                }
                return;
            }
        }

        private void textBox_LockMinSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0; 
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();

            int iRet = 0;
            // The upper limit is a quarter of the speed base, truncated. A base of 4000 allows 0
            // to 1000.
            UInt16 numRpm = (UInt16)(m_fMotorSpeedBase/4);
            string strText = this.textBox_LockMinSpeed.Text;
            UInt16 num = 0;
            try
            {
                num = UInt16.Parse(strText);
                if (num > numRpm)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + numRpm.ToString());
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + numRpm.ToString());
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LockMinSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed.ToString();
                }
                else
                {
                    this.textBox_LockMinSpeed.Text = (string)this.FindResource("Cfg_PtLockMinSpeed");
                }
                return;
            }
        }
        private void textBox_LockMaxSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0; 
            m_fMotorSpeedBase = 0;
            CacluCurrenAndSpeedBase();
            int iRet = 0;
             // The upper limit is the whole speed base, truncated to an integer.
             UInt16 numRpm = (UInt16)((m_fMotorSpeedBase));
            string strText = this.textBox_LockMaxSpeed.Text;
            UInt16 num = 0;
            try
            {
                num = UInt16.Parse(strText);
                if (num > numRpm)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + numRpm.ToString());
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and " + numRpm.ToString());
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_LockMaxSpeed.Text = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed.ToString();
                }
                else
                {
                    this.textBox_LockMaxSpeed.Text = (string)this.FindResource("Cfg_PtLockMaxSpeed");
                }
                return;
            }
        }

        private void textBox_SlvID_LostFocus(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            string strText = this.textBox_SlvID.Text;
            byte num = 0;
            try
            {
                // With base 16, Convert.ToByte accepts an optional 0x prefix, so both "35" and
                // "0x35" parse. Values above 0xFF throw and go to the catch block.
                num = Convert.ToByte(strText, 16);
                // The ID is held to seven bits because CreateDebugOrDwnFile shifts it left by one
                // into register 32, and bit 0 of that register holds the byIsdDrvM flag.
                if (num > 0x7F)
                {
                    System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0x7F.");
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0x7F.");
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    // The stored ID is shown in the same 0x-prefixed two-digit hex form as the
                    // resource default. For example, 0x35 is shown as "0x35".
                    num = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
                    string retString = String.Format("0x{0:X2}", num);
                    this.textBox_SlvID.Text = retString;
                }
                else
                {
                    this.textBox_SlvID.Text = (string)this.FindResource("Cfg_UserCfgSlvID");
                }
                return;
            }
        }

        private void textBox_UID1_LostFocus(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            string strText = this.textBox_UID1.Text;
            byte num = 0;
            try
            {
                // Any byte value is accepted here. Only text that is not hex, or a value above
                // 0xFF, causes a revert.
                num = Convert.ToByte(strText, 16);
                if (num > 0xFF)
                {
                    System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0xFF.");
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input hex format integer between 0x00 and 0xFF.");
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    num = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
                    string retString = String.Format("0x{0:X2}", num);
                    this.textBox_UID1.Text = retString;
                }
                else
                {
                    this.textBox_UID1.Text = (string)this.FindResource("Cfg_UserCfgUID1");
                }
                return;
            }
        }

        private void textBox_PwmOffThr_LostFocus(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            string strText = this.textBox_PwmOffThr.Text;
            byte num = 0;
            try
            {
                // Accepted range is 0 to 50. Byte.Parse already rejects negatives and values above
                // 255.
                num = Byte.Parse(strText);
                if (num > 50)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 50.");
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 50.");
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_PwmOffThr.Text = m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr.ToString();
                }
                else
                {
                    this.textBox_PwmOffThr.Text = (string)this.FindResource("Cfg_OtherPwmOffThr");
                }
                return;
            }
        }

        private void textBox_SpdCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            string strText = this.textBox_SpdCtrl.Text;
            byte num = 0;
            try
            {
                // Accepted range is 0 to 100.
                num = Byte.Parse(strText);
                if (num > 100)
                {
                    System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                    iRet = 1;
                }
            }
            catch (Exception exp)
            {
                LOG.Write(exp.ToString());
                System.Windows.MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                iRet = 1;
            }
            if (iRet != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    this.textBox_SpdCtrl.Text = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl.ToString(); 
                }
                else
                {
                    this.textBox_SpdCtrl.Text = (string)this.FindResource("Cfg_UserCfgSpdCtrl");
                }
                return;
            }
        }
        private void checkBox_EnableWritingMode_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is null only in the indeterminate state, and then the download controls
            // are left as they are.
            bool? isChecked = this.checkBox_EnableWritingMode.IsChecked;
            if (isChecked != null)
            {
                bool bChecked = isChecked.Value;
                InitDownloadHShow(bChecked);
            }
        }

        /// <summary>
        /// Turns the efuse write and verify buttons and the three count boxes on or off together.
        /// Always returns 0.
        /// </summary>
        private int InitDownloadHShow(bool bChecked)
        {
            this.btn_WriteEfuse.IsEnabled = bChecked;
            this.btn_Verify.IsEnabled = bChecked;

            this.textBox_TotalCnt.IsEnabled = bChecked;
            this.textBox_PassedCnt.IsEnabled = bChecked;
            this.textBox_FailedCnt.IsEnabled = bChecked;
            return 0;
        }
        //CRC16-CCITT calculate

        private UInt16 crc16(byte[] buf, UInt16 length)
        {
            // CRC_SEED and POLY16 are defined elsewhere in the class.
            UInt16 crc = CRC_SEED;
            UInt16 tmp, data = 0;
            int i, cnt = 0;
            // Works MSB-first, one bit per pass. Every eighth pass loads the next byte into the
            // high byte of data. If the top bit of crc XOR data is set, the polynomial is applied
            // after both are shifted left. length counts bytes, so 272 bytes take 2176 passes.
            for (i = 0; i < length * 8; i++)
            {
                if (i % 8 == 0)
                    data = (UInt16)(buf[cnt++] << 8);
                tmp = (UInt16)(crc ^ data);
                crc <<= 1;
                data <<= 1;
                if ((tmp & 0x8000) != 0)
                    crc ^= POLY16;
            }
            return crc;
        }

        /// <summary>
        /// Writes pbyDataBuf to the file when bWriteFlag is true, and otherwise fills it from the
        /// file. Returns 0 on success and 1 after an exception or a null write buffer, with a
        /// message already shown. Returns 2 when the file read is not exactly 1024 bytes, and then
        /// leaves the buffer untouched.
        /// </summary>
        private int WriteEfuse2Bin(bool bWriteFlag, byte[] pbyDataBuf, string strFilePath)
        {
            int iRet = 0;
            FileStream fs;
            if (true == bWriteFlag)
            {
                try
                {
                    // OpenOrCreate does not truncate. Writing a shorter buffer over an existing
                    // longer file leaves the old tail bytes in place. Names made from a timestamp
                    // make this unlikely for Generate.
                    // The writer closes the stream on every path, the early return and a throw
                    // included.
                    fs = new FileStream(strFilePath, FileMode.OpenOrCreate);
                    using (BinaryWriter writeBin = new BinaryWriter(fs))
                    {
                        if (pbyDataBuf == null)
                        {
                            System.Windows.MessageBox.Show("write buffer invalid.");
                            return 1;
                        }
                        writeBin.Write(pbyDataBuf);
                    }
                    iRet = 0;
                }
                catch (Exception ex)
                {
                    LOG.Write(ex.ToString());
                    System.Windows.MessageBox.Show(ex.Message);
                    iRet = 1;
                }
            }
            else
            {
                try
                {
                    fs = new FileStream(strFilePath, FileMode.Open);
                    BinaryReader readBin = new BinaryReader(fs);
                    // Only a file of exactly 1024 bytes is accepted. The caller decides how to
                    // report code 2.
                    if (fs.Length == 1024)
                    {
                        readBin.Read(pbyDataBuf, 0, (int)fs.Length);
                        iRet = 0;
                    }
                    else
                        iRet = 2;
                    readBin.Close();
                    fs.Close();
                }
                catch (Exception ex)
                {
                    LOG.Write(ex.ToString());
                    System.Windows.MessageBox.Show(ex.Message);
                    iRet = 1;
                }
            } 
            return iRet;
        }

        /// <summary>
        /// Runs InitParamBeforeDebug and returns its result, but fills registers 32 and 33 whatever
        /// that result is. byDebugMode is not used here.
        /// </summary>
        private int CreateDebugOrDwnFile(byte byDebugMode)
        {
            int iRet = 0;
             iRet = this.InitParamBeforeDebug();

            string strValue = textBox_SlvID.Text;
            // Parses the box text as hex. Text that does not parse throws here, because this
            // method has no catch block.
            byte byValue = Convert.ToByte(strValue, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = byValue;
            byte bySlaveId = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            byte byIsdDrvM = m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM;

            strValue = textBox_UID1.Text;
            byValue = Convert.ToByte(strValue, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = byValue;

            int num = 0;
            num = 32;
             // Register num gets address 16 + num + 6, so register 32 is at 54 and register 33 at
             // 55. Its value is mirrored in m_byEfuseArr at num + 4.
             sPreReg.adwRegAdd[num] = (uint)(16 + num + 6);
            // Slave ID in bits 1 to 7 and the low bit of byIsdDrvM in bit 0. Slave 0x35 with
            // byIsdDrvM 1 gives 0x6B.
            m_byEfuseArr[num + 4] = (byte)((bySlaveId << 1) + (byIsdDrvM & 0x01));
            sPreReg.adwRegVal[num] = m_byEfuseArr[num + 4];

            num = 33;
            sPreReg.adwRegAdd[num] = (uint)(16 + num + 6);
            m_byEfuseArr[num + 4] = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            sPreReg.adwRegVal[num] = m_byEfuseArr[num + 4];

            if (0 != iRet)    
                return iRet;

            return iRet;
        }

        private void btn_Generate_Click(object sender, RoutedEventArgs e)
        {
            // The type index is fixed at 0x07, so the tagged file name under UserConfigFile is
            // always used.
            byte byDTypeIndex = 0x07;
            // The timestamp gives one-second resolution. Two Generate clicks in the same second
            // target the same file name.
            string strDateTimeName = string.Format("{0:yyyyMMdd_HHmmss}", DateTime.Now);
            if (byDTypeIndex == 0x07)
            {
                strDateTimeName = System.Environment.CurrentDirectory + "\\UserConfigFile\\FT8213_" + strDateTimeName + ".bin";
            }

            m_strWriteBinFile = strDateTimeName;

            textBox_CodeFile.Text = m_strWriteBinFile;

            byte byDebugMode = 0;
            int iRet = 0;

             iRet = CreateDebugOrDwnFile(byDebugMode);
            if (0 != iRet)
            {
                System.Windows.MessageBox.Show("create bin file failed..");
                return;
            }

            int num = 0;
            int j = 0;
            DllDebuggerAPI.S_PreReg sReadCache = new DllDebuggerAPI.S_PreReg();
            sReadCache.adwRegAdd = new uint[384];
            sReadCache.adwRegVal = new uint[384];

            // Only the first 34 registers are packed, giving 34 x 8 = 272 bit entries.
            sPreReg.byRegisterNum = 34;

            for (num = 0; num < sPreReg.byRegisterNum; num++)
            {
                sReadCache.adwRegAdd[num] = 0;
                sReadCache.adwRegVal[num] = 0;
            }


            for (num = 0; num < sPreReg.byRegisterNum; num++)
            {
                byte bFlag = 1;
                if (1 == bFlag)
                {
                    uint adwRegValTemp = 0;
                    uint nValue = 0;
                    adwRegValTemp = sPreReg.adwRegVal[num];
                    // Each register is unpacked LSB-first into eight entries holding 0 or 1. A
                    // value of 0x05 sets entries num*8 and num*8+2 to 1 and the other six to 0.
                    for (j = 0; j < 8; j++)
                    {
                        m_byWEfuseBitArr[num * 8 + j] = 0x00;
                        nValue = ((adwRegValTemp >> j) & 0x01);
                        if (nValue == 1)            
                        {
                            sReadCache.adwRegVal[num * 8 + j] = 1;
                            sReadCache.adwRegAdd[num * 8 + j] = (uint)(num * 8 + j);
                            m_byWEfuseBitArr[num * 8 + j] = 0x01;
                        }
                    }
                }
            }
            UInt16 wCrc16;
            wCrc16 = 0;
            // The CRC covers only the 272 bit entries. The tag at 384 to 389 and the CRC bytes at
            // 390 and 391 lie outside that span.
            wCrc16 = crc16(m_byWEfuseBitArr, 272);
            // A fixed six-character ASCII tag goes at entries 384 to 389.
            m_byWEfuseBitArr[384] = (byte)('F');
            m_byWEfuseBitArr[385] = (byte)('T');
            m_byWEfuseBitArr[386] = (byte)('8');
            m_byWEfuseBitArr[387] = (byte)('2');
            m_byWEfuseBitArr[388] = (byte)('1');
            m_byWEfuseBitArr[389] = (byte)('3');
            // The CRC is stored low byte first. A CRC of 0x1234 puts 0x34 at 390 and 0x12 at 391.
            m_byWEfuseBitArr[390] = (byte)(wCrc16 & 0x00FF);
            m_byWEfuseBitArr[391] = (byte)((wCrc16 & 0xFF00) >> 8);

            string strDis = string.Format("0x{0:X4}", wCrc16);
            string strValue = textBox_CodeFile.Text;
            if (strValue.Length > 0)
                this.label_SrcCrc.Content = strDis;

            bool WriteFlag = true;
            iRet = WriteEfuse2Bin(WriteFlag, m_byWEfuseBitArr, m_strWriteBinFile);
            if (0 != iRet)
                return;
            // Entries 257 to 263 are bits 1 to 7 of register 32, which hold the slave ID. They are
            // rebuilt in place and shifted right by one, so a slave ID of 0x35 is shown as 0x35.
            // Entry 256, the byIsdDrvM bit, is left out.
            byte byI2CDisplayAddr = (byte)((m_byWEfuseBitArr[263] << 7) + (m_byWEfuseBitArr[262] << 6) + (m_byWEfuseBitArr[261] << 5) + (m_byWEfuseBitArr[260] << 4) + (m_byWEfuseBitArr[259] << 3) + (m_byWEfuseBitArr[258] << 2) + (m_byWEfuseBitArr[257] << 1));
            strDis = string.Format("0x{0:X2}", (byI2CDisplayAddr >> 1));
            this.label_Bin_I2CAddr.Content = strDis;
            this.Downloadtimer.Start();
            // Mode 1 marks that the data came from Generate. DoOpenOperation sets 2 when it comes
            // from an opened file.
            m_byWriteBufSrcMode = 1;
        }

        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.InitialDirectory = System.Environment.CurrentDirectory + "\\UserConfigFile";
            // Starts in UserConfigFile, the same folder Generate writes to, so generated files are
            // listed first.
            openFileDialog.Filter = "Bin files(*.Bin,*.bin)|*.Bin;*bin|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 1;
            openFileDialog.RestoreDirectory = true;

            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                DoOpenOperation(openFileDialog.FileName);
            }
            return;
        }

        /// <summary>
        /// Loads a 1024-byte file into m_byREfuseBitArr and shows the same CRC and I2C address that
        /// Generate shows, computed here from the file contents. Always returns 0. Failures are
        /// reported only through message boxes and by stopping the timer.
        /// </summary>
        private int DoOpenOperation(string strFilePath)
        {
            UInt16 wCrc16 = 0;
            int iRet = 0;
            // Code 1 has already been reported by a message box inside WriteEfuse2Bin, so only
            // code 2 gets its own message below.
            iRet = WriteEfuse2Bin(false, m_byREfuseBitArr, strFilePath);
            if (0 == iRet)
            {
                this.textBox_CodeFile.Text = strFilePath;
                this.textBox_CodeFile.ToolTip = strFilePath;  
         
                m_strWriteBinFile = strFilePath;
                byte byDTypeIndex = 0x07;
                if (byDTypeIndex == 0x07)
                {
                    // Same CRC span and same address bits as in btn_Generate_Click, so a file
                    // written by Generate shows the same values when opened.
                    wCrc16 = crc16(m_byREfuseBitArr, 272);
                    byte byI2CDisplayAddr = (byte)((m_byREfuseBitArr[263] << 7) + (m_byREfuseBitArr[262] << 6) + (m_byREfuseBitArr[261] << 5) + (m_byREfuseBitArr[260] << 4) + (m_byREfuseBitArr[259] << 3) + (m_byREfuseBitArr[258] << 2) + (m_byREfuseBitArr[257] << 1));
                    string strDis = string.Format("0x{0:X2}", (byI2CDisplayAddr >> 1));
                    this.label_Bin_I2CAddr.Content = strDis;
                }
                string strCrc = string.Format("0x{0:X4}", wCrc16);
                this.label_SrcCrc.Content = strCrc;
                m_byWriteBufSrcMode = 2;
                this.Downloadtimer.Start();
            }
            else 
            {
                if (2 == iRet)
                {
                    Downloadtimer.Stop();
                    System.Windows.MessageBox.Show("invalid file length.");
                }
               
            }
            return 0;
        }

        /// <summary>
        /// Does nothing and returns 0 when m_wRunningSpeed is already 0. Otherwise sends a single
        /// register write, address 0 and value 0, under the change-speed command, then waits for
        /// the read thread to report speed 0.
        /// </summary>
        private int StopMotor()
        {
            int iRet = 0;
            bool nRet = false;
            if (0 != m_wRunningSpeed)
            {
                DllDebuggerAPI.S_PreReg sPreRegSend = new DllDebuggerAPI.S_PreReg();
                sPreRegSend.adwRegAdd = new uint[384];
                sPreRegSend.adwRegVal = new uint[384];
                sPreRegSend.byRegisterNum = 1;
                sPreRegSend.adwRegAdd[0] = 0x00;
                sPreRegSend.adwRegVal[0] = 0x00;

                byte DevOptType = (byte)(DllDebuggerAPI.E_DevOptType.DEV_OPT_RECORD_REG);
                byte ChgSpdCmd = (byte)(DllDebuggerAPI.E_UsbCommand.USB_CHG_SPEED_DEV);
                nRet = DllDebuggerAPI.DLL_GPLB32SetOptType(DevOptType, ChgSpdCmd);
                if (false == nRet)
                {
                    iRet = (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                    return iRet;
                }
 
                // The read thread is suspended only around the pass-through call and resumed
                // straight after, because the wait loop below depends on it to update
                // m_wRunningSpeed.
                SurspendReadThread();
                iRet = DllDebuggerAPI.DLL_GPLB32CmdPassThrough(1, ref sPreRegSend);
                if (0 != iRet)
                {
                    RestoreReadThread();
                    return iRet;
                }
                RestoreReadThread();
                // The read thread is to report a speed of 0. After 30 s (1500 x 20 ms) without it
                // the stop fails.
                int iWaitCnt = 0;
                while (0 != m_wRunningSpeed)
                {
                    Thread.Sleep(20); 
                    if (0 == m_wRunningSpeed)
                        break;
                    if (++iWaitCnt >= 1500)
                    {
                        System.Windows.MessageBox.Show("stop motor timeout.");
                        return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                    }
                }
                // After the 150 ms pause the read thread is suspended again and stays suspended on
                // success. On the timeout path it is left running.
                Thread.Sleep(150);
                SurspendReadThread();
            }
            return iRet;

        }

        /// <summary>
        /// Reads the 64-byte status block from the first device in m_DevList, so that list must
        /// hold at least one entry. Returns ERR_NONE when the motor is already stopped or has been
        /// stopped here. Returns a non-zero code when communication fails, the user cancels, or
        /// StopMotor fails.
        /// </summary>
        private int StopMotorFlow()
        {
            int iRet = 0;
            SetCurrentDevID();
            DllDebuggerAPI.S_ByteArrayDef sReadInfo;
            sReadInfo = new DllDebuggerAPI.S_ByteArrayDef();
            sReadInfo.byStatusBuf = new byte[64];

            byte DevOptType = (byte)(DllDebuggerAPI.E_DevOptType.DEV_OPT_RECORD_REG);
            byte RdCmd = (byte)(DllDebuggerAPI.E_UsbCommand.USB_READ_STATUS_INFO);
            bool nRet = DllDebuggerAPI.DLL_GPLB32SetOptType(DevOptType, RdCmd);        
            uint wLength = 64;
            int InforType = 1;
            string szDevSN = m_DevList.ElementAt<CDevListItemData>(0).m_strDevSN;
            int cnt = 0;
            // The loop ends only through break while m_byCommunicationStatus is not 1, or through
            // a return. A successful rescan on the second pass goes on to the third pass, which
            // reads sReadInfo again.
            for (cnt = 0; cnt < 3; cnt++)
            {
                iRet = DllDebuggerAPI.DLL_GPLB32DownloaderGetNandID(szDevSN, wLength, ref sReadInfo, (uint)InforType);

                // GetCommStatus replaces the download call's return value, so a failure is judged
                // from the communication status alone.
                iRet = GetCommStatus();
                if (0 != iRet)
                {
                    System.Windows.MessageBox.Show("usb communication fail.");
                    return iRet;
                }
                if (1 != m_byCommunicationStatus)
                    break;
                else
                {
                    // The address rescan happens only once, on the second attempt. If the status
                    // is still 1 after the rescan, or again on the third attempt, the method fails
                    // without checking the motor.
                    if (1 == cnt)
                    {             
                        iRet = ScanI2CAddrDevID();
                        if (0 != iRet)
                        {
                            System.Windows.MessageBox.Show("usb communication fail.");
                            return iRet;
                        }
                        if (1 == m_byCommunicationStatus)
                        {
                            return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                        }
                    }
                    else if (2 == cnt)
                    {
                        System.Windows.MessageBox.Show("usb communication fail.");
                        return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                    }
                }
            }
            // Byte 0 of the status block is the motor state. Stopped, initializing and
            // stopped-by-I2C all count as already stopped.
            m_byMotorStatus = sReadInfo.byStatusBuf[0];
            cnt = 0;
            if ((m_byMotorStatus == (byte)E_MotorStatus.eStop) || (m_byMotorStatus == (byte)E_MotorStatus.eInitailing)
                || (m_byMotorStatus == (byte)E_MotorStatus.eStopByI2c))
            {
                iRet = (int)E_ErrorType.ERR_NONE;
            }
            else
            {
                byte bySpdCtrlMode = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
                // The motor is stopped automatically only in speed-control mode 2. In other modes
                // the user must stop it, and the caller is told to go no further.
                if (bySpdCtrlMode != SpdCtrlM_I2C)
                {
                    MessageBoxResult Result = System.Windows.MessageBox.Show("Please stop motor first and try again.",
                                                                              "Warning",
                                                                                MessageBoxButton.OK,
                                                                                MessageBoxImage.Warning,
                                                                                MessageBoxResult.OK);
                    return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                }

                // The on/off test runs without the confirmation prompt. Every other button must be
                // confirmed before the motor is stopped.
                if (m_eBtnOptType != E_BtnOptType.eBtn_OPT_ON_OFF_TEST)
                {
                    MessageBoxResult Result = System.Windows.MessageBox.Show("Do you want to execute this operation? It will stop motor if you do",
                                                                                  "Warning",
                                                                                    MessageBoxButton.OKCancel,
                                                                                    MessageBoxImage.Warning,
                                                                                    MessageBoxResult.OK);
                    if (Result == MessageBoxResult.Cancel)
                    {
                        return (int)E_ErrorType.ERR_CALL_FUNC_FAILED;
                    }
                }
                iRet = (int)E_ErrorType.ERR_NONE;
                iRet = StopMotor();
                if (0 != iRet)
                {
                    return iRet;
                }
            }
            return iRet;
        }
    }
}
