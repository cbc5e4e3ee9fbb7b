/*
 * Builds a two-level tree of settings nodes, maps the selected node's display name to one of four
 * tab pages, and shows or hides the debug, stop, read and ID controls when the tab changes. The
 * display-name strings created in ShowTreeView are the same strings ShowContent tests, so both
 * must change together. The rest of the code turns hardware register indexes into an ADC reference
 * voltage, an amplifier gain and a frequency base, and scales floats into fixed-point integers.
 * CacluCurrenAndSpeedBase reads those indexes from m_sMotorParamCfg, so that property must hold
 * the configuration before it runs; it writes the voltage, current and speed bases into window
 * fields.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Windows.Threading;
using ZedGraph;
using System.Windows.Markup;
using Microsoft.Win32;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Motor configuration read by CacluCurrenAndSpeedBase for the ADC reference index,
        /// amplifier gain index, shunt resistance, frequency base index and pole pairs.
        /// </summary>
        public ParamStructureDef m_sMotorParamCfg { get; set; }
        #region//treeview+tabcontrolview/

        /// <summary>
        /// Picks the tab by comparing the selected node's DisplayName against fixed strings. A
        /// folder node opens the same tab as its children.
        /// </summary>
        private void ShowContent()
        {
            PropertyNodeItem selectItem = (PropertyNodeItem)treeView1.SelectedItem;

            int selectedIndex = 0;

            // With no node selected, the first tab is shown.
            if (selectItem == null)
            {
                tabControl1.SelectedIndex = selectedIndex;
                return;
            }


            // The Setting1 folder and its five child names go to tab 0.
            if (selectItem.DisplayName == "Setting1" || selectItem.DisplayName == "Run"
                || selectItem.DisplayName == "Startup" || selectItem.DisplayName == "RPD & Align"
                || selectItem.DisplayName == "FOC Parameter" || selectItem.DisplayName == "Motor & Hardware")
            {
                tabControl1.SelectedIndex = selectedIndex;
            }
            else if (selectItem.DisplayName == "Setting2" || selectItem.DisplayName == "Others" || selectItem.DisplayName == "Protection"
                || selectItem.DisplayName == "RSD" || selectItem.DisplayName == "Chip Setting")
            {
                tabControl1.SelectedIndex = 1;
            }
            else if (selectItem.DisplayName == "Display")
            {
                tabControl1.SelectedIndex = 2;
            }
            else
            {
                // Reached by "Download" and by any name not listed above, so a renamed or new node
                // lands on the Download page.
                tabControl1.SelectedIndex = 3;
            }
        }


        public static void ExpandAll(TreeView treeView)
        {
            ExpandInternal(treeView);
        }

        /// <summary>
        /// Expands each item whose container already exists, then recurses into it. A null
        /// container, or a control without an ItemsSource, ends that branch through the check at
        /// the top. Items added directly to Items rather than through ItemsSource are not visited.
        /// </summary>
        private static void ExpandInternal(ItemsControl targetItemContainer)
        {
            if (targetItemContainer == null || targetItemContainer.ItemsSource == null)
            {
                return;
            }

            foreach (var item in targetItemContainer.ItemsSource)
            {
                var treeViewItem = targetItemContainer.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (treeViewItem != null)
                {
                    treeViewItem.IsExpanded = true;
                    // Child containers may not exist right after IsExpanded is set. UpdateLayout
                    // generates them so that ContainerFromItem returns them at the next level of
                    // recursion; without it, deeper levels would stay collapsed.
                    if (treeViewItem.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        treeViewItem.UpdateLayout();
                    }
                }

                ExpandInternal(treeViewItem);
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            ExpandAll(treeView1);
        }

        /// <summary>
        /// Creates four root nodes: Setting1 with five children, Setting2 with four, and Display
        /// and Download with none. Name carries a description, and the icon separates folders from
        /// leaf tags.
        /// </summary>
        private void ShowTreeView()
        {
            List<PropertyNodeItem> rooItems = new List<PropertyNodeItem>();

            PropertyNodeItem folder1 = new PropertyNodeItem { DisplayName = "Setting1", Name = "This is the setting of basic parameters", Icon = FOLDER_ICON };
            {
                PropertyNodeItem components = new PropertyNodeItem { DisplayName = "Motor & Hardware", Name = "It is the config of motor parameters.", Icon = TAG_ICON };
                folder1.Children.Add(components);
                PropertyNodeItem components1 = new PropertyNodeItem { DisplayName = "FOC Parameter", Name = "It is the config of FOC parameters", Icon = TAG_ICON };
                folder1.Children.Add(components1);
                PropertyNodeItem components2 = new PropertyNodeItem { DisplayName = "RPD & Align", Name = "It is the config of align", Icon = TAG_ICON };
                folder1.Children.Add(components2);
                PropertyNodeItem components3 = new PropertyNodeItem { DisplayName = "Startup", Name = "It is the config of start current", Icon = TAG_ICON };
                folder1.Children.Add(components3);
                PropertyNodeItem components4 = new PropertyNodeItem { DisplayName = "Run", Name = "It is the config of running", Icon = TAG_ICON };
                folder1.Children.Add(components4);
            }


            rooItems.Add(folder1);

            PropertyNodeItem folder2 = new PropertyNodeItem { DisplayName = "Setting2", Name = "This is the setting of advanced parameters", Icon = FOLDER_ICON };
            {
                PropertyNodeItem components = new PropertyNodeItem { DisplayName = "RSD", Name = "It is the config of Wind parameter", Icon = TAG_ICON };
                folder2.Children.Add(components);
                PropertyNodeItem components1 = new PropertyNodeItem { DisplayName = "Protection", Name = "It is the config of protection parameters", Icon = TAG_ICON };
                folder2.Children.Add(components1);
                PropertyNodeItem components2 = new PropertyNodeItem { DisplayName = "Chip Setting", Name = "It is the config of chip setting", Icon = TAG_ICON };
                folder2.Children.Add(components2);


                PropertyNodeItem components3 = new PropertyNodeItem { DisplayName = "Others", Name = "It is the config of others control info", Icon = TAG_ICON };
                folder2.Children.Add(components3);
            }
            rooItems.Add(folder2);


            PropertyNodeItem folder3 = new PropertyNodeItem { DisplayName = "Display", Name = "It shows motor status", Icon = FOLDER_ICON };
            rooItems.Add(folder3);

            PropertyNodeItem folder4 = new PropertyNodeItem { DisplayName = "Download", Name = "It shows how to download and verify efuse", Icon = FOLDER_ICON };
            rooItems.Add(folder4);

            // Assigning a new list replaces any tree shown before. A plain List does not notify
            // the view, so nodes added to it after this line would not appear.
            treeView1.ItemsSource = rooItems;

        }
        #endregion

        #region//按钮控件/

        private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested inside the tabs, so only an event
            // whose source is exactly a TabControl is acted on. The others are marked handled so
            // they stop here.
            if (e.Source.GetType() == typeof(TabControl))//点击其他控件也会响应这个事件
            {
                int index = tabControl1.SelectedIndex;
                // If SelectedIndex is -1, the unchecked cast gives 255, which is not 3, so the
                // default button state is applied.
                InitTabControl((byte)index);
            }
            else
            {
                e.Handled = true;        //路由事件必须
            }
        }

        private int InitTabControl(byte byTabIndex)
        {
            int ret = 0;

            // Every call first restores the visible and enabled state. Only index 3 overrides it
            // afterwards, and m_byTabIndex is set to 0 for every other tab. The method always
            // returns 0.
            btnDebug.Visibility = Visibility.Visible;
            btnStop.Visibility = Visibility.Visible;
            btnRead.Visibility = Visibility.Visible;

            textBox_SlvID.IsEnabled = true;
            textBox_UID1.IsEnabled = true;
            btn_WriteID.IsEnabled = btn_ReadID.IsEnabled;
            m_byTabIndex = 0;

            // Index 3 is the Download page, selected in ShowContent for any node not otherwise
            // matched. On that page the debug, stop and read buttons and the ID controls are
            // hidden or disabled.
            if (byTabIndex == 3)
            {
                btnDebug.Visibility = Visibility.Hidden;
                btnStop.Visibility = Visibility.Hidden;
                btnRead.Visibility = Visibility.Hidden;

                textBox_SlvID.IsEnabled = false;
                textBox_UID1.IsEnabled = false;
                btn_WriteID.IsEnabled = false;
                m_byTabIndex = 3;
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Scales by 1024, 2048 or 4096 for counts 10 to 12. For count 15 it scales by 32767, one
        /// less than 2^15. Count 16 returns 65535 whatever the input, and any other count returns
        /// 0. The uint cast drops the fraction: 0.5 with count 10 gives 512, and 1.0 with count 15
        /// gives 32767.
        /// </summary>
        private uint GetQFamatVal(double fVal, ushort wFormatCnt)
        {
            uint iValue = 0;
            switch (wFormatCnt)
            {
                case 10:
                    iValue = (uint)(fVal * 1024);
                    break;
                case 11:
                    iValue = (uint)(fVal * 2048);
                    break;
                case 12:
                    iValue = (uint)(fVal * 4096);
                    break;
                case 15:
                    iValue = (uint)(fVal * 32767);
                    break;

                case 16:
                    iValue = 65535;
                    break;
                default:
                    break;
            }
            return iValue;
        }

        private uint GetIValue(float fCurr_Value)
        {
            uint iOffset_value = 0;

            // Current times shunt resistance times gain gives the amplified voltage, and dividing
            // by the ADC reference gives a fraction of full scale. For example, 1 A with 0.1 ohm,
            // gain 4 and a 5 V reference gives 0.08, which becomes 0.08 × 32767 = 2621.36, so
            // 2621.
            float fTemp = (fCurr_Value * m_fHW_RSHUNT * m_fHW_AMPGAIN / m_fHW_ADC_REF);
            iOffset_value = GetQFamatVal(fTemp, 15);
            return iOffset_value;
        }

        /// <summary>
        /// Indexes 0 to 3 give 4.5, 5.0, 3.0 and 4.0. Any other index keeps the 4.5 default, the
        /// same as index 0.
        /// </summary>
        private float GetAdcRefVoltage(byte byAdcIndex)
        {
            float fValue = 4.5f;
            switch (byAdcIndex)
            {
                case (0):
                    fValue = 4.5f;
                    break;
                case (1):
                    fValue = 5.0f;
                    break;
                case (2):
                    fValue = 3.0f;
                    break;
                case (3):
                    fValue = 4.0f;
                    break;
                default:
                    break;
            }
            return fValue;
        }

        /// <summary>
        /// Indexes 0 to 3 give gains of 2, 4, 8 and 12. Any other index returns 2.
        /// </summary>
        private float GetAmpGain(byte byApmIndex)
        {
            float fValue = 2.0f;
            switch (byApmIndex)
            {
                case (0):
                    fValue = 2.0f;
                    break;
                case (1):
                    fValue = 4.0f;
                    break;
                case (2):
                    fValue = 8.0f;
                    break;
                case (3):
                    fValue = 12.0f;
                    break;
                default:
                    break;
            }
            return fValue;
        }

        /// <summary>
        /// Sixteen indexes, 0 to 15, each map to a fixed value. An index of 16 or more returns 40,
        /// the same as index 0.
        /// </summary>
        private ushort GetFreqBase(byte byFreqBaseIdx)
        {
            ushort wValue = 40;
            switch (byFreqBaseIdx)
            {
                case (0):
                    wValue = 40;
                    break;
                case (1):
                    wValue = 80;
                    break;
                case (2):
                    wValue = 120;
                    break;
                case (3):
                    wValue = 160;
                    break;
                case (4):
                    wValue = 200;
                    break;
                case (5):
                    wValue = 240;
                    break;
                case (6):
                    wValue = 280;
                    break;
                case (7):
                    wValue = 320;
                    break;
                case (8):
                    wValue = 480;
                    break;
                case (9):
                    wValue = 540;
                    break;
                case (10):
                    wValue = 640;
                    break;
                case (11):
                    wValue = 800;
                    break;
                case (12):
                    wValue = 1080;
                    break;
                case (13):
                    wValue = 1600;
                    break;
                case (14):
                    wValue = 3200;
                    break;
                case (15):
                    wValue = 3800;
                    break;
                default:
                    break;
            }
            return wValue;
        }

        private int CacluCurrenAndSpeedBase()
        {

            //电压基值
            byte byAdcRefVoltageIdx = m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage;//实际的ADC参考电压
            float fAdcRefVoltage = GetAdcRefVoltage(byAdcRefVoltageIdx);
            // Dividing by 1.732, close to the square root of 3, gives 5.0 × 10 / 1.732 ≈ 28.87 for
            // a 5 V reference.
            float fVoltageBaseTemp = (float)(fAdcRefVoltage * 10 / 1.732);
            m_fMotorVoltageBase = fVoltageBaseTemp;

            //电流基值
            byte byAmpGainIdx = m_sMotorParamCfg.m_sMotorParamHwCfg.byFanDaBeiShu;      //电流放大倍数
            float fAmpGain = GetAmpGain(byAmpGainIdx);

            float fAdcSampRes = m_sMotorParamCfg.m_sMotorParamHwCfg.fCaiYangDDianZu;        //采样电阻

            // For example, a 5 V reference with gain 4 and a 0.1 ohm shunt gives 5 / 4 / 0.1 =
            // 12.5. A shunt of 0 gives infinity rather than an exception, because this is float
            // division.
            float fCurrBaseTemp = fAdcRefVoltage / fAmpGain / fAdcSampRes;               //电流基值

            m_fMotorCurrentBase = fCurrBaseTemp;


            //速度基值
            ushort wFreqBase = GetFreqBase(m_sMotorParamCfg.m_sFocParamCfg.byFreqBase);
            byte byMotorpPlairPolesNum = m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu;
            // Float division keeps the fraction. For example, base 40 with 3 pole pairs gives
            // 2400 / 3 = 800, and 7 pole pairs gives 342.86.
            float fSpeedBaseTemp = 60.0f * wFreqBase / byMotorpPlairPolesNum;

            // A pole-pair count of 0 likewise gives an infinite speed base through float division.
            m_fMotorSpeedBase = fSpeedBaseTemp;
            // Always returns 0. The three results reach callers only through the fields set above.
            return 0;
        }

    }
}
