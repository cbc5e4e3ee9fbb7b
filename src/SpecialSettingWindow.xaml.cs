/*
 * Edits thirteen register settings held in a ParamStructureDef through combo boxes, where each
 * field's byte value is the selected index of its combo box. When the window loads, it fills every
 * combo box from string resources and selects the index stored in m_sSpecialParamCfg. Each
 * selection handler then writes its index back as it changes. OK copies all combo boxes into the
 * settings once more, wraps a fresh S_SpecialRegCfg in PassValuesEventArgs, raises PassValuesEvent
 * and closes. Reset rebuilds the combo boxes with fixed default selections. Other buttons call
 * MainWindow to read registers or read efuse into a .bin file, reporting steps in status labels.
 */
using EvlaRel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvlaRel
{
    /// <summary>
    /// SpecialSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SpecialSettingWindow : Window
    {
        /// <summary>   
        /// 委托，用于SpecialSetting窗口和MainWindow窗口传递数据   
        /// </summary>   
        public delegate void PassValuesHandler(object sender, PassValuesEventArgs e);

        /// <summary>   
        /// 事件，用于SpecialSetting窗口和MainWindow窗口传递数据   
        /// </summary>   
        public event PassValuesHandler PassValuesEvent;

        private DateTime dtBeginTime;
        private DateTime dtEndTime;

        /// <summary>
        /// Backing field for m_sSpecialParamCfg, the settings shown and edited by every combo box
        /// in this window; it is read when the window loads and written by each selection handler,
        /// by UpdateUIDataToParam and by OK.
        /// </summary>
        private ParamStructureDef m_stuSpecialParamCfg;
        /// <summary>
        /// Window whose ReadRegister, HandleVerifyFlow and LogEfuse2Bin methods, and whose
        /// m_wTgtSrcVal value, back the register and efuse buttons; the constructor takes it from
        /// the application and the mainWindow property can replace it.
        /// </summary>
        private MainWindow m_tMainWindow = null;

        /// <summary>
        /// The cast throws InvalidCastException if the application's main window is not a
        /// MainWindow. The combo boxes are not filled here, because the caller can only assign
        /// m_sSpecialParamCfg after construction.
        /// </summary>
        public SpecialSettingWindow()
        {
            InitializeComponent();
            InitUserControl();
            m_tMainWindow = (MainWindow)Application.Current.MainWindow;
        }

        int InitUserControl()
        {
            return 0;
        }

        /// <summary>
        /// Adds the item texts to each combo box and selects the index held in the settings, so the
        /// byte values must lie within the item counts: 0 to 3 for the ADC reference voltage and
        /// CpCkSel, and 0 or 1 for the other eleven. Items are appended and not replaced, so the
        /// method expects empty combo boxes; it runs only on Loaded. Setting SelectedIndex also
        /// raises SelectionChanged, which writes the same value straight back into the settings.
        /// </summary>
        int LoadUserConfigUI()
        {
            //SpcADCRefVoltage   byAdcRefVoltage
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage1"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage2"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage3"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage4"));
            // Expects m_sSpecialParamCfg to be assigned before the window loads, since every line
            // here reads through it.
            comboBox_SpcADCRefVoltage.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byAdcRefVoltage;

            //PiSatEn           byPiSatEn  
            comboBox_PiSatEn.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_PiSatEn.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_PiSatEn.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byPiSatEn;

            //CpCkSel        byCpCkSel
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel0"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel1"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel2"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel3"));
            comboBox_CpCkSel.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byCpCkSel;

            //IsdDrvMode     byIsdDrvM
            comboBox_IsdDrvMode.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_IsdDrvMode.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_IsdDrvMode.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdDrvM;

            //CloseLoopDis    byCloseLoopDis
            comboBox_CloseLoopDis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_CloseLoopDis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_CloseLoopDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byCloseLoopDis;

            //OutputFixeed   byOutpuFixed
            comboBox_OutputFixed.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OutputFixed.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OutputFixed.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOutpuFixed;

            //Omega  byOmegaFixed
            comboBox_OmegaFixed.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OmegaFixed.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OmegaFixed.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOmegaFixed;

            //OpenLoopDis byOpenLoopDis
            comboBox_OpenLoopDis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OpenLoopDis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OpenLoopDis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOpenLoopDis;

            //Cuov_Dis  byCuovDis
            comboBox_CUOV_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_CUOV_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_CUOV_Dis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byCuovDis;

            //UVOL_Dis     byUvolDis
            comboBox_UVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_UVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_UVOL_Dis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byUvolDis;

            //OVOL_Dis     byOvolDis
            comboBox_OVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OVOL_Dis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvolDis;

            //Tsd_Dis     byTsdDis
            comboBox_Tsd_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_Tsd_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_Tsd_Dis.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis;

            //WK_BT_En      byWkBtEn
            comboBox_WK_BT_En.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_WK_BT_En.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_WK_BT_En.SelectedIndex = m_sSpecialParamCfg.m_eSpecialRegCfg.byWkBtEn;


            // The return value is always 0, and Window_Loaded ignores it.
            return 0;
        }
        /// <summary>
        /// Same item lists as LoadUserConfigUI, but with fixed selections instead of stored ones:
        /// PiSatEn and WK_BT_En select index 1, and every other combo box selects 0. It appends
        /// items, so it must follow ClearUIContent, as btn_Reset_Click does, or each list would
        /// hold duplicates.
        /// </summary>
        private void LoadDefaultUI()
        {
            //SpcADCRefVoltage   byAdcRefVoltage
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage1"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage2"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage3"));
            comboBox_SpcADCRefVoltage.Items.Add((string)FindResource("ADCRefVoltage4"));
            comboBox_SpcADCRefVoltage.SelectedIndex = 0;

            //PiSatEn           byPiSatEn  
            comboBox_PiSatEn.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_PiSatEn.Items.Add((string)FindResource("Cfg_UserEnable1"));
            // Default differs from most others here: index 1, the second Cfg_UserEnable entry.
            comboBox_PiSatEn.SelectedIndex = 1;

            //CpCkSel        byCpCkSel
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel0"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel1"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel2"));
            comboBox_CpCkSel.Items.Add((string)FindResource("Cfg_UserCpCkSel3"));
            comboBox_CpCkSel.SelectedIndex = 0;

            //IsdDrvMode     byIsdDrvM
            comboBox_IsdDrvMode.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_IsdDrvMode.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_IsdDrvMode.SelectedIndex = 0;

            //CloseLoopDis    byCloseLoopDis
            comboBox_CloseLoopDis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_CloseLoopDis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_CloseLoopDis.SelectedIndex = 0;

            //OutputFixeed   byOutpuFixed
            comboBox_OutputFixed.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OutputFixed.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OutputFixed.SelectedIndex = 0;

            //Omega  byOmegaFixed
            comboBox_OmegaFixed.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OmegaFixed.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OmegaFixed.SelectedIndex = 0;

            //OpenLoopDis byOpenLoopDis
            comboBox_OpenLoopDis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OpenLoopDis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OpenLoopDis.SelectedIndex = 0;

            //Cuov_Dis  byCuovDis
            comboBox_CUOV_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_CUOV_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_CUOV_Dis.SelectedIndex = 0;

            //UVOL_Dis     byUvolDis
            comboBox_UVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_UVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_UVOL_Dis.SelectedIndex = 0;

            //OVOL_Dis     byOvolDis
            comboBox_OVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_OVOL_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_OVOL_Dis.SelectedIndex = 0;

            //Tsd_Dis     byTsdDis
            comboBox_Tsd_Dis.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_Tsd_Dis.Items.Add((string)FindResource("Cfg_UserEnable1"));
            comboBox_Tsd_Dis.SelectedIndex = 0;

            //WK_BT_En      byWkBtEn
            comboBox_WK_BT_En.Items.Add((string)FindResource("Cfg_UserEnable0"));
            comboBox_WK_BT_En.Items.Add((string)FindResource("Cfg_UserEnable1"));
            // The second combo box defaulting to index 1. The SelectionChanged handlers copy these
            // defaults into m_sSpecialParamCfg as they are set.
            comboBox_WK_BT_En.SelectedIndex = 1;
        }

        /// <summary>
        /// Confirms the dialog: the settings are refreshed from the combo boxes, passed to the
        /// subscriber as a new S_SpecialRegCfg, and the window closes.
        /// </summary>
        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Rereads every combo box, so the values sent reflect the current selections whatever
            // order the handlers ran in.
            UpdateUIDataToParam();
            // Copies each of the thirteen fields by value into a new S_SpecialRegCfg, so the event
            // data does not depend on m_sSpecialParamCfg after this point.
            PassValuesEventArgs ex = new PassValuesEventArgs(new ParamStructureDef.S_SpecialRegCfg
            {
                byAdcRefVoltage = m_sSpecialParamCfg.m_eSpecialRegCfg.byAdcRefVoltage,
                byPiSatEn = m_sSpecialParamCfg.m_eSpecialRegCfg.byPiSatEn,
                byCpCkSel = m_sSpecialParamCfg.m_eSpecialRegCfg.byCpCkSel,
                byIsdDrvM = m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdDrvM,
                byCloseLoopDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byCloseLoopDis,
                byOutpuFixed = m_sSpecialParamCfg.m_eSpecialRegCfg.byOutpuFixed,
                byOmegaFixed = m_sSpecialParamCfg.m_eSpecialRegCfg.byOmegaFixed,
                byOpenLoopDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byOpenLoopDis,
                byCuovDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byCuovDis,
                byUvolDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byUvolDis,
                byOvolDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byOvolDis,
                byTsdDis = m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis,
                byWkBtEn = m_sSpecialParamCfg.m_eSpecialRegCfg.byWkBtEn,

            }); ;
            // Invoked directly rather than through a null check, so a handler is expected to be
            // subscribed before OK is pressed.
            PassValuesEvent(this, ex);	//调用事件   
            this.Close();
        }

        /// <summary>
        /// Fills the combo boxes only once the window is loaded, by which time the caller has had
        /// the chance to set m_sSpecialParamCfg.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadUserConfigUI();
        }



        /// <summary>
        /// Plain get and set with no validation; the caller assigns this between construction and
        /// showing the window.
        /// </summary>
        public ParamStructureDef m_sSpecialParamCfg
        {
            get
            {
                return m_stuSpecialParamCfg;
            }
            set
            {
                m_stuSpecialParamCfg = value;
            }
        }

        /**********************UI控件交互处理区域开始************************/
        private void comboBox_SpcADCRefVoltage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs whenever the selection changes, including when it is set in code. With no
            // selection, SelectedIndex is -1, and the unchecked byte cast turns it into 255, as
            // happens briefly while Reset clears the items.
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = (byte)this.comboBox_SpcADCRefVoltage.SelectedIndex;
        }

        private void comboBox_PiSatEn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byPiSatEn = (byte)this.comboBox_PiSatEn.SelectedIndex;
        }

        private void comboBox_CpCkSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byCpCkSel = (byte)this.comboBox_CpCkSel.SelectedIndex;
        }

        private void comboBox_IsdDrvMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdDrvM = (byte)this.comboBox_IsdDrvMode.SelectedIndex;
        }

        private void comboBox_CloseLoopDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byCloseLoopDis = (byte)this.comboBox_CloseLoopDis.SelectedIndex;
        }

        private void comboBox_OutputFixed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byOutpuFixed = (byte)this.comboBox_OutputFixed.SelectedIndex;
        }

        private void comboBox_OmegaFixed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byOmegaFixed = (byte)this.comboBox_OmegaFixed.SelectedIndex;
        }

        private void comboBox_OpenLoopDis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byOpenLoopDis = (byte)this.comboBox_OpenLoopDis.SelectedIndex;
        }

        private void comboBox_CUOV_Dis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byCuovDis = (byte)this.comboBox_CUOV_Dis.SelectedIndex;
        }

        private void comboBox_UVOL_Dis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byUvolDis = (byte)this.comboBox_UVOL_Dis.SelectedIndex;
        }

        private void comboBox_OVOL_Dis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byOvolDis = (byte)this.comboBox_OVOL_Dis.SelectedIndex;
        }

        private void comboBox_Tsd_Dis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis = (byte)this.comboBox_Tsd_Dis.SelectedIndex;
        }

        private void comboBox_WK_BT_En_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Last of the thirteen identical handlers: each copies its combo box's index into the
            // matching byte field.
            this.m_sSpecialParamCfg.m_eSpecialRegCfg.byWkBtEn = (byte)this.comboBox_WK_BT_En.SelectedIndex;
        }

        /// <summary>
        /// Clearing first matters: LoadDefaultUI only appends items and sets indexes, so the old
        /// items must go before the defaults are rebuilt.
        /// </summary>
        private void btn_Reset_Click(object sender, RoutedEventArgs e)
        {
            ClearUIContent();
            LoadDefaultUI();

        }

        /// <summary>
        /// Empties all thirteen item lists, which leaves every combo box with no selection
        /// (SelectedIndex -1). Returns true in every case, and btn_Reset_Click ignores the result.
        /// </summary>
        bool ClearUIContent()
        {

            comboBox_SpcADCRefVoltage.Items.Clear();
            comboBox_PiSatEn.Items.Clear();
            comboBox_CpCkSel.Items.Clear();
            comboBox_IsdDrvMode.Items.Clear();
            comboBox_CloseLoopDis.Items.Clear();
            comboBox_OutputFixed.Items.Clear();
            comboBox_OmegaFixed.Items.Clear();
            comboBox_OpenLoopDis.Items.Clear();
            comboBox_CUOV_Dis.Items.Clear();
            comboBox_UVOL_Dis.Items.Clear();
            comboBox_OVOL_Dis.Items.Clear();
            comboBox_Tsd_Dis.Items.Clear();
            comboBox_WK_BT_En.Items.Clear();


            return true;
        }

        /// <summary>
        /// Copies every combo box's SelectedIndex into the settings as a byte. For example, the
        /// third CpCkSel entry gives byCpCkSel = 2. Always returns 0.
        /// </summary>
        int UpdateUIDataToParam()
        {
            m_sSpecialParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = (byte)this.comboBox_SpcADCRefVoltage.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byPiSatEn = (byte)this.comboBox_PiSatEn.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byCpCkSel = (byte)this.comboBox_CpCkSel.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byIsdDrvM = (byte)this.comboBox_IsdDrvMode.SelectedIndex;

            m_sSpecialParamCfg.m_eSpecialRegCfg.byCloseLoopDis = (byte)this.comboBox_CloseLoopDis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOutpuFixed = (byte)this.comboBox_OutputFixed.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOmegaFixed = (byte)this.comboBox_OmegaFixed.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOpenLoopDis = (byte)this.comboBox_OpenLoopDis.SelectedIndex;

            m_sSpecialParamCfg.m_eSpecialRegCfg.byCuovDis = (byte)this.comboBox_CUOV_Dis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byUvolDis = (byte)this.comboBox_UVOL_Dis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byOvolDis = (byte)this.comboBox_OVOL_Dis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byTsdDis = (byte)this.comboBox_Tsd_Dis.SelectedIndex;
            m_sSpecialParamCfg.m_eSpecialRegCfg.byWkBtEn = (byte)this.comboBox_WK_BT_En.SelectedIndex;

            return 0;
        }
        /// <summary>
        /// Reports only two outcomes: a return of 0 from ReadRegister counts as success, and any
        /// other value shows the failure text.
        /// </summary>
        private void btn_ReadReg_Click(object sender, RoutedEventArgs e)
        {

            int iRet = 0;
            // Set before the call, so the label shows 0% if ReadRegister throws.
            label_RegStatus.Content = "Status2: 0%";
            iRet = m_tMainWindow.ReadRegister();
            if (iRet == 0) label_RegStatus.Content = "Status2:100%...read register successfully";
            else label_RegStatus.Content = "Status2:80%...read register fail";

        }

        /// <summary>
        /// Uses a save dialog because the chosen file is where efuse data will be written later;
        /// picking a path here only fills the text box and writes nothing.
        /// </summary>
        private void btn_OpenEfuse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.Filter = "Bin files(*.Bin,*.bin)|*.Bin;*.bin";
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel and leaves the text box unchanged.
            if (saveFileDialog.ShowDialog() == true)
            {
                textBox_ReadEfuse.Text = saveFileDialog.FileName;
            }

        }

        /// <summary>
        /// Runs in sequence, stopping at the first nonzero return: HandleVerifyFlow reads the
        /// efuse, LogEfuse2Bin writes it to the chosen file, and then m_wTgtSrcVal is shown. Each
        /// status text marks how far the sequence got.
        /// </summary>
        private void btn_ReadEfuse_Click(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            String strBinFileName = textBox_ReadEfuse.Text;
            // Only an empty path is refused here. The text is not otherwise checked before it is
            // passed to LogEfuse2Bin.
            if (strBinFileName.Length == 0)
            { MessageBox.Show("file path is empty, please specify a bin file name to readback"); }
            else
            {
                label_EfuseStatus.Content = "Status1:20%...";
                iRet = m_tMainWindow.HandleVerifyFlow();
                if (iRet != 0)
                { label_EfuseStatus.Content = "Status1:30%...Read efuse fail"; }
                else
                {
                    label_EfuseStatus.Content = "Status1:60%...";
                    iRet = m_tMainWindow.LogEfuse2Bin(strBinFileName);
                    if (iRet != 0) label_EfuseStatus.Content = "Status1:70%...Log efuse fail";
                    else
                    {
                        label_EfuseStatus.Content = "Status1:80%...";
                        // Formats the value as 0x plus at least four uppercase hex digits; for
                        // example, 26 is shown as 0x001A.
                        label_readEfuseAdmin.Content = string.Format("0x{0:X4}", m_tMainWindow.m_wTgtSrcVal);
                        label_EfuseStatus.Content = "Status1:100%.Read efuse successfully";
                    }
                }

            }
        }

        /**********************UI控件交互处理区域结束************************/
        public MainWindow mainWindow
        {
            get
            {
                return m_tMainWindow;
            }
            set
            {
                m_tMainWindow = value;
            }
        }

        /// <summary>
        /// Same behaviour as btn_ReadReg_Click: clears the status to 0%, calls ReadRegister and
        /// treats 0 as success.
        /// </summary>
        private void btn_ReadReg_Click_1(object sender, RoutedEventArgs e)
        {
            int iRet = 0;
            label_RegStatus.Content = "Status2: 0%";
            iRet = m_tMainWindow.ReadRegister();
            if (iRet == 0) label_RegStatus.Content = "Status2:100%...read register successfully";
            else label_RegStatus.Content = "Status2:80%...read register fail";
        }
    }
}
