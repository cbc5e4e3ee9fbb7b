/*
 * Packs the motor settings held in m_sMotorParamCfg into the 38-byte image m_byEfuseArr (indices
 * 0..37). It also handles the debug button and writes register snapshots to text logs.
 * CaclulateParam works top to bottom, one byte after another. It turns inductance, resistance,
 * shunt, gain, reference voltage, pole count and bandwidths into fixed-point gains, limits each
 * one to its range, and splits it across neighbouring bytes. If K1, K2 or K3 is above 32767, it
 * stops with a message and returns false, and the bytes written before that point keep their new
 * values. It also stores the hardware scale factors, the speed base, and the slave ID and UID1
 * taken from the text boxes. The log methods copy the sPreReg pairs into a new S_PreReg with
 * 384-entry arrays and pass it to WriteArrayToTxt. ArrayToTxt and TxtToArray join text with '|'
 * and split it back.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;


namespace EvlaRel
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns true once all 38 bytes are written, and false only when K1, K2 or K3 is too
        /// large. A text box that does not hold a hex byte throws from Convert.ToByte, which this
        /// method does not catch.
        /// </summary>
        private bool CaclulateParam()
        {
            byte byDeadtimeEn;
            byte bySvpwm; byte byAlignEn; byte byControlMode; byte bySpdCtrlMd;
            byte byFaultRecovTimes;
            byte byWkBtEn, bySlpEn, byCuovDis, byUvolDis, byOvolDis, byTsdDis;

            byDeadtimeEn = m_sMotorParamCfg.m_sFocParamCfg.byDeadtimeEn;
            bySvpwm = m_sMotorParamCfg.m_sFocParamCfg.bySvpwm;
            byAlignEn = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignEn;
            byControlMode = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            bySpdCtrlMd = m_sMotorParamCfg.m_sOhterCfg.bySpdCtrlMd;
            byFaultRecovTimes = m_sMotorParamCfg.m_sProtectCfg.byFaultRecovTimes;
            byWkBtEn = m_sMotorParamCfg.m_eSpecialRegCfg.byWkBtEn;
            bySlpEn = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn;
            byCuovDis = m_sMotorParamCfg.m_eSpecialRegCfg.byCuovDis;
            byUvolDis = m_sMotorParamCfg.m_eSpecialRegCfg.byUvolDis;
            byOvolDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOvolDis;
            byTsdDis = m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis;
            // Byte 0 always has bit 5 set by the 0x20 term. The flags are added without masks, so
            // each must be 0 or 1, or it spills into the bit next to it. In the next byte, bit 0
            // of byFaultRecovTimes goes to bit 7 and the control mode fills bits 2..3. Bit 1 of
            // byFaultRecovTimes is put in byte 2.
            m_byEfuseArr[0] = (byte)((byWkBtEn << 7) + (bySlpEn << 6) + 0x20 + (byCuovDis << 4) + (byUvolDis << 3) + (byOvolDis << 2) + (byTsdDis << 1));
            //20190825 TSD(恢复) 添加
            m_byEfuseArr[1] = (byte)(((byFaultRecovTimes & 0x01) << 7) + (byDeadtimeEn << 6) + (bySvpwm << 5) + (byAlignEn << 4) + ((byControlMode & 0x03) << 2) + bySpdCtrlMd);

            byte byIsdBrakeMode, byIsdBrakeEn, byIsdEn, byLossPhaseEn, byLock0, byLock1, byLock2, byLock3;

            byIsdBrakeMode = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeMode;
            byIsdBrakeEn = m_sMotorParamCfg.m_sWindHandleCfg.byIsdBrakeEn;
            byIsdEn = m_sMotorParamCfg.m_sWindHandleCfg.byIsdEn;
            byLossPhaseEn = m_sMotorParamCfg.m_sProtectCfg.byLossPhaseEn;
            byLock0 = m_sMotorParamCfg.m_sProtectCfg.byLock0;
            byLock1 = m_sMotorParamCfg.m_sProtectCfg.byLock1;
            byLock2 = m_sMotorParamCfg.m_sProtectCfg.byLock2;
            byLock3 = m_sMotorParamCfg.m_sProtectCfg.byLock3;
            // Bit 0 of byte 2 holds bit 1 of byFaultRecovTimes, shifted down. byLock3 is not
            // placed here; it goes to bit 7 of byte 19.
            m_byEfuseArr[2] = (byte)((byIsdBrakeMode << 7) + (byIsdBrakeEn << 6) + (byIsdEn << 5) + (byLossPhaseEn << 4) + (byLock2 << 3) + (byLock1 << 2) + (byLock0 << 1) + ((byte)(byFaultRecovTimes & 0x02) >> 1));


            UInt32 uiK1;
            uiK1 = 0;
            float fDianGan, fDianZu, fSamplePeriod;
            fDianGan = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan;
            fDianZu = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu;
            // This one sample period feeds the K1, K2 and K3 formulas, Ek1, the speed integral
            // term and KSb.
            fSamplePeriod = 4e-5f;
            // K1 = L / (L + R*T). For example, L = 0.001, R = 1 and T = 4e-5 give 0.001 / 0.00104
            // ≈ 0.9615.
            float fK1 = (float)(fDianGan / (fDianGan + fDianZu * fSamplePeriod));
            uiK1 = GetQFamatVal(fK1, 15);

            // The same lower floor of 16 and upper abort at 32767 are used for K2 and K3. When it
            // aborts here, bytes 0..2 are already rewritten. The abort for K2 leaves bytes 0..3
            // rewritten, and the abort for K3 leaves bytes 0..4 rewritten.
            if (uiK1 < 16)
            {
                uiK1 = 16;
            }
            else if (uiK1 > 32767)
            {
                MessageBox.Show(uiK1.ToString() + "k1 is over than the max value 32767");
                return false;
            }

            // Bits 0..3 of K1 are dropped. Bits 4..11 go to byte 3 and bits 12..14 to the low
            // three bits of byte 4. For example, K1 = 4660 (0x1234) gives byte 3 = 0x23 and byte 4
            // low bits = 1.
            m_byEfuseArr[3] = (byte)((uiK1 >> 4) & 0xff);

            byte byFanDaBeiShu, byAdcRefVoltageIdx;
            float fAdcRefVoltage;
            float fCaiYangDianZu;
            byFanDaBeiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;

            byAdcRefVoltageIdx = m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage;
            fAdcRefVoltage = GetAdcRefVoltage(byAdcRefVoltageIdx);

            // The voltage base is ten times the reference divided by 1.732. For example, a 5 V
            // reference gives about 28.87.
            float fVoltageBase = (float)(fAdcRefVoltage * 10.0f / 1.732);

            float fAmpGain = GetAmpGain(byFanDaBeiShu);
            fCaiYangDianZu = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu;
            // The current base is reference / amplifier gain / shunt resistance. For example, 5 /
            // 10 / 0.05 = 10. A zero gain or zero shunt makes this infinite.
            float fCurrentBase = fAdcRefVoltage / fAmpGain / fCaiYangDianZu;
            // These three values stay in the m_fHW_* fields after the call. Their ADC reference,
            // gain and shunt are the same ones used for the bases above.
            m_fHW_RSHUNT = fCaiYangDianZu;
            m_fHW_AMPGAIN = fAmpGain;
            m_fHW_ADC_REF = fAdcRefVoltage;


            // K2 = T/(L + R*T) scaled by Vbase/Ibase. It shares its first factor with K3.
            float fK2 = (float)((fSamplePeriod / (fDianGan + fDianZu * fSamplePeriod)) * (fVoltageBase / fCurrentBase));
            UInt32 uiK2;
            uiK2 = 0;
            uiK2 = GetQFamatVal(fK2, 15);

            if (uiK2 < 16)
            {
                uiK2 = 16;
            }
            else if (uiK2 > 32767)
            {
                MessageBox.Show(uiK2.ToString() + "k2 is over than the max value 32767");
                return false;
            }

            // Bits 4..8 of K2 fill bits 3..7 of byte 4. Bits 12..14 of K1 stay in bits 0..2. Bits
            // 9..14 of K2 go to byte 5.
            m_byEfuseArr[4] = (byte)(((byte)((uiK2 >> 4) & 0x1f) << 3) + (byte)((uiK1 >> 12) & 0x7));


            UInt16 wFreqBase;
            wFreqBase = GetFreqBase(m_sMotorParamCfg.m_sFocParamCfg.byFreqBase);


            byte byJiDuiShu;
            byJiDuiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu;
            float fBemfBase;
            float fJiSuChiBi;
            // 60 * wFreqBase / byJiDuiShu is integer division done before the float store, so the
            // fraction is lost. For example, 500 and 4 give 7500, while 500 and 7 give 4285. A
            // pole count of 0 throws DivideByZeroException.
            fJiSuChiBi = 60 * wFreqBase / byJiDuiShu;
            // The speed base is kept in m_fMotorSpeedBase. The same divisor normalises the lock
            // speeds and the loop limits further down.
            m_fMotorSpeedBase = fJiSuChiBi;

            float fFanDianDongShi;
            fFanDianDongShi = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi;

            // The back-EMF base is the speed base times fFanDianDongShi / 1000. For example, 7500
            // and 10 give 75.
            fBemfBase = (float)(fJiSuChiBi * fFanDianDongShi / 1000.0);
            float fK3 = (float)((fSamplePeriod / (fDianGan + fDianZu * fSamplePeriod)) * (fBemfBase / fCurrentBase));
            UInt32 uiK3;
            uiK3 = 0;
            uiK3 = GetQFamatVal(fK3, 15);

            if (uiK3 < 16)
            {
                uiK3 = 16;
            }
            else if (uiK3 > 32767)
            {
                MessageBox.Show(uiK3.ToString() + "k3 is over than the max value 32767");
                return false;
            }

            // Bits 4..5 of K3 go to the top of byte 5, above K2 bits 9..14. Bits 6..13 fill byte
            // 6, and bit 14 goes to bit 0 of byte 7.
            m_byEfuseArr[5] = (byte)(((byte)((uiK3 >> 4) & 0x3) << 6) + (byte)((uiK2 >> 9) & 0x3f));
            m_byEfuseArr[6] = (byte)((uiK3 >> 6) & 0xff);


            byte byEbwMode, byEkSel, byLeadAngleSet, byEkNum;
            UInt16 wEbw, wEbw2;
            byEbwMode = m_sMotorParamCfg.m_sFocParamCfg.byEbwMode;
            // byEkSel is fixed at 0, so bit 5 of byte 7 is always clear.
            byEkSel = 0;
            byLeadAngleSet = m_sMotorParamCfg.m_sFocParamCfg.byLeadAngleSet;
            byEkNum = m_sMotorParamCfg.m_sFocParamCfg.byEkNum;
            //20190822,新增恢复功能
            byte byVolatageRevTime;
            byVolatageRevTime = m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime;
            // Byte 7 holds the 2-bit bandwidth mode in bits 6..7, bit 0 of the recovery time in
            // bit 4, the 3-bit lead angle in bits 1..3, and bit 14 of K3 in bit 0.
            m_byEfuseArr[7] = (byte)(((byte)((byEbwMode & 0x03) << 6) + (byte)((byEkSel & 0x01) << 5) + (byte)((byVolatageRevTime & 0x01) << 4) + (byte)((byLeadAngleSet & 0x07) << 1) + (byte)((uiK3 >> 14) & 0x1)));


            wEbw = m_sMotorParamCfg.m_sFocParamCfg.wEbw;

            // wEbw2 reads the same wEbw field, so Ek0 and Ek1 use one bandwidth.
            wEbw2 = m_sMotorParamCfg.m_sFocParamCfg.wEbw;


            // Ek0 is the constant times wEbw times L, minus R, then scaled by Ibase/Vbase. Its
            // second argument to GetQFamatVal is 11, not the 15 used for K1..K3.
            float fEk0 = (float)(((10.68141450881958 * wEbw * fDianGan) - fDianZu) * fCurrentBase / fVoltageBase);
            UInt32 uiEk0 = GetQFamatVal(fEk0, 11);
            // Ek1 = (cst_2PI*wEbw)^2 * L * T * Ibase/Vbase.
            float fEk1 = (float)(cst_2PI * wEbw2 * cst_2PI * wEbw2 * fDianGan * fSamplePeriod * fCurrentBase / fVoltageBase);
            UInt32 uiEk1 = GetQFamatVal(fEk1, 11);


            UInt32 uiEk0Temp, uiEk1Temp;
            uiEk0Temp = 0;
            uiEk1Temp = 0;
            // Out-of-range values are clamped here rather than aborting. Ek0 is held to 8..32767
            // and Ek1 to 2..8192.
            if (uiEk0 < 8)
            {
                uiEk0Temp = 8;
            }
            else if (uiEk0 > 32767)
            {
                uiEk0Temp = 32767;
            }
            else
            {
                uiEk0Temp = uiEk0;
            }

            if (uiEk1 < 2)
            {
                uiEk1Temp = 2;
            }
            else if (uiEk1 > 8192)
            {
                uiEk1Temp = 8192;
            }
            else
            {
                uiEk1Temp = uiEk1;
            }

            byte byEkMode;

            // byEkMode is fixed at 0, so this branch always runs and bit 6 of byte 19 is always 0.
            byEkMode = 0;
            if (byEkMode == 0)
            {
                // Ek0 bits 3..10 go to byte 8, and bits 11..14 to the low nibble of byte 9. Ek1
                // bits 1..4 go to the high nibble of byte 9, and bits 5..12 to byte 10.
                m_byEfuseArr[8] = (byte)((uiEk0Temp >> 3) & 0xff);
                m_byEfuseArr[9] = (byte)(((byte)((uiEk1Temp >> 1) & 0x0F) << 4) + (byte)((uiEk0Temp >> 11) & 0x0F));
                m_byEfuseArr[10] = (byte)((uiEk1Temp >> 5) & 0xff);
            }



            byte byFreqBase, bySpdBw;
            byFreqBase = m_sMotorParamCfg.m_sFocParamCfg.byFreqBase;
            bySpdBw = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw;
            float fKispeed;
            // The speed integral gain is cst_2PI * bySpdBw * T. After the limit to 16..255, only
            // its bits 4..7 reach byte 11.
            fKispeed = cst_2PI * bySpdBw * fSamplePeriod;
            UInt32 uiKispeed = GetQFamatVal(fKispeed, 15);

            UInt32 uiKispeedTemp;
            uiKispeedTemp = 0;
            if (uiKispeed < 16)
            {
                uiKispeedTemp = 16;
            }
            else if (uiKispeed > 255)
            {
                uiKispeedTemp = 255;
            }
            else
            {
                uiKispeedTemp = uiKispeed;
            }

            // The low nibble of byFreqBase goes in the high half of byte 11, and the speed
            // integral bits 4..7 go in the low half.
            m_byEfuseArr[11] = (byte)(((byFreqBase & 0x0F) << 4) + (byte)((uiKispeedTemp >> 4) & 0x0F));


            float fAtoBw;
            fAtoBw = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw;
            UInt32 uiKSa;
            // The cast to UInt32 truncates the fraction. The result is then held to 64..32767.
            uiKSa = (UInt32)(43751.073828125 * fAtoBw / wFreqBase);

            UInt32 uiKSaTemp;
            uiKSaTemp = 0;
            if (uiKSa > 32767)
            {
                uiKSaTemp = 32767;
            }
            else if (uiKSa < 64)
            {
                uiKSaTemp = 64;
            }
            else
            {
                uiKSaTemp = uiKSa;
            }


            float fKSb;
            // KSb = cst_2PI * fAtoBw² * T / wFreqBase. It is held to 1..1023 below, which is the
            // 10 bits it has across bytes 13 and 14.
            fKSb = (float)(cst_2PI * fAtoBw * fAtoBw * fSamplePeriod / wFreqBase);
            UInt32 uiKSb = GetQFamatVal(fKSb, 12);

            UInt32 uiKSbTemp;
            uiKSbTemp = 0;
            if (uiKSb > 1023)
            {
                uiKSbTemp = 1023;
            }
            else if (uiKSb < 1)
            {
                uiKSbTemp = 1;
            }
            else
            {
                uiKSbTemp = uiKSb;
            }

            // KSa bits 6..13 fill byte 12 and bit 14 goes to bit 0 of byte 13. KSb bits 0..6 take
            // bits 1..7 of byte 13, and bits 7..9 go to byte 14.
            m_byEfuseArr[12] = (byte)((uiKSaTemp >> 6) & 0xff);
            m_byEfuseArr[13] = (byte)(((byte)((uiKSbTemp & 0x7F) << 1) + (byte)((uiKSaTemp >> 14) & 0x01)));




            byte byFocEfreqHoldx, byFocEfreqMinx, byFocEfreqAccx;
            byFocEfreqHoldx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqHoldx;
            byFocEfreqMinx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqMinx;
            byFocEfreqAccx = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx;

            byte byFocEfreqAccxTemp;
            byFocEfreqAccxTemp = 0;
            // The acceleration is held to 1..31, so its 5 bits fit the split across bytes 14 and
            // 15.
            if (byFocEfreqAccx > 31)
            {
                byFocEfreqAccxTemp = 31;
            }
            else if (byFocEfreqAccx < 1)
            {
                byFocEfreqAccxTemp = 1;
            }
            else
            {
                byFocEfreqAccxTemp = byFocEfreqAccx;
            }

            // The limited copy of byFocEfreqAccx is packed. Bits 0..2 go into bits 5..7 here, and
            // bits 3..5 into byte 15 bits 0..2.
            m_byEfuseArr[14] = (byte)(((byte)(byFocEfreqAccxTemp & 0x07) << 5) + ((byte)((byEkNum & 0x03) << 3)) + (byte)((uiKSbTemp >> 7) & 0x07));
            // Byte 15 holds bit 0 of the hold value in bit 7 and the low nibble of the minimum in
            // bits 3..6. Bit 1 of the hold value goes to bit 0 of byte 16.
            m_byEfuseArr[15] = (byte)(((byte)((byFocEfreqHoldx & 0x01) << 7) + ((byte)(byFocEfreqMinx & 0x0f) << 3) + ((byte)(byFocEfreqAccxTemp >> 3) & 0x07)));

            byte byCloSpeed = m_sMotorParamCfg.m_sStartCfg.byCloSpeed;
            float fDqKp;
            fDqKp = m_sMotorParamCfg.m_sRunCfg.fDqKp;
            UInt32 uiDqKp = GetQFamatVal(fDqKp, 12);

            byte uiKpq;

            uiKpq = 0;
            // Turns the current-loop Kp into a 5-bit code on two coarse scales. Up to 64 gives 1.
            // From 65 to 1023 the code is bits 6..9, so 300 gives 4. From 1024 to 16383 it is 16
            // plus bits 10..13, so 5000 gives 20. Anything higher gives 31.
            if (uiDqKp <= 64)
            {
                uiKpq = 1;
            }
            else if (uiDqKp < 1024)
            {
                uiKpq = (byte)((uiDqKp >> 6) & 0x0f);
            }
            else if (uiDqKp < 16384)
            {
                uiKpq = (byte)(16 + ((uiDqKp >> 10) & 0x0f));
            }
            else
            {
                uiKpq = 31;
            }

            // Byte 16 holds the Kp code in bits 3..7, two bits of the close-loop speed in bits
            // 1..2, and hold bit 1 in bit 0.
            m_byEfuseArr[16] = (byte)(((byte)((uiKpq & 0x1f) << 3) + ((byte)((byCloSpeed & 0x03) << 1)) + (byte)((byFocEfreqHoldx >> 1) & 0x01)));


            float fDqKi;
            fDqKi = m_sMotorParamCfg.m_sRunCfg.fDqKi;
            UInt32 uiDqKi = GetQFamatVal(fDqKi, 12);
            byte uiKiq;
            byte byRamInc;

            uiKiq = 0;
            // Turns Ki into a 5-bit code. Up to 1 gives 1. From 2 to 31 it is value>>1, so 20
            // gives 10. From 32 to 511 it is 16 plus bits 5..8, so 100 gives 19. From 512 up it is
            // 31.
            if (uiDqKi <= 1)
            {
                uiKiq = 1;
            }
            else if (uiDqKi < 32)
            {
                uiKiq = (byte)((uiDqKi >> 1) & 0x0f);
            }
            else if (uiDqKi < 512)
            {
                uiKiq = (byte)(16 + ((uiDqKi >> 5) & 0x0f));
            }
            else
            {
                uiKiq = 31;
            }

            byRamInc = m_sMotorParamCfg.m_sRunCfg.byRamInc;

            byte byRamIncTemp;

            byRamIncTemp = 0;
            // Values above 7 are held at 7, so the ramp step fits the 3 bits at the top of byte
            // 17.
            if (byRamInc > 7)
            {
                byRamIncTemp = 7;
            }
            else if (byRamInc < 0)
            {
                byRamIncTemp = 0;
            }
            else
            {
                byRamIncTemp = byRamInc;
            }
            m_byEfuseArr[17] = (byte)(((byte)((byRamIncTemp & 0x07) << 5) + ((byte)(uiKiq & 0x1f))));

            float fKpspeed;
            fKpspeed = m_sMotorParamCfg.m_sRunCfg.fWKp;
            UInt32 uiKpspeed = GetQFamatVal(fKpspeed, 12);
            byte uiKp, uiKi;

            // The speed-loop Kp uses the same two-scale mapping as the current-loop Kp above, with
            // the same limits.
            uiKp = 0;
            if (uiKpspeed <= 64)
            {
                uiKp = 1;
            }
            else if (uiKpspeed < 1024)
            {
                uiKp = (byte)((uiKpspeed >> 6) & 0x0f);
            }
            else if (uiKpspeed < 16384)
            {
                uiKp = (byte)(16 + ((uiKpspeed >> 10) & 0x0f));
            }
            else
            {
                uiKp = 31;
            }

            float fKispeed_p;
            fKispeed_p = m_sMotorParamCfg.m_sRunCfg.fWKi;
            UInt32 uiKispeed_p = GetQFamatVal(fKispeed_p, 12);

            // The speed-loop Ki uses the same mapping as the current-loop Ki. Its 5 bits are split
            // between bytes 18 and 19.
            uiKi = 0;
            if (uiKispeed_p <= 1)
            {
                uiKi = 1;
            }
            else if (uiKispeed_p < 32)
            {
                uiKi = (byte)((uiKispeed_p >> 1) & 0x0f);
            }
            else if (uiKispeed_p < 512)
            {
                uiKi = (byte)(16 + ((uiKispeed_p >> 5) & 0x0F));
            }
            else
            {
                uiKi = 31;
            }

            byte byWoutMax;
            byte byWkbrake;
            byte byWkw;
            byWoutMax = m_sMotorParamCfg.m_sRunCfg.byWoutMax;
            byWkbrake = m_sMotorParamCfg.m_sWindHandleCfg.byBrakeTime;
            byWkw = m_sMotorParamCfg.m_sWindHandleCfg.byRevBrakeSpeed;
            byte byIsdStaTime;
            byte byAlignTime;
            byIsdStaTime = m_sMotorParamCfg.m_sWindHandleCfg.byIsdStaTime;
            byAlignTime = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignTime;
            // Byte 18 holds Ki bits 0..2 in bits 5..7 and the full 5-bit Kp code in bits 0..4.
            m_byEfuseArr[18] = (byte)(((byte)((uiKi & 0x07) << 5) + ((byte)(uiKp & 0x1F))));
            // Byte 19 holds byLock3 in bit 7, the fixed-zero byEkMode in bit 6, the low nibble of
            // byWoutMax in bits 2..5, and Ki bits 3..4 in bits 0..1.
            m_byEfuseArr[19] = (byte)(((byte)((byLock3 & 0x01) << 7) + ((byte)(byEkMode & 0x01) << 6) + ((byte)(byWoutMax & 0x0F) << 2) + ((byte)(uiKi >> 3) & 0x03)));
            // Byte 20 holds four 2-bit fields: align time, brake time, reverse-brake speed and ISD
            // state time, from high to low.
            m_byEfuseArr[20] = (byte)(((byte)((byAlignTime & 0x03) << 6) + ((byte)(byWkbrake & 0x03) << 4) + ((byte)(byWkw & 0x03) << 2) + ((byte)(byIsdStaTime & 0x03))));

            byte byAlignDuty, byStartDutyInc, byStartDuty, byFgMul, byFgDiv, byFgSet, byFgRd;
            byAlignDuty = m_sMotorParamCfg.m_sIpdAlignCfg.byAlignDuty;
            byStartDutyInc = m_sMotorParamCfg.m_sStartCfg.byStartDutyInc;
            // The increment is raised by one before packing. Only 3 bits are kept, so a configured
            // 7 becomes 8 and is stored as 0.
            byStartDutyInc = (byte)(byStartDutyInc + 1);
            byStartDuty = m_sMotorParamCfg.m_sStartCfg.byStartDuty;
            byFgMul = m_sMotorParamCfg.m_sOhterCfg.byFgMul;
            byFgDiv = m_sMotorParamCfg.m_sOhterCfg.byFgDiv;
            byFgSet = m_sMotorParamCfg.m_sOhterCfg.byFgSet;
            byFgRd = m_sMotorParamCfg.m_sOhterCfg.byFgRd;


            float fStartCurrent;
            float fStartCurrentData;
            UInt32 uiStartCurrent;
            UInt32 uiStartCurrentData;
            byte byStartCurrentL;

            fStartCurrent = m_sMotorParamCfg.m_sStartCfg.fStartCurrent;
            fStartCurrentData = (fStartCurrent * fCaiYangDianZu * fAmpGain) / (fAdcRefVoltage / 2.0f);
            uiStartCurrent = GetQFamatVal(fStartCurrentData, 15);

            // The packed start current comes from GetIValue. Its bits 9..14 are taken and capped
            // at 31 to fit 5 bits. For example, 6000 >> 9 = 11.
            uiStartCurrentData = GetIValue(fStartCurrent);

            byStartCurrentL = (byte)((uiStartCurrentData >> 9) & 0x3f);

            if (byStartCurrentL > 31)
            {
                byStartCurrentL = 31;
            }

            m_byEfuseArr[21] = (byte)(((byte)((byStartDutyInc & 0x07) << 5) + ((byte)(byStartDuty & 0x07) << 2) + ((byte)(byAlignDuty & 0x03))));
            m_byEfuseArr[22] = (byte)(((byte)((byFgMul & 0x01) << 7) + ((byte)(byFgSet & 0x01) << 6) + ((byte)(byFgRd & 0x01) << 5) + (byte)(byStartCurrentL & 0x1f)));
            // 144 (0x90) always sets bits 7 and 4 of byte 23. FgDiv goes in bits 1..2 and bit 1 of
            // FgMul in bit 0. Bit 0 of FgMul is in bit 7 of byte 22.
            m_byEfuseArr[23] = (byte)(144 + ((byte)(byFgDiv & 0x03) << 1) + ((byte)((byFgMul >> 1) & 0x01)));


            UInt16 wLockMinSpeed;
            float fLockMinSpeed;
            UInt32 uiLockMinSpeed;
            wLockMinSpeed = m_sMotorParamCfg.m_sProtectCfg.wLockMinSpeed;

            // Lock speeds are divided by the speed base before GetQFamatVal. Only selected high
            // bits are packed into byte 25.
            fLockMinSpeed = (float)((float)wLockMinSpeed / fJiSuChiBi);
            uiLockMinSpeed = GetQFamatVal(fLockMinSpeed, 15);

            byte byLockMinSpeed;


            UInt16 wLocMaxSpeed;
            float fLocMaxSpeed;
            UInt32 uiLocMaxSpeed;
            wLocMaxSpeed = m_sMotorParamCfg.m_sProtectCfg.wLocMaxSpeed;

            fLocMaxSpeed = (float)((float)wLocMaxSpeed / fJiSuChiBi);
            uiLocMaxSpeed = GetQFamatVal(fLocMaxSpeed, 15);

            byte byLockRef;
            UInt16 wLockFlux;
            wLockFlux = m_sMotorParamCfg.m_sProtectCfg.wLockFlux;
            byte byLockSetMode;
            byLockSetMode = m_sMotorParamCfg.m_sProtectCfg.byLockSetMode;

            //20191118，锁转修改
            if (wLockFlux > 255)
            {
                byLockRef = 127;
            }
            else if (wLockFlux <= 2)
            {
                byLockRef = 1;
            }
            else
            {
                byLockRef = (byte)(wLockFlux / 2);
            }

            byte byIPDTestEn;
            UInt32 wIPDAlignAngle;
            float fIPDAlignAngle;
            byIPDTestEn = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn;
            wIPDAlignAngle = m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle;
            // The angle is divided by 180 before conversion, so 90 becomes 0.5. wIPDAlignAngle is
            // then reused to hold the converted value.
            fIPDAlignAngle = (float)wIPDAlignAngle / 180;
            wIPDAlignAngle = GetQFamatVal(fIPDAlignAngle, 15);

            // Byte 24 has two meanings. In IPD test mode it is the high byte of the converted
            // angle. Otherwise it is the lock reference in bits 1..7 with the lock set mode in bit
            // 0.
            if (byIPDTestEn == cst_Enable)
            {
                //20191107,锁转号的高8bit赋值
                byte i;
                i = (byte)((wIPDAlignAngle >> 8) & 0xFF);
                m_byEfuseArr[24] = (byte)(i & 0xFF);   // 锁转的高8位
            }
            else
            {
                m_byEfuseArr[24] = (byte)((byte)((byLockRef & 0x7f) << 1) + (byte)(byLockSetMode & 1));
            }





            byte byLockCoeffSet;
            byLockCoeffSet = m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet;

            // Bits 9..14 of the converted minimum lock speed are capped at 15 to fit the low
            // nibble of byte 25.
            byLockMinSpeed = (byte)((uiLockMinSpeed >> 9) & 0x3f);

            if (byLockMinSpeed >= 15)
            {
                byLockMinSpeed = 15;
            }

            byte byLkcoe;
            // With byLock3 equal to 1, the configured coefficient is used as it is and only its
            // low nibble is kept. Otherwise bits 11..15 of the converted maximum speed are used,
            // capped at 15.
            if (byLock3 == 1)
            {
                byLkcoe = byLockCoeffSet;
            }
            else
            {
                byLkcoe = (byte)((uiLocMaxSpeed >> 11) & 0x1f);

                if (byLkcoe >= 16)
                {
                    byLkcoe = 15;
                }
            }

            m_byEfuseArr[25] = (byte)(((byte)((byLkcoe & 0x0f)) << 4) + (byte)(byLockMinSpeed & 0x0f));




            float fLpLowCurrent;
            float fLpNorhCurrent;
            UInt32 uiLpLowCurrent;
            UInt32 sLpLowCalCurrent;
            byte sLpLowRefOffsetScale;
            UInt32 uiLpNorhCurrent;
            byte sLpNorhRefOffsetScale;
            UInt32 sLpNorhRefOffset;

            fLpLowCurrent = m_sMotorParamCfg.m_sProtectCfg.fLpLowCurrent;
            uiLpLowCurrent = GetIValue(fLpLowCurrent);
            sLpLowRefOffsetScale = 0;
            sLpLowCalCurrent = uiLpLowCurrent;

            fLpNorhCurrent = m_sMotorParamCfg.m_sProtectCfg.fLpNorhCurrent;
            uiLpNorhCurrent = GetIValue(fLpNorhCurrent);
            sLpNorhRefOffsetScale = 0;


            // Turns the low-current threshold into a 4-bit scale. 2048 or more gives 15. From 256
            // to 2047 it is 8 plus bits 8..10, so 1000 gives 11. Below 256 it is bits 5..7, so
            // 0..7.
            if (uiLpLowCurrent >= 2048)
            {
                sLpLowRefOffsetScale = 15;
            }
            else if (uiLpLowCurrent >= 256)
            {
                sLpLowRefOffsetScale = (byte)(8 + ((uiLpLowCurrent >> 8) & 0x07));
            }
            else
            {
                sLpLowRefOffsetScale = (byte)((uiLpLowCurrent >> 5) & 0x07);
            }

            sLpLowCalCurrent = uiLpLowCurrent;

            // Same scheme as the low-current threshold, with thresholds four times higher. 8192 or
            // more gives 15. From 1024 to 8191 it is 8 plus bits 10..12, so 3000 gives 10. Below
            // 1024 it is bits 7..9.
            if (uiLpNorhCurrent >= 8192)
            {
                sLpNorhRefOffsetScale = 15;
            }
            else if (uiLpNorhCurrent >= 1024)
            {
                sLpNorhRefOffsetScale = (byte)(8 + ((uiLpNorhCurrent >> 10) & 0x07));
            }
            else
            {
                sLpNorhRefOffsetScale = (byte)((uiLpNorhCurrent >> 7) & 0x07);
            }

            sLpNorhRefOffset = uiLpNorhCurrent;

            m_byEfuseArr[26] = (byte)(((byte)((sLpNorhRefOffsetScale & 0x0f) << 4) + (byte)(sLpLowRefOffsetScale & 0x0f)));


            byte byPwmOffThr;
            byte byPwmOffMode;
            byte byPwmRevEn;
            byte byPwmOnMax;

            byPwmOffThr = m_sMotorParamCfg.m_sOhterCfg.byPwmOffThr;
            byPwmOffMode = m_sMotorParamCfg.m_sOhterCfg.byPwmOffMode;
            byPwmRevEn = m_sMotorParamCfg.m_sOhterCfg.byPwmRevEn;
            byPwmOnMax = m_sMotorParamCfg.m_sOhterCfg.byPwmOnMax;

            byte byPwmOffThrTemp;
            // The threshold is rescaled by 32/50 and the cast truncates, so 40 becomes 25. Results
            // above 31 are held at 31 for the 5-bit field in bits 1..5 of byte 27.
            byPwmOffThrTemp = (byte)((float)((float)byPwmOffThr * 32) / 50);

            if (byPwmOffThrTemp > 31)
            {
                byPwmOffThrTemp = 31;
            }

            m_byEfuseArr[27] = (byte)(((byte)((byPwmRevEn & 0x01) << 7) + (byte)((byPwmOnMax & 0x01) << 6) + ((byte)(byPwmOffThrTemp & 0x1F) << 1) + (byte)(byPwmOffMode & 0x01)));

            byte byMaxSpLo;
            byte byMinSpLo;

            byMaxSpLo = 0;
            byMinSpLo = 0;

            UInt16 wMaxSpeed;
            UInt16 wMinSpeed;
            UInt16 wLimitSpeed;
            float fMaxCurrent;
            float fMinCurrent;
            float fMaxWindCurrent;
            float fMinWindCurrent;
            UInt32 uiMaxCurrent;
            UInt32 uiMinCurrent;
            UInt32 uiMaxWindCurrent;
            UInt32 uiMinWindCurrent;
            byte byMinDuty;
            byte byMaxDuty;
            wMaxSpeed = m_sMotorParamCfg.m_sRunCfg.wMaxSpeed;
            wMinSpeed = m_sMotorParamCfg.m_sRunCfg.wMinSpeed;
            wLimitSpeed = m_sMotorParamCfg.m_sRunCfg.wLimitSpeed;
            fMaxCurrent = m_sMotorParamCfg.m_sRunCfg.fMaxCurrent;
            fMinCurrent = m_sMotorParamCfg.m_sRunCfg.fMinCurrent;
            fMaxWindCurrent = m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent;
            fMinWindCurrent = m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent;
            uiMaxCurrent = GetIValue(fMaxCurrent);
            uiMinCurrent = GetIValue(fMinCurrent);
            uiMaxWindCurrent = GetIValue(fMaxWindCurrent);
            uiMinWindCurrent = GetIValue(fMinWindCurrent);
            byMinDuty = (byte)m_sMotorParamCfg.m_sRunCfg.wMinDuty;
            byMaxDuty = (byte)m_sMotorParamCfg.m_sRunCfg.wMaxDuty;


            // The control mode decides where the loop limits come from. Speed mode uses speed over
            // the speed base, voltage mode uses duty percent, current mode uses current over
            // 16383, and wind mode uses wind current over the speed base. Any other mode leaves
            // both limits at 0. Max is scaled by 127 and capped at 127, and min is scaled by 126
            // and capped at 63. For example, 3000 rpm over a 7500 base gives 50.
            if (byControlMode == Speed_LOOP)
            {
                byMaxSpLo = (byte)((127.0f * (((float)(wMaxSpeed) / fJiSuChiBi)) * 1));

                if (byMaxSpLo > 127)
                {
                    byMaxSpLo = 127;
                }

                byMinSpLo = (byte)((126.0f * (((float)(wMinSpeed) / fJiSuChiBi)) * 1));

                if (byMinSpLo > 63)
                {
                    byMinSpLo = 63;
                }
            }
            else if (byControlMode == Voltage_LOOP)
            {

                byMaxSpLo = (byte)((127.0f * (((float)(byMaxDuty) / 100.0f))));

                if (byMaxSpLo > 127)
                {
                    byMaxSpLo = 127;
                }

                byMinSpLo = (byte)((126.0f * (((float)(byMinDuty) / 100.0f))));

                if (byMinSpLo > 63)
                {
                    byMinSpLo = 63;
                }
            }
            else if (byControlMode == Current_LOOP)
            {
                byMaxSpLo = (byte)((127.0f * (((float)(uiMaxCurrent) / 16383.0f))));

                if (byMaxSpLo > 127)
                {
                    byMaxSpLo = 127;
                }

                byMinSpLo = (byte)((126.0f *  (((float)(uiMinCurrent) / 16383.0f))));

                if (byMinSpLo > 63)
                {
                    byMinSpLo = 63;
                }
            }
            else if (byControlMode == Wind_LOOP)
            {
                byMaxSpLo = (byte)((127.0f * (((float)(uiMaxWindCurrent) / fJiSuChiBi)) * 1));

                if (byMaxSpLo > 127)
                {
                    byMaxSpLo = 127;
                }

                byMinSpLo = (byte)((126.0f * (((float)(uiMinWindCurrent) / fJiSuChiBi))));

                if (byMinSpLo > 63)
                {
                    byMinSpLo = 63;
                }
            }



            byte byMaxSpHi;
            // The upper limit follows the same 127 scale over the speed base as the speed-mode
            // maximum, in every mode.
            byMaxSpHi = (byte)((127.0f * (((float)(wLimitSpeed) / fJiSuChiBi)) * 1));

            if (byMaxSpHi > 127)
            {
                byMaxSpHi = 127;
            }

            // The 7-bit lower-loop maximum fills bits 0..6 of byte 28. The 6-bit minimum is split,
            // with bit 0 in bit 7 of byte 28 and bits 1..5 in byte 29. The 7-bit upper maximum has
            // bits 0..2 in byte 29 and bits 3..6 in byte 30.
            m_byEfuseArr[28] = (byte)(((byte)((byMinSpLo & 0x01) << 7) + (byte)(byMaxSpLo & 0x7F)));
            m_byEfuseArr[29] = (byte)(((byte)((byMaxSpHi & 0x07) << 5) + (byte)((byMinSpLo >> 1) & 0x1F)));


            /********* reg 30********/
            byte byIPDEn;
            byte byIPDCurrentSet;
            byIPDEn = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn;
            byIPDCurrentSet = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet;

            byte byIpdSet;
            // The IPD current setting is written only when the enable equals cst_Enable. Every
            // other value gives 0.
            if (byIPDEn == cst_Disable)
            {
                byIpdSet = 0;
            }
            else if (byIPDEn == cst_Enable)
            {
                byIpdSet = byIPDCurrentSet;
            }
            else
            {
                byIpdSet = 0;
            }

            m_byEfuseArr[30] = (byte)(((byte)((byIpdSet & 0x0f) << 4) + (byte)((byMaxSpHi >> 3) & 0x0f)));



            /********* reg 31********/

            byte byCpCkSel;
            byte byPullUpEn;
            byte byPiSatEn;
            byte byAdcRefVoltage;

            byCpCkSel = m_sMotorParamCfg.m_eSpecialRegCfg.byCpCkSel;
            byPullUpEn = m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn;
            byPiSatEn = m_sMotorParamCfg.m_eSpecialRegCfg.byPiSatEn;
            byFanDaBeiShu = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;
            byAdcRefVoltage = m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage;

            // Byte 31 holds the clock select in bits 6..7, pull-up in bit 5, gain index in bits
            // 3..4, PI saturation in bit 2 and the ADC reference index in bits 0..1.
            m_byEfuseArr[31] = (byte)(((byCpCkSel & 0x03) << 6) + ((byPullUpEn & 0x01) << 5) + ((byFanDaBeiShu & 0x03) << 3) + ((byPiSatEn & 0x01) << 2) + (byAdcRefVoltage & 0x03));



            /////////////////////  REG32  //////////////
            float fDebugSpeed;
            byte bySpdCtrl;
            // bySpdCtrl is treated as a percentage and rescaled to 0..255. For example, 50 gives
            // 127.5, stored as 127.
            fDebugSpeed = (float)(m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl / 100.0f);
            bySpdCtrl = (byte)(fDebugSpeed * 255);
            m_byEfuseArr[32] = bySpdCtrl;



            /////////////////////  REG33  //////////////
            byte bySpiDebug, byMotorDir, bySinCtrl;
            bySpiDebug = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpiDebug;
            byMotorDir = m_sMotorParamCfg.m_sUserStatusInfoCfg.byMotorDir;
            bySinCtrl = 1;
            if (bySpdCtrlMd == SpdCtrlM_I2C)
                bySinCtrl = 1;
            // Byte 33 holds only three flags, in bits 2, 1 and 0.
            m_byEfuseArr[33] = (byte)(((byte)((bySpiDebug & 0x01) << 2) + ((bySinCtrl & 0x01) << 1) + (byMotorDir & 0x01)));



            /////////////////////  REG34  //////////////
            byte bybyIPDTestEn, byOpenLoopDis, byOmegaFixed, byOutpuFixed, byCloseLoopDis, byFDS0, byFDS1;
            bybyIPDTestEn = m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn;
            byOpenLoopDis = m_sMotorParamCfg.m_eSpecialRegCfg.byOpenLoopDis;
            byOmegaFixed = m_sMotorParamCfg.m_eSpecialRegCfg.byOmegaFixed;
            byOutpuFixed = m_sMotorParamCfg.m_eSpecialRegCfg.byOutpuFixed;
            byCloseLoopDis = m_sMotorParamCfg.m_eSpecialRegCfg.byCloseLoopDis;
            // Byte 34 holds five single-bit flags. The IPD test flag is in bit 4 and the loop and
            // fixed-output flags are in bits 3..0.
            m_byEfuseArr[34] = (byte)(((bybyIPDTestEn & 0x01) << 4) + ((byOpenLoopDis & 0x01) << 3) + ((byOmegaFixed & 0x01) << 2) + ((byOutpuFixed & 0x01) << 1) + (byCloseLoopDis & 0x01));


            string strHexText;
            byte byHexValue;

            strHexText = textBox_SlvID.Text;
            // The text must be a hex byte, such as "3F". Any other text throws here after bytes
            // 0..34 are already written.
            byHexValue = System.Convert.ToByte(strHexText, 16);
            // The slave ID is stored in the settings first, because byte 36 reads it back from
            // there a few lines later.
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId = byHexValue;
            byFDS0 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0;
            byFDS1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1;
            byte byFDs = (byte)(((byFDS1 & 0x03) << 4) + (byFDS0 & 0x03));
            m_byEfuseArr[35] = byFDs;

            strHexText = textBox_UID1.Text;
            byHexValue = System.Convert.ToByte(strHexText, 16);
            m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1 = byHexValue;

            byte bySlaveId;
            byte byIsdDrvM;
            bySlaveId = m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlaveId;
            byIsdDrvM = m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM;
            // The slave ID is shifted into bits 1..7, so only its low 7 bits survive the byte
            // cast. For example, 0x12 gives 0x24 plus the ISD drive bit.
            m_byEfuseArr[36] = (byte)((bySlaveId << 1) + (byIsdDrvM & 0x01));
            byte byUID1;
            byUID1 = m_sMotorParamCfg.m_sUserStatusInfoCfg.UID1;
            m_byEfuseArr[37] = byUID1;

            return true;
        }

        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        private bool CalacParamParse()
        {
            return true;
        }



        /// <summary>
        /// Marks the pending operation as a debug operation before running it.
        /// </summary>
        private void btnDebug_Click(object sender, RoutedEventArgs e)
        {
            int nRe = 0;

            m_eBtnOptType = E_BtnOptType.eBtn_OPT_DEBUG;


            nRe = ExecuteDebugOperation();



        }
        /// <summary>
        /// A result of 0 from ExecuteDebugOpt counts as success. Only then is the online-debug flag
        /// set, and the write log is produced if simulation is ticked. The result is passed back
        /// unchanged.
        /// </summary>
        private int ExecuteDebugOperation()
        {
            int nRe = 0;

            nRe = ExecuteDebugOpt();


            if (nRe == 0)
            {
                m_byDebugFlag = 1;        // 0:非在线调试  1:在线调试

                //20190806 
                if (checkBox_SimulateComm.IsChecked == true)
                {
                    LogWriteDataToTxt();
                }
            }

            return nRe;
        }
        private bool LogWriteDataToTxt()
        {
            bool debugOk = true;

            // Copies the first byRegisterNum address/value pairs from sPreReg into new 384-entry
            // arrays. Entries past the count stay 0. The same pattern is used by the three log
            // methods below.
            DllDebuggerAPI.S_PreReg Reg = new DllDebuggerAPI.S_PreReg();
            Reg.adwRegAdd = new UInt32[384];
            Reg.adwRegVal = new UInt32[384];

            int iCnt = 0;
            Reg.byRegisterNum = sPreReg.byRegisterNum;

            for (iCnt = 0; iCnt < sPreReg.byRegisterNum; iCnt++)
            {
                Reg.adwRegAdd[iCnt] = sPreReg.adwRegAdd[iCnt];
                Reg.adwRegVal[iCnt] = sPreReg.adwRegVal[iCnt];
            }

            // The file is named under the log folder of the current working directory, not the
            // executable's folder.
            string path = System.Environment.CurrentDirectory + "\\log\\logWriteReg.txt";
            WriteArrayToTxt(Reg, path);

            return debugOk;

        }

        public bool LogReadDataToTxt()
        {
            bool debugOk = true;

            DllDebuggerAPI.S_PreReg Reg = new DllDebuggerAPI.S_PreReg();
            Reg.adwRegAdd = new UInt32[384];
            Reg.adwRegVal = new UInt32[384];

            int iCnt = 0;
            Reg.byRegisterNum = sPreReg.byRegisterNum;

            for (iCnt = 0; iCnt < sPreReg.byRegisterNum; iCnt++)
            {
                Reg.adwRegAdd[iCnt] = 0;
                Reg.adwRegVal[iCnt] = 0;

                Reg.adwRegAdd[iCnt] = sPreReg.adwRegAdd[iCnt];
                Reg.adwRegVal[iCnt] = sPreReg.adwRegVal[iCnt];
            }



            string path = System.Environment.CurrentDirectory + "\\log\\logReadReg.txt";
            WriteArrayToTxt(Reg, path);


            return debugOk;

        }
        private bool LogWriteEfuseToTxt()
        {
            bool debugOk = true;

            DllDebuggerAPI.S_PreReg Reg = new DllDebuggerAPI.S_PreReg();
            Reg.adwRegAdd = new UInt32[384];
            Reg.adwRegVal = new UInt32[384];

            int iCnt = 0;
            Reg.byRegisterNum = sPreReg.byRegisterNum;

            for (iCnt = 0; iCnt < sPreReg.byRegisterNum; iCnt++)
            {
                Reg.adwRegAdd[iCnt] = sPreReg.adwRegAdd[iCnt];
                Reg.adwRegVal[iCnt] = sPreReg.adwRegVal[iCnt];
            }

          

            string path = System.Environment.CurrentDirectory + "\\log\\logWriteEfuse.txt";
            WriteArrayToTxt(Reg, path);

            return debugOk;
        }

        private bool LogReadEfueToTxt()
        {
            bool debugOk = true;

            DllDebuggerAPI.S_PreReg Reg = new DllDebuggerAPI.S_PreReg();
            Reg.adwRegAdd = new UInt32[384];
            Reg.adwRegVal = new UInt32[384];

            int iCnt = 0;
            Reg.byRegisterNum = sPreReg.byRegisterNum;

            for (iCnt = 0; iCnt < sPreReg.byRegisterNum; iCnt++)
            {
                Reg.adwRegAdd[iCnt] = sPreReg.adwRegAdd[iCnt];
                // Addresses come from sPreReg, but values come from m_byREfuseArr at the same
                // index. That array must hold at least byRegisterNum entries.
                Reg.adwRegVal[iCnt] = m_byREfuseArr[iCnt];
            }



            string path = System.Environment.CurrentDirectory + "\\log\\logReadEfuse.txt";
            WriteArrayToTxt(Reg, path);

            return debugOk;
        }
        /// <summary>
        /// Joins the strings with '|' and overwrites the file, so {"a","b"} is written as "a|b". A
        /// null array or path returns false. An empty array makes Substring throw, which is logged
        /// and returns false, as is any file error.
        /// </summary>
        bool ArrayToTxt(string[] array, string path)
        {
            if (path == null || array == null)
            {
                return false;
            }
            try
            {
                string newstr = "";

                foreach (string arrstr in array)
                {
                    newstr += arrstr;
                    newstr += "|";
                }
                newstr = newstr.Substring(0, newstr.Length - 1);
                //创建文件  
                System.IO.FileStream aFile = new System.IO.FileStream(path, System.IO.FileMode.Create);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(aFile);
                sw.Write(newstr);
                sw.Flush(); //刷新  
                sw.Close();//关闭流  
                aFile.Close();
                return true;
            }
            catch (Exception e)
            {
                LOG.Write(e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Reads the whole file and splits it on '|', the inverse of ArrayToTxt as long as no
        /// element contains '|'. An empty file gives one empty string. A null path or any read
        /// error returns null, and the error is logged.
        /// </summary>
        string[] TxtToArray(string path)
        {

            String[] arrStr;

            if (path == null)
            {
                return null;
            }
            try
            {
                string textstr = "";

                System.IO.StreamReader sr = new System.IO.StreamReader(path);
                textstr = sr.ReadToEnd();
                sr.Close();
                arrStr = textstr.Split('|');
                return arrStr;
            }
            catch (Exception e)
            {
                LOG.Write(e.ToString());
                return null;
            }
        }

    }
}
