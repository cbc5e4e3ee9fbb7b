/*
 * Checks the motor-configuration text boxes of the main window when they lose focus, and copies
 * combo-box choices and menu commands into the window's state. Each text handler parses its box
 * with a parser matched to the field type. When parsing fails or the value is out of range, it
 * shows a message box and puts back an earlier value: the matching field of m_sMotorParamCfg when
 * m_byIsUserCfgLoaded is 1, otherwise a string resource. The pole-count box is the only text box
 * here whose accepted value is written into m_sMotorParamCfg, after which the speed base is
 * recomputed and displayed. The min and max speed boxes take their range from the control mode in
 * m_sRunCfg and from current and speed bases that are recomputed on every check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Resources;
using System.Windows.Media.Effects;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;
using ZedGraph;
using System.Windows.Controls.Primitives;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        #region ParamStructureDef(list)


     

        #region MotorParamHw
        /// <summary>
        /// Returns 0 when the pole-count box holds an integer from 1 to 20 and 1 otherwise. On 1 it
        /// has already shown the message and restored the earlier text, so callers only need to
        /// return. Byte.Parse throws for "abc", "" or "300", and the catch treats that as the same
        /// failure; "0" and "21" parse but fail the range test.
        /// </summary>
        private int CheckJiDuiShuValidation()
        {
            int iCheck = 0;

            string textTemp = this.textBox_JiDuiShu.Text;

            try
            {
                byte tempValue = Byte.Parse(textTemp);

                bool flagTemp = tempValue >= 1 && tempValue <= 20;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 1 and 20.");
                    iCheck = 1;
                }
            }
            catch (System.Exception ex)
            {
                LOG.Write(ex.ToString());
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 1 and 20.");
                iCheck = 1;
            }

            // The restore overwrites whatever was typed, so a rejected entry never stays in the
            // box. FindResource throws when the key is absent, and the cast fails if the resource
            // is not a string.
            if (iCheck != 0)
            {
                // The restored value comes from the config struct only while a user config is
                // shown. Otherwise the resource text is used.
                if (1 == m_byIsUserCfgLoaded)
                    this.textBox_JiDuiShu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu.ToString();
                else
                    this.textBox_JiDuiShu.Text = (string)this.FindResource("TextBox_JiDuiShu");
            }

            return iCheck;
        }

        /// <summary>
        /// After a successful check, stores the parsed count in byJiDuiShu and refreshes the speed
        /// base box. These are the same steps HandleJiDuiShuShow performs for the Enter key.
        /// </summary>
        private void textBox_JiDuiShu_LostFocus(object sender, RoutedEventArgs e)
        {
            uint speedBaseTemp = 0;

            int iCheck = CheckJiDuiShuValidation();
            if (iCheck != 0)
                return;

            bool flag = false;

            // flag is true only while no user config is loaded, and it is passed to GetSpeedBase
            // as its only argument.
            if (1 == m_byIsUserCfgLoaded)
                flag = false;
            else
                flag = true;

            // This parse cannot throw, because the check just accepted this same text and left it
            // unchanged.
            byte jiduishu = Byte.Parse(this.textBox_JiDuiShu.Text);
            // The new count is written to the config struct before GetSpeedBase is called.
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = jiduishu;

            speedBaseTemp = GetSpeedBase(flag);
            this.textBox_SpeedBase.Text = speedBaseTemp.ToString();
        }

        /// <summary>
        /// Only the Return key is handled; other keys fall through untouched. Pressing Enter and
        /// then leaving the box runs the check and the speed-base update twice on the same text.
        /// </summary>
        private void textBox_JiDuiShu_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int iCheck = 0;
                iCheck = CheckJiDuiShuValidation();
                if (iCheck != 0)
                    return;

               
                //更新SpeedBase数值: JiDuiShu
                HandleJiDuiShuShow();
            }
        }

        /// <summary>
        /// Repeats the store-and-refresh steps of the LostFocus handler and always returns 0. It
        /// expects text that has already been validated, since Byte.Parse here sits outside any try
        /// block.
        /// </summary>
        private int HandleJiDuiShuShow()
        {
            uint speedBaseTemp = 0;
            bool flag = false;

            if (1 == m_byIsUserCfgLoaded)
                flag = false;
            else
                flag = true;

            byte jiduishu = Byte.Parse(this.textBox_JiDuiShu.Text);
            m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu = jiduishu;

            speedBaseTemp = GetSpeedBase(flag);
            this.textBox_SpeedBase.Text = speedBaseTemp.ToString();

            return 0;
        }

        /// <summary>
        /// Accepts a float from 0 to 200 inclusive. float.Parse follows the current culture, so the
        /// decimal separator depends on system settings. "NaN" parses but fails both comparisons
        /// and is rejected. An accepted value stays as typed and is not written to the struct here.
        /// </summary>
        private void textBox_DianZu_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_DianZu.Text;
            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 200;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float between 0 and 200.00");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float between 0 and 200.00.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                // Restores from fDianZu only when a user config is loaded.
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_DianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianZu.ToString();
                else
                    this.textBox_DianZu.Text = (string)this.FindResource("TextBox_DianZu");
            }
        }

        /// <summary>
        /// Accepts a float from 0 to 1 inclusive: "1.0" passes, "1.00001" fails. Failure handling
        /// matches the other float boxes.
        /// </summary>
        private void textBox_DianGan_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_DianGan.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 1;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.00000 and 1.00000.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.00000 and 1.00000.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_DianGan.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fDianGan.ToString();
                else
                    this.textBox_DianGan.Text = (string)this.FindResource("TextBox_DianGan");
            }
        }

        /// <summary>
        /// Accepts a float from 0 to 100 inclusive; failure restores fFanDianDongShi or the
        /// resource text.
        /// </summary>
        private void textBox_FanDianDongShi_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_FanDianDongShi.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 100;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0000 and 100.0000.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.0000 and 100.0000.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_FanDianDongShi.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fFanDianDongShi.ToString();
                else
                    this.textBox_FanDianDongShi.Text = (string)this.FindResource("TextBox_FanDianDongShi");
            }
        }

        /// <summary>
        /// Accepts a float from 0.001 to 2, so "0" is rejected. The float is widened to double for
        /// the comparison; "0.001" parses to about 0.00100000005, which is above the double 0.001,
        /// so that entry passes.
        /// </summary>
        private void textBox_CaiYandDianZu_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_CaiYandDianZu.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0.001 && tempValue <= 2;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_CaiYandDianZu.Text = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu.ToString();
                else
                    this.textBox_CaiYandDianZu.Text = (string)this.FindResource("TextBox_CaiYandDianZu");
            }
        }
        #endregion

        #region SpeedControlMin
        /// <summary>
        /// Checks the minimum box against the control mode. Voltage loop takes an integer 0 to 50;
        /// current loop a float up to half the current base; speed loop an integer up to half the
        /// speed base. Any other mode takes a float up to half the current base and restores from
        /// fMinWindCurrent.
        /// </summary>
        private void textBox_MinSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            byte mode = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            // Zeroing the three bases first means that any base the next call does not assign
            // yields a bound of 0.
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;

            CacluCurrenAndSpeedBase();
            int iCheck = 0;
            // Example: a current base of 3.0 and a speed base of 3001.0 give minCurrent 1.5 and
            // minSpeed 1500, because the cast drops the .5 of 1500.5.
            float minCurrent = m_fMotorCurrentBase / 2;
            ushort minSpeed = (ushort)(m_fMotorSpeedBase / 2);

            string textTemp = this.textBox_MinSpeed.Text;

            // ushort.Parse throws on "-1", so the effective voltage-loop range is 0 to 50.
            if (Voltage_LOOP == mode)
            {
                try
                {
                    ushort tempValue = ushort.Parse(textTemp);
                    bool flagTemp = tempValue <= 50;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and 50.");
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 50.");
                    iCheck = 1;
                }
                // The else binds to the inner if, so a restore happens only when iCheck is
                // nonzero; it then picks the struct or the resource.
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MinSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wMinDuty.ToString();
                    else
                        this.textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinDuty");

            }
            else if (Current_LOOP == mode)
            {
                // Only the upper bound is tested in this branch, so a negative float such as
                // "-0.5" parses and passes.
                try
                {
                    float tempValue = float.Parse(textTemp);

                    bool flagTemp = tempValue <= minCurrent;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + minCurrent);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + minCurrent);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MinSpeed.Text = m_sMotorParamCfg.m_sRunCfg.fMinCurrent.ToString();
                    else
                        this.textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinCurrent");
            }
            else if (Speed_LOOP == mode)
            {
                // Integer parsing gives a floor of 0; "1500" passes with minSpeed 1500, and "1501"
                // fails.
                try
                {
                    ushort tempValue = ushort.Parse(textTemp);

                    bool flagTemp = tempValue <= minSpeed;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and " + minSpeed);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input decimal integer between 0 and " + minSpeed);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MinSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wMinSpeed.ToString();
                    else
                        this.textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinSpeed");
            }
            else
            {
                // This branch covers every mode value other than the three loop constants.
                try
                {
                    float tempValue = float.Parse(textTemp);

                    bool flagTemp = tempValue <= minCurrent;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + minCurrent);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + minCurrent);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MinSpeed.Text = m_sMotorParamCfg.m_sRunCfg.fMinWindCurrent.ToString();
                    else
                        this.textBox_MinSpeed.Text = (string)this.FindResource("Cfg_RunMinWindCurrent");
            }

        }

        #endregion

        #region SpeedControlMax
        /// <summary>
        /// This runs when the box loses focus, like the other settings boxes, so a value is
        /// checked only once it has been typed in full.
        /// </summary>
        private void textBox_MaxSpeed_LostFocus(object sender, RoutedEventArgs e)
        {
            // Uses the same mode switch as the minimum box, but the bounds are the full bases.
            // With a current base of 3.0, "2.5" passes here but fails the minimum check.
            byte mode = m_sMotorParamCfg.m_sRunCfg.byControlMode;
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;
            m_fMotorSpeedBase = 0;

            CacluCurrenAndSpeedBase();
            int iCheck = 0;
            float maxCurrent = m_fMotorCurrentBase;
            // The cast truncates: a speed base of 3001.7 gives a bound of 3001.
            ushort maxSpeed = (ushort)m_fMotorSpeedBase;

            string textTemp = this.textBox_MaxSpeed.Text;

            // Voltage loop accepts an integer duty from 0 to 100; a negative entry throws in
            // ushort.Parse.
            if (Voltage_LOOP == mode)
            {
                try
                {
                    ushort tempValue = ushort.Parse(textTemp);
                    bool flagTemp = tempValue <= 100;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wMaxDuty.ToString();
                    else
                        this.textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxDuty");
            }
            else if (Current_LOOP == mode)
            {
                // As in the minimum box, only the upper bound is tested for the float current.
                try
                {
                    float tempValue = float.Parse(textTemp);

                    bool flagTemp = tempValue <= maxCurrent;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sRunCfg.fMaxCurrent.ToString();
                    else
                        this.textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxCurrent");
            }
            else if (Speed_LOOP == mode)
            {
                try
                {
                    ushort tempValue = ushort.Parse(textTemp);

                    bool flagTemp = tempValue <= maxSpeed;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input decimal integer between 0 and " + maxSpeed);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input decimal integer between 0 and " + maxSpeed);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sRunCfg.wMaxSpeed.ToString();
                    else
                        this.textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxSpeed");
            }
            else
            {
                // This fallback branch covers any other control mode and restores from
                // fMaxWindCurrent.
                try
                {
                    float tempValue = float.Parse(textTemp);

                    bool flagTemp = tempValue <= maxCurrent;
                    if (!flagTemp)
                    {
                        MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent);
                        iCheck = 1;
                    }
                }
                catch (System.Exception ex)
                {
                    LOG.Write(ex.ToString());
                    MessageBox.Show("invalid value, please input float data between 0.0 and " + maxCurrent);
                    iCheck = 1;
                }
                if (iCheck != 0)
                    if (m_byIsUserCfgLoaded == 1)
                        this.textBox_MaxSpeed.Text = m_sMotorParamCfg.m_sRunCfg.fMaxWindCurrent.ToString();
                    else
                        this.textBox_MaxSpeed.Text = (string)this.FindResource("Cfg_RunMaxWindCurrent");
            }
        }
        #endregion
        #endregion

        #region foc
        /// <summary>
        /// Accepts a float from 0 to 4 inclusive; failure restores fWKp or the resource text.
        /// </summary>
        private void textBox_Wkp_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_Wkp.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 4;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_Wkp.Text = m_sMotorParamCfg.m_sRunCfg.fWKp.ToString();
                else
                    this.textBox_Wkp.Text = (string)this.FindResource("Cfg_RunWKP");
            }
        }

        /// <summary>
        /// Accepts a float from 0 to 0.125. 0.125 is exact in binary, so "0.125" passes, while
        /// "0.1251" fails.
        /// </summary>
        private void textBox_Wki_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_Wki.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 0.125;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 0.125");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.0 and 0.125");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_Wki.Text = m_sMotorParamCfg.m_sRunCfg.fWKi.ToString();
                else
                    this.textBox_Wki.Text = (string)this.FindResource("Cfg_RunWKI");
            }
        }

        /// <summary>
        /// Same 0 to 4 float range as the speed-loop proportional box; failure restores fDqKp.
        /// </summary>
        private void textBox_DQKP_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_DQKP.Text;
            int iCheck = 0;

            try
            {
               float tempValue = float.Parse(textTemp);

               bool flagTemp = tempValue >= 0 && tempValue <= 4;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.0 and 4.0");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_DQKP.Text = m_sMotorParamCfg.m_sRunCfg.fDqKp.ToString();
                else
                    this.textBox_DQKP.Text = (string)this.FindResource("Cfg_RunDQKP");
            }
        }

        /// <summary>
        /// Same 0 to 0.125 float range as the speed-loop integral box; failure restores fDqKi.
        /// </summary>
        private void textBox_DQKI_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_DQKI.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0 && tempValue <= 0.125;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.0 and 0.125");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.0 and 0.125");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_DQKI.Text = m_sMotorParamCfg.m_sRunCfg.fDqKi.ToString();
                else
                    this.textBox_DQKI.Text = (string)this.FindResource("Cfg_RunDQKI");
            }
        }

        /// <summary>
        /// Accepts a byte from 0 to 7. "8" parses but fails the range test, and "256" overflows
        /// Byte.Parse; both give the same message.
        /// </summary>
        private void textBox_RampInc_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_RampInc.Text;
            try
            {
                byte tempValue = byte.Parse(textTemp);

                bool flagTemp = tempValue <= 7;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 7.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 7.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_RampInc.Text = m_sMotorParamCfg.m_sRunCfg.byRamInc.ToString();
                else
                    this.textBox_RampInc.Text = (string)this.FindResource("Cfg_RunRampInc");
            }
        }

        #endregion

        #region Start Up Parameter

        /// <summary>
        /// Accepts a float from 0.001 to 2, the same range as the sense-resistor box; failure
        /// restores fStartCurrent.
        /// </summary>
        private void textBox_StartupCurrent_LostFocus(object sender, RoutedEventArgs e)
        {
            string textTemp = this.textBox_StartupCurrent.Text;
            int iCheck = 0;

            try
            {
                float tempValue = float.Parse(textTemp);

                bool flagTemp = tempValue >= 0.001 && tempValue <= 2;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input float data between 0.001 and 2.000.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_StartupCurrent.Text = m_sMotorParamCfg.m_sStartCfg.fStartCurrent.ToString();
                else
                    this.textBox_StartupCurrent.Text = (string)this.FindResource("Cfg_StartCurrent");
            }
        }

        /// <summary>
        /// Accepts a byte from 1 to 31, so "0" and "32" are rejected.
        /// </summary>
        private void textBox__FocEfreqAccx_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox__FocEfreqAccx.Text;
            try
            {
                byte tempValue = byte.Parse(textTemp);

                bool flagTemp = tempValue >= 1 && tempValue <= 31;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 1 and 31.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 1 and 31.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox__FocEfreqAccx.Text = m_sMotorParamCfg.m_sStartCfg.byFocEfreqAccx.ToString();
                else
                    this.textBox__FocEfreqAccx.Text = (string)this.FindResource("Cfg_FocEfreqAccx");
            }
        }
        #endregion

        #region Foc Add Parameter
        /// <summary>
        /// Accepts an integer from 0 to 32768. "40000" parses as a ushort but fails the range test,
        /// and "70000" overflows and is caught.
        /// </summary>
        private void textBox_EBw_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_EBw.Text;
            try
            {
               ushort tempValue = ushort.Parse(textTemp);

                bool flagTemp = tempValue <= 32768;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 32768.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 32768.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_EBw.Text = m_sMotorParamCfg.m_sFocParamCfg.wEbw.ToString();
                else
                    this.textBox_EBw.Text = (string)this.FindResource("Cfg_FocEbmTxtBox");
            }
        }

        /// <summary>
        /// Accepts a byte from 0 to 200; "255" parses but fails, and "256" overflows. Failure
        /// restores the text of fAtoBw.
        /// </summary>
        private void textBox_AtoBw_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_AtoBw.Text;
            try
            {
                byte tempValue = byte.Parse(textTemp);

                bool flagTemp = tempValue <=200;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 200.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 200.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_AtoBw.Text = m_sMotorParamCfg.m_sFocParamCfg.fAtoBw.ToString();
                else
                    this.textBox_AtoBw.Text = (string)this.FindResource("Cfg_FocAtoBw");
            }
        }

        /// <summary>
        /// Accepts a byte from 1 to 31; failure restores bySpdBw or the resource text.
        /// </summary>
        private void textBox_SPDBw_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_SPDBw.Text;
            try
            {
                byte tempValue = byte.Parse(textTemp);

                bool flagTemp = tempValue >= 1 && tempValue <= 31;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 1 and 31.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 1 and 31.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_SPDBw.Text = m_sMotorParamCfg.m_sFocParamCfg.bySpdBw.ToString();
                else
                    this.textBox_SPDBw.Text = (string)this.FindResource("Cfg_FocSpdBw");
            }
        }
        /// <summary>
        /// Reads the box as hexadecimal, takes values 0x00 to 0x1F, and rejects 0x10 separately.
        /// Restored text uses the same "0x" two-digit form the parser accepts.
        /// </summary>
        private void textBox_SampleTime_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;
            byte tempValue1 = 0;
            string textTemp = this.textBox_SampleTime.Text;


            try
            {
                // Base-16 Convert.ToByte accepts "1F", "1f" and the "0x" prefix, so a value this
                // handler wrote, such as "0x05", reads back. "20" is 32 and fails the range test;
                // "100" overflows and is caught.
                byte tempValue = System.Convert.ToByte(textTemp, 16);
                bool flagTemp = tempValue <= 31;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input hex integer between 0x00 and 0x1F.");
                    iCheck = 1;
                }

                // This test runs even after a range failure, but no value above 31 equals 16.
                // Entering "10" returns early, so the restore block below is skipped.
                flagTemp = tempValue == 16;//0x10禁止
                if (flagTemp)
                {
                    MessageBox.Show("0x10 is forbidden to write, it will be set as 0x00.");
                    // tempValue1 is still 0 at this point, so the box is set to "0x00".
                    string text = String.Format("0x{0:X2}", tempValue1);
                    this.textBox_SampleTime.Text = text;
                    return;
                }

            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input hex integer between 0x00 and 0x1F.");
                iCheck = 1;
            }

            // The struct value is formatted as two hex digits: 5 becomes "0x05", 31 becomes
            // "0x1F".
            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                {
                    tempValue1 = m_sMotorParamCfg.m_sFocParamCfg.bySampleTime;
                    string text = String.Format("0x{0:X2}", tempValue1);
                    this.textBox_SampleTime.Text = text;
                }
                else
                {
                    this.textBox_SampleTime.Text = (string)this.FindResource("Cfg_PreLocSampleTime");
                }
            }
        }
        /// <summary>
        /// Accepts an integer from 0 to 360 inclusive; failure restores wIPDAlignAngle or the
        /// resource text.
        /// </summary>
        private void textBox_IPDAlignAngle_LostFocus(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;

            string textTemp = this.textBox_IPDAlignAngle.Text;
            try
            {
                ushort tempValue = ushort.Parse(textTemp);

                bool flagTemp = tempValue <= 360;
                if (!flagTemp)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 360.");
                    iCheck = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 360.");
                iCheck = 1;
            }

            if (iCheck != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    this.textBox_IPDAlignAngle.Text = m_sMotorParamCfg.m_sIpdAlignCfg.wIPDAlignAngle.ToString();
                else
                    this.textBox_IPDAlignAngle.Text = (string)this.FindResource("Cfg_AlignTheta");
            }
        }
        /// <summary>
        /// SelectedIndex is -1 when nothing is selected; the default unchecked cast turns that into
        /// 255 in the struct.
        /// </summary>
        private void comboBox_VoltageRecovery_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime = (byte)this.comboBox_VoltageRecovery.SelectedIndex;
        }

        private void comboBox_LockCoeffSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byLockCoeffSet = (byte)this.comboBox_LockCoeffSet.SelectedIndex;
        }

        /// <summary>
        /// Writes the same field from the same combo box as the handler above.
        /// </summary>
        private void comboBox_VoltageRecovery_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sProtectCfg.byVolatageRevTime = (byte)this.comboBox_VoltageRecovery.SelectedIndex;
        }

        private void comboBox_IPDEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDEn = (byte)this.comboBox_IPDEn.SelectedIndex;
        }

        private void comboBox_IPDCurrentSet_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDCurrentSet = (byte)this.comboBox_IPDCurrentSet.SelectedIndex;
        }

        private void comboBox_IPDTestEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sIpdAlignCfg.byIPDTestEn = (byte)this.comboBox_IPDTestEn.SelectedIndex;
        }

        private void comboBox_SlpEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySlpEn = (byte)this.comboBox_SlpEn.SelectedIndex;
        }

        private void comboBox_PullupEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byPullUpEn = (byte)this.comboBox_PullupEn.SelectedIndex;
        }

        /// <summary>
        /// The value is read from comboBox_FocDebug34, whichever control raised the event.
        /// </summary>
        private void comboBox_FDS1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS1 = (byte)this.comboBox_FocDebug34.SelectedIndex;
        }

        /// <summary>
        /// The value is read from comboBox_FocDebug12, whichever control raised the event.
        /// </summary>
        private void comboBox_FDS0_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_sMotorParamCfg.m_sUserStatusInfoCfg.byFDS0 = (byte)this.comboBox_FocDebug12.SelectedIndex;
        }

        #endregion

        #region DisPlay
        /// <summary>
        /// Uses the enabled state of btnDebug as the connection test. It records the operation type
        /// in m_eBtnOptType before ExecuteDebugOperation runs.
        /// </summary>
        private void MenuDebug_Click(object sender, RoutedEventArgs e)
        {
            int iCheck = 0;
            if (!this.btnDebug.IsEnabled)
            {
                MessageBox.Show("please connect device...", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            else
            {
                m_eBtnOptType = E_BtnOptType.eBtn_OPT_DEBUG;
                iCheck = ExecuteDebugOperation();
            }
        }

        private void MenuStop_Click(object sender, RoutedEventArgs e)
        {
            // The stop menu checks btnStop, not btnDebug, before stopping.
            if (!this.btnStop.IsEnabled)
            {
                MessageBox.Show("please connect device...", "Warning", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }
            else
            {
                // The operation type is set before ExecuteStopOperation runs.
                m_eBtnOptType = E_BtnOptType.eBtn_OPT_STOP;
                ExecuteStopOperation();
            }
        }

        /// <summary>
        /// Clears the UI first, then loads the default configuration; the boolean result is kept in
        /// loadTemp.
        /// </summary>
        private void MenuLoadDefaultCfg_Click(object sender, RoutedEventArgs e)
        {
            bool loadTemp = true;

            ClearUIContent();

            loadTemp = LoadDefaultConfig();
        }

        /// <summary>
        /// ShowDialog blocks until the login window is closed, and Close is then called on it.
        /// </summary>
        private void menuSpecialSetting_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow loginWindow = new LoginWindow();
            loginWindow.ShowDialog();
            loginWindow.Close();
        }

        /// <summary>
        /// Shows a fixed about message in a plain message box.
        /// </summary>
        private void menuAbout_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("      FT8213 V1.0.1\r\n www.motorchip.example");

        }
    #endregion
    }
}
