/*
 * Builds the main window's entire interface in code. Every control is a field created when the
 * window is constructed, so it already exists when InitializeComponent runs. That method sets
 * captions, gives the status lamps their look, and registers two of them by name. It then nests
 * the controls into wrap panels, group boxes, four tabs, a grid and a docked root, gives text and
 * combo boxes a fixed width, and finally hooks each control's events to the window's handler
 * methods. Wrap, Group and Host are the small builders that do the nesting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;


using NPOI;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;

using NPOI.XSSF.UserModel;


namespace EvlaRel
{
    public partial class MainWindow : Window
    {
        #region layout
        //menu and status
        MenuItem menuOpen = new MenuItem();
        MenuItem menuAbout = new MenuItem();
        /// <summary>
        /// Sits in the bottom strip with label2 and statusBar1, docked under the main area.
        /// </summary>
        ProgressBar progressBar1 = new ProgressBar();
        Label label2 = new Label();
        System.Windows.Controls.Primitives.StatusBar statusBar1 = new System.Windows.Controls.Primitives.StatusBar();
        /// <summary>
        /// Becomes the only item of statusBar1 and is registered in the window's name scope under
        /// the name "StatusLed".
        /// </summary>
        Ellipse StatusLed = new Ellipse();
        /// <summary>
        /// Shares column 1 of the outer grid with grid1, which is added after it and so is drawn on
        /// top. treeView1 takes column 0, whose Auto width follows the tree's content.
        /// </summary>
        Frame frame1 = new Frame();
        TreeView treeView1 = new TreeView();
        /// <summary>
        /// Has three rows: the header row, the tabs and the ID group. The first and last rows size
        /// to content and the middle row takes the remaining height.
        /// </summary>
        Grid grid1 = new Grid();
        /// <summary>
        /// Placed first in the header row; no caption is set for it here.
        /// </summary>
        Label label1 = new Label();
        CheckBox checkBox_SimulateComm = new CheckBox();
        /// <summary>
        /// Holds the four tab items in the order they are added, so tab index 0 is Setting1 and
        /// index 3 is Download.
        /// </summary>
        TabControl tabControl1 = new TabControl();

        //tab 1
        TabItem tabItem1 = new TabItem();
        /// <summary>
        /// All six labels of this group are passed before all six inputs, so the wrap panel lays
        /// out every caption first and then every box. The other groups alternate each label with
        /// its input.
        /// </summary>
        GroupBox groupBox_mortorHwParam = new GroupBox();
        Label label_JiDuiShu = new Label();
        Label label_DianZu = new Label();
        Label label_DianGan = new Label();
        Label label_FanDianDongShi = new Label();
        Label label_CaiYandDianZu = new Label();
        Label label_FanDaBeiShu = new Label();
        TextBox textBox_JiDuiShu = new TextBox();
        TextBox textBox_DianZu = new TextBox();
        TextBox textBox_DianGan = new TextBox();
        TextBox textBox_FanDianDongShi = new TextBox();
        TextBox textBox_CaiYandDianZu = new TextBox();
        ComboBox comboBox_FanDaBeiShu = new ComboBox();
        GroupBox groupBox_FOCParamerters = new GroupBox();
        Label label_FreqBase = new Label();
        ComboBox comboBox_FreqBase = new ComboBox();
        Label label_SVPWM = new Label();
        ComboBox comboBox_SVPWM = new ComboBox();
        Label label_DeadTimeEn = new Label();
        ComboBox comboBox_DeadTimeEn = new ComboBox();
        Label label_EBWMode = new Label();
        ComboBox comboBox_EBWMode = new ComboBox();
        Label label_EBw = new Label();
        TextBox textBox_EBw = new TextBox();
        Label label_EKNum = new Label();
        ComboBox comboBox_EKNum = new ComboBox();
        Label label_ATOBw = new Label();
        TextBox textBox_AtoBw = new TextBox();
        Label label_SPDBw = new Label();
        TextBox textBox_SPDBw = new TextBox();
        Label label_LeadAngleSet = new Label();
        /// <summary>
        /// Spelled with "comboBoxl"; its SelectionChanged handler uses the same spelling.
        /// </summary>
        ComboBox comboBoxl_LeadAngleSet = new ComboBox();
        Label label_Hz = new Label();
        TextBox textBox_SampleTime = new TextBox();
        /// <summary>
        /// Receives no caption and no handler here; it sits between the sample-time box and the
        /// Speed Base label.
        /// </summary>
        Label label29 = new Label();
        Label label65 = new Label();
        TextBox textBox_SpeedBase = new TextBox();
        GroupBox groupBox_AligneCfg = new GroupBox();
        Label label3 = new Label();
        Label label4 = new Label();
        Label label5 = new Label();
        /// <summary>
        /// These three combo boxes follow their three labels (label3 to label5) as a block rather
        /// than one by one.
        /// </summary>
        ComboBox comboBox_PreLocationEn = new ComboBox();
        ComboBox comboBox_PreLocTime = new ComboBox();
        ComboBox comboBox_PreCurrent = new ComboBox();
        Label label36 = new Label();
        ComboBox comboBox_IPDEn = new ComboBox();
        Label label37 = new Label();
        ComboBox comboBox_IPDCurrentSet = new ComboBox();
        Label label66 = new Label();
        ComboBox comboBox_IPDTestEn = new ComboBox();
        Label label67 = new Label();
        TextBox textBox_IPDAlignAngle = new TextBox();
        Label label75 = new Label();
        GroupBox groupBox_StartConfig = new GroupBox();
        Label label_StartupCurrent = new Label();
        TextBox textBox_StartupCurrent = new TextBox();
        Label label_FocEfreqAccx = new Label();
        /// <summary>
        /// The double underscore in the name is also used in its LostFocus handler name.
        /// </summary>
        TextBox textBox__FocEfreqAccx = new TextBox();
        Label label_FocDfreqMinx = new Label();
        ComboBox comboBox_FocDfreqMin = new ComboBox();
        Label label_FocEfreqHold = new Label();
        ComboBox comboBox_FocEfreqHold = new ComboBox();
        Label label_CloSpeed = new Label();
        ComboBox comboBox_CloSpeed = new ComboBox();
        Label label_StartDuty = new Label();
        ComboBox comboBox_StartDuty = new ComboBox();
        Label label_StartDutyInc = new Label();
        ComboBox comboBox_StartDutyInc = new ComboBox();
        GroupBox groupBox_RunConfig = new GroupBox();
        Label label_ControlMode = new Label();
        ComboBox comboBox_ControlMode = new ComboBox();
        Label label_DQKP = new Label();
        TextBox textBox_DQKP = new TextBox();
        Label label_DQKI = new Label();
        TextBox textBox_DQKI = new TextBox();
        Label label_RampInc = new Label();
        TextBox textBox_RampInc = new TextBox();
        Label label_Wkp = new Label();
        TextBox textBox_Wkp = new TextBox();
        Label label_Wki = new Label();
        TextBox textBox_Wki = new TextBox();
        Label label_WoutMax = new Label();
        ComboBox comboBox_WoutMax = new ComboBox();
        Label label_MinSpeed = new Label();
        TextBox textBox_MinSpeed = new TextBox();
        Label label_MaxSpeed = new Label();
        TextBox textBox_MaxSpeed = new TextBox();
        Label label_LimitSpeed = new Label();
        TextBox textBox_LimitSpeed = new TextBox();
        /// <summary>
        /// These three unit labels are placed after LimitSpeed's box, so all three appear together
        /// rather than next to their own speed boxes.
        /// </summary>
        Label label_MinSpeed_rpmUnit = new Label();
        Label label_MaxSpeed_rpmUnit = new Label();
        Label label_LimitSpeed_rpmUnit = new Label();
        /// <summary>
        /// label27, textBox1, label28 and textBox2 end the Run group. They get no caption and no
        /// handler here; the two boxes still receive the standard 80 width.
        /// </summary>
        Label label27 = new Label();
        TextBox textBox1 = new TextBox();
        Label label28 = new Label();
        TextBox textBox2 = new TextBox();

        //tab 2
        TabItem tabItem2 = new TabItem();
        GroupBox groupBox_ShunniWindConfig = new GroupBox();
        Label label_ISDEn = new Label();
        ComboBox comboBox_ISDEn = new ComboBox();
        Label label_ISDBrakeEn = new Label();
        ComboBox comboBox_ISDBrakeEn = new ComboBox();
        Label label_ISDBrakeMode = new Label();
        ComboBox comboBox_ISDBrakeMode = new ComboBox();
        Label label_ISDStaTime = new Label();
        ComboBox comboBox_ISDStaTime = new ComboBox();
        Label label_RevBrakeSpeed = new Label();
        ComboBox comboBox_RevBrakeSpeed = new ComboBox();
        Label label_BrakeTime = new Label();
        ComboBox comboBox_BrakeTime = new ComboBox();
        GroupBox groupBox_ProtectConfig = new GroupBox();
        Label label_ProtectLock0 = new Label();
        ComboBox comboBox_ProtectLock0 = new ComboBox();
        Label label_ProtectLock1 = new Label();
        ComboBox comboBox_ProtectLock1 = new ComboBox();
        Label label_ProtectLock2 = new Label();
        ComboBox comboBox_ProtectLock2 = new ComboBox();
        Label label_LossPahaseEn = new Label();
        ComboBox comboBox_LossPahaseEn = new ComboBox();
        Label label_LocdSetMode = new Label();
        ComboBox comboBox_LocdSetMode = new ComboBox();
        Label label_LockFlux = new Label();
        TextBox textBox_LockFlux = new TextBox();
        Label label_LockMinSpeed = new Label();
        TextBox textBox_LockMinSpeed = new TextBox();
        Label label_LockMaxSpeed = new Label();
        TextBox textBox_LockMaxSpeed = new TextBox();
        Label label_LPLowCur = new Label();
        TextBox textBox_LPLowCur = new TextBox();
        Label label_LPNorhCur = new Label();
        TextBox textBox_LPNorhCur = new TextBox();
        /// <summary>
        /// These four unit labels are appended after the LP current boxes in the Protection group,
        /// not beside the fields they describe.
        /// </summary>
        Label label11 = new Label();
        Label label12 = new Label();
        Label label14 = new Label();
        Label label15 = new Label();
        Label label_FaultRestoreEn = new Label();
        /// <summary>
        /// Its label, label_FaultRestoreEn, is captioned "Fault Restore Times".
        /// </summary>
        ComboBox comboBox_FaultRestoreTimes = new ComboBox();
        Label label69 = new Label();
        ComboBox comboBox_VoltageRecovery = new ComboBox();
        Label label8 = new Label();
        /// <summary>
        /// Grouped with Protect Lock 0–2 in the layout, but its SelectionChanged handler is hooked
        /// separately, near the end of the event section.
        /// </summary>
        ComboBox comboBox_ProtectLock3 = new ComboBox();
        GroupBox groupBox_OtherConfig = new GroupBox();
        Label label_SpdCtrlMD = new Label();
        ComboBox comboBox_SpdCtrlMD = new ComboBox();
        Label label_PwmOffMode = new Label();
        ComboBox comboBox_PwmOffMode = new ComboBox();
        Label label_FGRD = new Label();
        ComboBox comboBox_FGRD = new ComboBox();
        Label label_FGSet = new Label();
        ComboBox comboBox_FGSet = new ComboBox();
        Label label_FGMul = new Label();
        ComboBox comboBox_FGMUL = new ComboBox();
        Label label_PwmOffThr = new Label();
        TextBox textBox_PwmOffThr = new TextBox();
        Label label_PwmOffThrUnit = new Label();
        Label label19 = new Label();
        ComboBox comboBox_FGDIV = new ComboBox();
        Label label21 = new Label();
        ComboBox comboBox_PWMOnMAX = new ComboBox();
        Label label22 = new Label();
        ComboBox comboBox_PWMRevEN = new ComboBox();
        Label label20 = new Label();
        ComboBox comboBox_LockCoeffSet = new ComboBox();
        GroupBox groupBox_CtrlConfig = new GroupBox();
        Label label39 = new Label();
        ComboBox comboBox_PullupEn = new ComboBox();
        Label label70 = new Label();
        ComboBox comboBox_SlpEn = new ComboBox();

        //tab 3
        TabItem tabItem3 = new TabItem();
        GroupBox groupBox4 = new GroupBox();
        Label label_MotorStatus = new Label();
        TextBox textBox_MotorStatus = new TextBox();
        /// <summary>
        /// Sits next to flagEllipse in the Motor Control group.
        /// </summary>
        Label lblMessage = new Label();
        /// <summary>
        /// Registered under the name "flagEllipse" in the window's name scope. Like every lamp, it
        /// starts as a 12×12 light gray circle.
        /// </summary>
        Ellipse flagEllipse = new Ellipse();
        TextBox textBox_SpdCtrl = new TextBox();
        Label label41 = new Label();
        Label label_TargetSpeed = new Label();
        TextBox textBox_TargetSpeed = new TextBox();
        Label label7 = new Label();
        Label label71 = new Label();
        ComboBox comboBox_SpiDebug = new ComboBox();
        Label label72 = new Label();
        ComboBox comboBox_MotorDir = new ComboBox();
        Label label73 = new Label();
        ComboBox comboBox_FocDebug12 = new ComboBox();
        Label label74 = new Label();
        ComboBox comboBox_FocDebug34 = new ComboBox();
        Label label68 = new Label();
        GroupBox groupBox5 = new GroupBox();
        Label label_FaultStatus = new Label();
        TextBox textBox_FaultStatus = new TextBox();
        /// <summary>
        /// The six fault lamps each precede their caption label and start light gray. No code here
        /// changes their colour.
        /// </summary>
        Ellipse ellipse_DuZhan = new Ellipse();
        Label label9 = new Label();
        Ellipse ellipse_LossPhase = new Ellipse();
        Label label10 = new Label();
        Ellipse ellipse_UnderVoltage = new Ellipse();
        Label label13 = new Label();
        Ellipse ellipse_OverVoltage = new Ellipse();
        Label label16 = new Label();
        Ellipse ellipse_OverTemp = new Ellipse();
        Label label17 = new Label();
        Ellipse ellipse_OverCurrent = new Ellipse();
        Label label18 = new Label();
        GroupBox groupBox7 = new GroupBox();
        Label label6 = new Label();
        TextBox textBox_UDC = new TextBox();
        Label label49 = new Label();
        TextBox textBox_IPDPosition = new TextBox();
        Label label50 = new Label();
        TextBox textBox_WOUT = new TextBox();
        Label label51 = new Label();
        TextBox textBox_UQ = new TextBox();
        Label label52 = new Label();
        TextBox textBox_UD = new TextBox();
        Label label53 = new Label();
        TextBox textBox_IAMax = new TextBox();
        Label label54 = new Label();
        TextBox textBox_IBMax = new TextBox();
        Label label55 = new Label();
        TextBox textBox_ICMax = new TextBox();
        Label label56 = new Label();
        TextBox textBox_IAARef = new TextBox();
        Label label57 = new Label();
        TextBox textBox_IBARef = new TextBox();
        Label label58 = new Label();
        TextBox textBox_ICARef = new TextBox();
        Label label59 = new Label();
        TextBox textBox_Flux = new TextBox();
        Label label60 = new Label();
        TextBox textBox_PwmReal = new TextBox();
        Label label61 = new Label();
        TextBox textBox_IQFDB = new TextBox();
        Label label62 = new Label();
        TextBox textBox_OPDI1 = new TextBox();
        Label label63 = new Label();
        TextBox textBox_IPDI2 = new TextBox();
        GroupBox groupBox2 = new GroupBox();
        CheckBox checkBox_EnOnOffTest = new CheckBox();
        Label label30 = new Label();
        TextBox textBox_StartDuty = new TextBox();
        Label label31 = new Label();
        TextBox textBox_StopDuty = new TextBox();
        Label label32 = new Label();
        TextBox textBox_StartDurationTime = new TextBox();
        Label label33 = new Label();
        TextBox textBox_StopDurationTime = new TextBox();
        Label label34 = new Label();
        TextBox textBox_TotalOnOffCnt = new TextBox();
        Label label35 = new Label();
        TextBox textBox_DoneCnt = new TextBox();
        Label label38 = new Label();
        TextBox textBox_FailCnt = new TextBox();
        Label label40 = new Label();
        Label label42 = new Label();
        Label label43 = new Label();
        Label label46 = new Label();
        CheckBox checkBox_EnNewOnOffTest = new CheckBox();
        Label label47 = new Label();
        /// <summary>
        /// Placed straight into the Display tab's wrap panel after the four groups, along with the
        /// chart check box, the three chart text boxes, both grids and the file picker, none of
        /// which are inside a group box.
        /// </summary>
        ContentControl myOnOffCtnCtrl = new ContentControl();
        /// <summary>
        /// Uses Checked and Unchecked instead of Click. These events fire whenever IsChecked
        /// changes, including changes made from code, whereas the other check boxes only hook
        /// Click.
        /// </summary>
        CheckBox checkBox_EnOnOff_Page4 = new CheckBox();
        TextBox textBox_OnoffChartStep = new TextBox();
        TextBox textBox_OnoffCurSpeed = new TextBox();
        TextBox textBox_OnoffCurTime = new TextBox();
        /// <summary>
        /// Both of these are WinForms grids. They enter the WPF tree through Host, so the width
        /// pass over WPF boxes does not reach any of their contents.
        /// </summary>
        System.Windows.Forms.DataGridView dgv_Onoff = new System.Windows.Forms.DataGridView();
        System.Windows.Forms.DataGridView dgv_Onoff2 = new System.Windows.Forms.DataGridView();
        /// <summary>
        /// Set to width 300 after the general pass has given every text box 80.
        /// </summary>
        TextBox textBox_OnOffFilePath = new TextBox();
        Button btn_OnOffFileBrowse = new Button();

        //tab 4
        TabItem tabItem4 = new TabItem();
        /// <summary>
        /// AllowDrop is enabled on this tab and its PreviewDragOver and PreviewDrop events are
        /// hooked, so dropping onto the Download tab is handled by the window.
        /// </summary>
        Button btn_Generate = new Button();
        Button btn_WriteEfuse = new Button();
        Button btn_Verify = new Button();
        Button btn_Open = new Button();
        Label label76 = new Label();
        /// <summary>
        /// Widened to 300 after the general width pass, for the same reason as
        /// textBox_OnOffFilePath.
        /// </summary>
        TextBox textBox_CodeFile = new TextBox();
        Label label_SrcCrc = new Label();
        Ellipse ellipse_Verify = new Ellipse();
        Label label_TargetCrc = new Label();
        Label label_VerifyStatus = new Label();
        /// <summary>
        /// label79, label80, label81 and label82 are placed in the Download tab with no caption set
        /// here.
        /// </summary>
        Label label79 = new Label();
        Label label80 = new Label();
        CheckBox checkBox_EnableWritingMode = new CheckBox();
        Label label81 = new Label();
        Label label82 = new Label();
        Label label23 = new Label();
        Label label24 = new Label();
        Label label25 = new Label();
        /// <summary>
        /// Only the passed and failed boxes get KeyDown and LostFocus handlers; textBox_TotalCnt
        /// gets none.
        /// </summary>
        TextBox textBox_TotalCnt = new TextBox();
        TextBox textBox_PassedCnt = new TextBox();
        TextBox textBox_FailedCnt = new TextBox();
        Label label26 = new Label();
        Label label_Bin_I2CAddr = new Label();
        /// <summary>
        /// btnRead, btnDebug and btnStop go in the header row above the tabs. btnDownload goes in
        /// the Download tab.
        /// </summary>
        Button btnRead = new Button();
        Button btnDownload = new Button();
        Button btnDebug = new Button();
        Button btnStop = new Button();

        /// <summary>
        /// Named the same as its type. It spans all three rows of grid1 and is added after
        /// tabControl1, so it is drawn over the tabs. groupBox1 is added after it, so the ID row
        /// stays on top of it.
        /// </summary>
        DisableWindows DisableWindows = new DisableWindows();

        //id settings
        GroupBox groupBox1 = new GroupBox();
        /// <summary>
        /// Placed first in the ID group with no label before it. textBox_SetI2CAddr and
        /// textBox_SetChipID below get no handlers here.
        /// </summary>
        TextBox textBox_SlvID = new TextBox();
        Label label44 = new Label();
        TextBox textBox_UID1 = new TextBox();
        Label label45 = new Label();
        TextBox textBox_SetI2CAddr = new TextBox();
        TextBox textBox_SetChipID = new TextBox();
        Button btn_ReadID = new Button();
        Button btn_WriteID = new Button();
        Button btn_OnOffTest = new Button();

        /// <summary>
        /// Adds the children in argument order, which is the order they flow across and wrap. With
        /// no arguments it returns an empty panel. A WPF element can have only one logical parent,
        /// so passing a control that already sits in another panel throws.
        /// </summary>
        static WrapPanel Wrap(params UIElement[] children)
        {
            WrapPanel panel = new WrapPanel();
            foreach (UIElement child in children)
                panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// Replaces whatever the box held with a wrap panel of the given children. It returns the
        /// same box so calls can be nested inside Wrap. The groupBox1 call ignores the return value
        /// because that box is placed in the grid separately.
        /// </summary>
        static GroupBox Group(GroupBox box, params UIElement[] children)
        {
            box.Content = Wrap(children);
            return box;
        }

        /// <summary>
        /// Wraps a WinForms control so it can sit in a WPF panel. The host is a new object on each
        /// call, while the control itself is the field passed in.
        /// </summary>
        static System.Windows.Forms.Integration.WindowsFormsHost Host(System.Windows.Forms.Control control)
        {
            System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
            host.Child = control;
            return host;
        }

        /// <summary>
        /// The steps run in a fixed order. SetNameScope must precede RegisterName, because
        /// registering a name needs a scope on the window. The width pass must run after the whole
        /// tree is attached to root, since it walks the logical tree downward from there. The two
        /// 300-wide overrides must come after that pass, or it would reset them to 80. The walk
        /// stops descending at a TextBox or ComboBox and recurses into everything else, so a box
        /// nested in a tab, group and wrap panel is still found. Handlers are hooked last.
        /// </summary>
        void InitializeComponent()
        {
            #region tree
            MenuItem menuSave = new MenuItem();
            MenuItem menuLoadDefaultCfg = new MenuItem();
            MenuItem menuDebug = new MenuItem();
            MenuItem menuStop = new MenuItem();

            //captions: menu
            menuOpen.Header = "Open";
            menuSave.Header = "Save";
            menuLoadDefaultCfg.Header = "Load Default";
            menuDebug.Header = "Debug";
            menuStop.Header = "Stop";
            menuAbout.Header = "About";

            //captions: header row and id settings; the on/off test compares btn_OnOffTest with "Test"
            checkBox_SimulateComm.Content = "Simulate Comm";
            btnRead.Content = "Read";
            btnDebug.Content = "Debug";
            btnStop.Content = "Stop";
            groupBox1.Header = "ID Setting";
            label44.Content = "UID1";
            label45.Content = "I2C Addr / Chip ID";
            btn_ReadID.Content = "Read ID";
            btn_WriteID.Content = "Write ID";
            btn_OnOffTest.Content = "Test";

            //captions: tab 1; the min/max run limits start as in speed control, the default mode
            tabItem1.Header = "Setting1";
            groupBox_mortorHwParam.Header = "Motor & Hardware";
            label_JiDuiShu.Content = "Pole Pairs";
            label_DianZu.Content = "Phase Resistance";
            label_DianGan.Content = "Phase Inductance";
            label_FanDianDongShi.Content = "Back EMF (Ke)";
            label_CaiYandDianZu.Content = "Shunt Resistance";
            label_FanDaBeiShu.Content = "Amp Gain";
            groupBox_FOCParamerters.Header = "FOC Parameter";
            label_FreqBase.Content = "Freq Base";
            label_SVPWM.Content = "SVPWM";
            label_DeadTimeEn.Content = "Dead Time En";
            label_EBWMode.Content = "EBW Mode";
            label_EBw.Content = "EBW";
            label_EKNum.Content = "EK Num";
            label_ATOBw.Content = "ATO BW";
            label_SPDBw.Content = "SPD BW";
            label_LeadAngleSet.Content = "Lead Angle";
            label_Hz.Content = "Sample Time";
            label65.Content = "Speed Base";
            groupBox_AligneCfg.Header = "RPD & Align";
            label3.Content = "Align En";
            label4.Content = "Align Time";
            label5.Content = "Align Duty";
            label36.Content = "IPD En";
            label37.Content = "IPD Current";
            label66.Content = "IPD Test En";
            label67.Content = "IPD Align Angle";
            label75.Content = "deg";
            groupBox_StartConfig.Header = "Startup";
            label_StartupCurrent.Content = "Startup Current";
            label_FocEfreqAccx.Content = "Efreq Acc";
            label_FocDfreqMinx.Content = "Efreq Min";
            label_FocEfreqHold.Content = "Efreq Hold";
            label_CloSpeed.Content = "Close Loop Speed";
            label_StartDuty.Content = "Start Duty";
            label_StartDutyInc.Content = "Start Duty Inc";
            groupBox_RunConfig.Header = "Run";
            label_ControlMode.Content = "Control Mode";
            label_DQKP.Content = "DQ Kp";
            label_DQKI.Content = "DQ Ki";
            label_RampInc.Content = "Ramp Inc";
            label_Wkp.Content = "W Kp";
            label_Wki.Content = "W Ki";
            label_WoutMax.Content = "Wout Max";
            label_MinSpeed.Content = "MinSpeed";
            label_MaxSpeed.Content = "MaxSpeed";
            label_LimitSpeed.Content = "LimitSpeed";
            label_MinSpeed_rpmUnit.Content = "rpm/min";
            label_MaxSpeed_rpmUnit.Content = "rpm/min";
            label_LimitSpeed_rpmUnit.Content = "rpm/min";

            //captions: tab 2
            tabItem2.Header = "Setting2";
            groupBox_ShunniWindConfig.Header = "RSD";
            label_ISDEn.Content = "ISD En";
            label_ISDBrakeEn.Content = "ISD Brake En";
            label_ISDBrakeMode.Content = "ISD Brake Mode";
            label_ISDStaTime.Content = "ISD Sta Time";
            label_RevBrakeSpeed.Content = "Rev Brake Speed";
            label_BrakeTime.Content = "Brake Time";
            groupBox_ProtectConfig.Header = "Protection";
            label_ProtectLock0.Content = "Protect Lock 0";
            label_ProtectLock1.Content = "Protect Lock 1";
            label_ProtectLock2.Content = "Protect Lock 2";
            label8.Content = "Protect Lock 3";
            label_LossPahaseEn.Content = "Loss Phase En";
            label_LocdSetMode.Content = "Lock Set Mode";
            label_LockFlux.Content = "Lock Flux";
            label_LockMinSpeed.Content = "Lock Min Speed";
            label_LockMaxSpeed.Content = "Lock Max Speed";
            label_LPLowCur.Content = "LP Low Current";
            label_LPNorhCur.Content = "LP Norh Current";
            label11.Content = "rpm/min";
            label12.Content = "rpm/min";
            label14.Content = "A";
            label15.Content = "A";
            label_FaultRestoreEn.Content = "Fault Restore Times";
            label69.Content = "Voltage Recovery";
            groupBox_OtherConfig.Header = "Others";
            label_SpdCtrlMD.Content = "Speed Ctrl Mode";
            label_PwmOffMode.Content = "PWM Off Mode";
            label_FGRD.Content = "FG RD";
            label_FGSet.Content = "FG Set";
            label_FGMul.Content = "FG Mul";
            label_PwmOffThr.Content = "PWM Off Threshold";
            label_PwmOffThrUnit.Content = "%";
            label19.Content = "FG Div";
            label21.Content = "PWM On Max";
            label22.Content = "PWM Rev En";
            label20.Content = "Lock Coeff";
            groupBox_CtrlConfig.Header = "Chip Setting";
            label39.Content = "Pull-up En";
            label70.Content = "Sleep En";

            //captions: tab 3; lblMessage starts as the idle motor state, EnumDevice reads it in the constructor
            tabItem3.Header = "Display";
            groupBox4.Header = "Motor Control";
            label_MotorStatus.Content = "Motor Status";
            lblMessage.Content = "IDLE";
            label41.Content = "%";
            label_TargetSpeed.Content = "Running Speed";
            label7.Content = "rpm/min";
            label71.Content = "SPI Debug";
            label72.Content = "Motor Dir";
            label73.Content = "FOC Debug 1/2";
            label74.Content = "FOC Debug 3/4";
            groupBox5.Header = "Faults";
            label_FaultStatus.Content = "Fault Status";
            label9.Content = "Stall";
            label10.Content = "Phase Loss";
            label13.Content = "Under Voltage";
            label16.Content = "Over Voltage";
            label17.Content = "Over Temp";
            label18.Content = "Over Current";
            groupBox7.Header = "Status Registers";
            label6.Content = "UDC";
            label49.Content = "IPD Position";
            label50.Content = "WOUT";
            label51.Content = "UQ";
            label52.Content = "UD";
            label53.Content = "IA Max";
            label54.Content = "IB Max";
            label55.Content = "IC Max";
            label56.Content = "IA ARef";
            label57.Content = "IB ARef";
            label58.Content = "IC ARef";
            label59.Content = "Flux";
            label60.Content = "PWM Real";
            label61.Content = "IQ FDB";
            label62.Content = "IPD I1";
            label63.Content = "IPD I2";
            groupBox2.Header = "On/Off Test";
            checkBox_EnOnOffTest.Content = "Enable On/Off Test";
            label30.Content = "Start Duty";
            label31.Content = "Stop Duty";
            label32.Content = "Start Time";
            label33.Content = "Stop Time";
            label34.Content = "Total Count";
            label35.Content = "Done Count";
            label38.Content = "Fail Count";
            label40.Content = "%";
            label42.Content = "%";
            label43.Content = "s";
            label46.Content = "s";
            checkBox_EnNewOnOffTest.Content = "Enable New On/Off Test";
            checkBox_EnOnOff_Page4.Content = "Enable On/Off Test (Chart)";
            btn_OnOffFileBrowse.Content = "Browse...";

            //captions: tab 4; the CRC and address labels start as the zero values the code writes
            tabItem4.Header = "Download";
            btn_Generate.Content = "Generate";
            btn_WriteEfuse.Content = "Write Efuse";
            btn_Verify.Content = "Verify";
            btn_Open.Content = "Open";
            label76.Content = "Code File";
            label_SrcCrc.Content = "0x0000";
            label_TargetCrc.Content = "0x0000";
            label_VerifyStatus.Content = "";
            checkBox_EnableWritingMode.Content = "Enable Writing Mode";
            label23.Content = "Total";
            label24.Content = "Passed";
            label25.Content = "Failed";
            label26.Content = "Bin I2C Addr";
            label_Bin_I2CAddr.Content = "0x00";
            btnDownload.Content = "Download";

            //lamps: the debug storyboards find flagEllipse and StatusLed by name in the window's name scope
            flagEllipse.Name = "flagEllipse";
            StatusLed.Name = "StatusLed";
            NameScope.SetNameScope(this, new NameScope());
            RegisterName(flagEllipse.Name, flagEllipse);
            RegisterName(StatusLed.Name, StatusLed);
            foreach (Ellipse lamp in new Ellipse[] { flagEllipse, StatusLed, ellipse_DuZhan, ellipse_LossPhase,
                ellipse_UnderVoltage, ellipse_OverVoltage, ellipse_OverTemp, ellipse_OverCurrent, ellipse_Verify })
            {
                lamp.Width = 12;
                lamp.Height = 12;
                lamp.Fill = System.Windows.Media.Brushes.LightGray;
            }

            Menu menu = new Menu();
            menu.Items.Add(menuOpen);
            menu.Items.Add(menuSave);
            menu.Items.Add(menuLoadDefaultCfg);
            menu.Items.Add(menuDebug);
            menu.Items.Add(menuStop);
            menu.Items.Add(menuAbout);

            statusBar1.Items.Add(StatusLed);
            WrapPanel bottom = Wrap(progressBar1, label2, statusBar1);

            tabItem1.Content = Wrap(
                Group(groupBox_mortorHwParam,
                    label_JiDuiShu, label_DianZu, label_DianGan, label_FanDianDongShi, label_CaiYandDianZu, label_FanDaBeiShu,
                    textBox_JiDuiShu, textBox_DianZu, textBox_DianGan, textBox_FanDianDongShi, textBox_CaiYandDianZu, comboBox_FanDaBeiShu),
                Group(groupBox_FOCParamerters,
                    label_FreqBase, comboBox_FreqBase, label_SVPWM, comboBox_SVPWM, label_DeadTimeEn, comboBox_DeadTimeEn,
                    label_EBWMode, comboBox_EBWMode, label_EBw, textBox_EBw, label_EKNum, comboBox_EKNum,
                    label_ATOBw, textBox_AtoBw, label_SPDBw, textBox_SPDBw, label_LeadAngleSet, comboBoxl_LeadAngleSet,
                    label_Hz, textBox_SampleTime, label29, label65, textBox_SpeedBase),
                Group(groupBox_AligneCfg,
                    label3, label4, label5, comboBox_PreLocationEn, comboBox_PreLocTime, comboBox_PreCurrent,
                    label36, comboBox_IPDEn, label37, comboBox_IPDCurrentSet, label66, comboBox_IPDTestEn,
                    label67, textBox_IPDAlignAngle, label75),
                Group(groupBox_StartConfig,
                    label_StartupCurrent, textBox_StartupCurrent, label_FocEfreqAccx, textBox__FocEfreqAccx,
                    label_FocDfreqMinx, comboBox_FocDfreqMin, label_FocEfreqHold, comboBox_FocEfreqHold,
                    label_CloSpeed, comboBox_CloSpeed, label_StartDuty, comboBox_StartDuty, label_StartDutyInc, comboBox_StartDutyInc),
                Group(groupBox_RunConfig,
                    label_ControlMode, comboBox_ControlMode, label_DQKP, textBox_DQKP, label_DQKI, textBox_DQKI,
                    label_RampInc, textBox_RampInc, label_Wkp, textBox_Wkp, label_Wki, textBox_Wki,
                    label_WoutMax, comboBox_WoutMax, label_MinSpeed, textBox_MinSpeed, label_MaxSpeed, textBox_MaxSpeed,
                    label_LimitSpeed, textBox_LimitSpeed, label_MinSpeed_rpmUnit, label_MaxSpeed_rpmUnit, label_LimitSpeed_rpmUnit,
                    label27, textBox1, label28, textBox2));

            tabItem2.Content = Wrap(
                Group(groupBox_ShunniWindConfig,
                    label_ISDEn, comboBox_ISDEn, label_ISDBrakeEn, comboBox_ISDBrakeEn, label_ISDBrakeMode, comboBox_ISDBrakeMode,
                    label_ISDStaTime, comboBox_ISDStaTime, label_RevBrakeSpeed, comboBox_RevBrakeSpeed, label_BrakeTime, comboBox_BrakeTime),
                Group(groupBox_ProtectConfig,
                    label_ProtectLock0, comboBox_ProtectLock0, label_ProtectLock1, comboBox_ProtectLock1,
                    label_ProtectLock2, comboBox_ProtectLock2, label8, comboBox_ProtectLock3,
                    label_LossPahaseEn, comboBox_LossPahaseEn, label_LocdSetMode, comboBox_LocdSetMode,
                    label_LockFlux, textBox_LockFlux, label_LockMinSpeed, textBox_LockMinSpeed, label_LockMaxSpeed, textBox_LockMaxSpeed,
                    label_LPLowCur, textBox_LPLowCur, label_LPNorhCur, textBox_LPNorhCur, label11, label12, label14, label15,
                    label_FaultRestoreEn, comboBox_FaultRestoreTimes, label69, comboBox_VoltageRecovery),
                Group(groupBox_OtherConfig,
                    label_SpdCtrlMD, comboBox_SpdCtrlMD, label_PwmOffMode, comboBox_PwmOffMode, label_FGRD, comboBox_FGRD,
                    label_FGSet, comboBox_FGSet, label_FGMul, comboBox_FGMUL, label_PwmOffThr, textBox_PwmOffThr, label_PwmOffThrUnit,
                    label19, comboBox_FGDIV, label21, comboBox_PWMOnMAX, label22, comboBox_PWMRevEN, label20, comboBox_LockCoeffSet),
                Group(groupBox_CtrlConfig,
                    label39, comboBox_PullupEn, label70, comboBox_SlpEn));

            tabItem3.Content = Wrap(
                Group(groupBox4,
                    label_MotorStatus, textBox_MotorStatus, lblMessage, flagEllipse, textBox_SpdCtrl, label41,
                    label_TargetSpeed, textBox_TargetSpeed, label7, label71, comboBox_SpiDebug, label72, comboBox_MotorDir,
                    label73, comboBox_FocDebug12, label74, comboBox_FocDebug34, label68),
                Group(groupBox5,
                    label_FaultStatus, textBox_FaultStatus, ellipse_DuZhan, label9, ellipse_LossPhase, label10,
                    ellipse_UnderVoltage, label13, ellipse_OverVoltage, label16, ellipse_OverTemp, label17,
                    ellipse_OverCurrent, label18),
                Group(groupBox7,
                    label6, textBox_UDC, label49, textBox_IPDPosition, label50, textBox_WOUT, label51, textBox_UQ,
                    label52, textBox_UD, label53, textBox_IAMax, label54, textBox_IBMax, label55, textBox_ICMax,
                    label56, textBox_IAARef, label57, textBox_IBARef, label58, textBox_ICARef, label59, textBox_Flux,
                    label60, textBox_PwmReal, label61, textBox_IQFDB, label62, textBox_OPDI1, label63, textBox_IPDI2),
                Group(groupBox2,
                    checkBox_EnOnOffTest, label30, textBox_StartDuty, label31, textBox_StopDuty,
                    label32, textBox_StartDurationTime, label33, textBox_StopDurationTime, label34, textBox_TotalOnOffCnt,
                    label35, textBox_DoneCnt, label38, textBox_FailCnt, label40, label42, label43, label46,
                    checkBox_EnNewOnOffTest, label47),
                myOnOffCtnCtrl, checkBox_EnOnOff_Page4, textBox_OnoffChartStep, textBox_OnoffCurSpeed, textBox_OnoffCurTime,
                Host(dgv_Onoff), Host(dgv_Onoff2), textBox_OnOffFilePath, btn_OnOffFileBrowse);

            tabItem4.AllowDrop = true;
            tabItem4.Content = Wrap(
                btn_Generate, btn_WriteEfuse, btn_Verify, btn_Open, label76, textBox_CodeFile, label_SrcCrc, ellipse_Verify,
                label_TargetCrc, label_VerifyStatus, label79, label80, checkBox_EnableWritingMode, label81, label82,
                label23, label24, label25, textBox_TotalCnt, textBox_PassedCnt, textBox_FailedCnt, label26, label_Bin_I2CAddr,
                btnDownload);

            tabControl1.Items.Add(tabItem1);
            tabControl1.Items.Add(tabItem2);
            tabControl1.Items.Add(tabItem3);
            tabControl1.Items.Add(tabItem4);

            Group(groupBox1,
                textBox_SlvID, label44, textBox_UID1, label45, textBox_SetI2CAddr, textBox_SetChipID,
                btn_ReadID, btn_WriteID, btn_OnOffTest);

            grid1.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid1.RowDefinitions.Add(new RowDefinition());
            grid1.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid1.Children.Add(Wrap(label1, checkBox_SimulateComm, btnRead, btnDebug, btnStop));
            Grid.SetRow(tabControl1, 1);
            grid1.Children.Add(tabControl1);
            Grid.SetRowSpan(DisableWindows, 3);
            grid1.Children.Add(DisableWindows);
            Grid.SetRow(groupBox1, 2);
            grid1.Children.Add(groupBox1);

            Grid main = new Grid();
            main.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            main.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(frame1, 1);
            main.Children.Add(frame1);
            main.Children.Add(treeView1);
            Grid.SetColumn(grid1, 1);
            main.Children.Add(grid1);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            root.Children.Add(menu);
            DockPanel.SetDock(bottom, Dock.Bottom);
            root.Children.Add(bottom);
            root.Children.Add(main);
            Content = root;

            //sizes: a WrapPanel gives an empty text or combo box almost no width
            void SetBoxWidths(DependencyObject parent)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    if (child is TextBox textBox)
                        textBox.Width = 80;
                    else if (child is ComboBox comboBox)
                        comboBox.Width = 140;
                    else if (child is DependencyObject element)
                        SetBoxWidths(element);
                }
            }
            SetBoxWidths(root);
            textBox_CodeFile.Width = 300;
            textBox_OnOffFilePath.Width = 300;
            #endregion

            #region events
            Loaded += Window_Loaded;
            Closing += Window_Closing;
            KeyDown += Window_KeyDown;

            menuOpen.Click += menuOpen_Click;
            menuSave.Click += MenuSave_Click;
            menuLoadDefaultCfg.Click += MenuLoadDefaultCfg_Click;
            menuDebug.Click += MenuDebug_Click;
            menuStop.Click += MenuStop_Click;
            menuAbout.Click += menuAbout_Click;

            treeView1.SelectedItemChanged += treeView1_SelectedItemChanged;
            tabControl1.SelectionChanged += tabControl1_SelectionChanged;

            textBox_JiDuiShu.LostFocus += textBox_JiDuiShu_LostFocus;
            textBox_JiDuiShu.KeyDown += textBox_JiDuiShu_KeyDown;
            textBox_DianZu.LostFocus += textBox_DianZu_LostFocus;
            textBox_DianGan.LostFocus += textBox_DianGan_LostFocus;
            textBox_FanDianDongShi.LostFocus += textBox_FanDianDongShi_LostFocus;
            textBox_CaiYandDianZu.LostFocus += textBox_CaiYandDianZu_LostFocus;
            comboBox_FanDaBeiShu.SelectionChanged += comboBox_FanDaBeiShu_SelectionChanged;

            comboBox_FreqBase.SelectionChanged += comboBox_FreqBase_SelectionChanged;
            comboBox_SVPWM.SelectionChanged += comboBox_SVPWM_SelectionChanged;
            comboBox_DeadTimeEn.SelectionChanged += comboBox_DeadTimeEn_SelectionChanged;
            comboBox_EBWMode.SelectionChanged += comboBox_EBWMode_SelectionChanged;
            textBox_EBw.LostFocus += textBox_EBw_LostFocus;
            comboBox_EKNum.SelectionChanged += comboBox_EKNum_SelectionChanged;
            textBox_AtoBw.LostFocus += textBox_AtoBw_LostFocus;
            textBox_SPDBw.LostFocus += textBox_SPDBw_LostFocus;
            comboBoxl_LeadAngleSet.SelectionChanged += comboBoxl_LeadAngleSet_SelectionChanged;
            textBox_SampleTime.LostFocus += textBox_SampleTime_LostFocus;

            comboBox_PreLocationEn.SelectionChanged += comboBox_PreLocationEn_SelectionChanged;
            comboBox_PreLocTime.SelectionChanged += comboBox_PreLocTime_SelectionChanged;
            comboBox_PreCurrent.SelectionChanged += comboBox_PreCurrent_SelectionChanged;
            comboBox_IPDEn.SelectionChanged += comboBox_IPDEn_SelectionChanged;
            comboBox_IPDCurrentSet.SelectionChanged += comboBox_IPDCurrentSet_SelectionChanged;
            comboBox_IPDTestEn.SelectionChanged += comboBox_IPDTestEn_SelectionChanged;
            textBox_IPDAlignAngle.LostFocus += textBox_IPDAlignAngle_LostFocus;

            textBox_StartupCurrent.LostFocus += textBox_StartupCurrent_LostFocus;
            textBox__FocEfreqAccx.LostFocus += textBox__FocEfreqAccx_LostFocus;
            comboBox_FocDfreqMin.SelectionChanged += comboBox_FocDfreqMin_SelectionChanged;
            comboBox_FocEfreqHold.SelectionChanged += comboBox_FocEfreqHold_SelectionChanged;
            comboBox_CloSpeed.SelectionChanged += comboBox_CloSpeed_SelectionChanged;
            comboBox_StartDuty.SelectionChanged += comboBox_StartDuty_SelectionChanged;
            comboBox_StartDutyInc.SelectionChanged += comboBox_StartDutyInc_SelectionChanged;

            comboBox_ControlMode.SelectionChanged += comboBox_ControlMode_SelectionChanged;
            textBox_DQKP.LostFocus += textBox_DQKP_LostFocus;
            textBox_DQKI.LostFocus += textBox_DQKI_LostFocus;
            textBox_RampInc.LostFocus += textBox_RampInc_LostFocus;
            textBox_Wkp.LostFocus += textBox_Wkp_LostFocus;
            textBox_Wki.LostFocus += textBox_Wki_LostFocus;
            comboBox_WoutMax.SelectionChanged += comboBox_WoutMax_SelectionChanged;
            textBox_MinSpeed.LostFocus += textBox_MinSpeed_LostFocus;
            textBox_MaxSpeed.LostFocus += textBox_MaxSpeed_LostFocus;
            textBox_LimitSpeed.LostFocus += textBox_LimitSpeed_LostFocus;

            comboBox_ISDEn.SelectionChanged += comboBox_ISDEn_SelectionChanged;
            comboBox_ISDBrakeEn.SelectionChanged += comboBox_ISDBrakeEn_SelectionChanged;
            comboBox_ISDBrakeMode.SelectionChanged += comboBox_ISDBrakeMode_SelectionChanged;
            comboBox_ISDStaTime.SelectionChanged += comboBox_ISDStaTime_SelectionChanged;
            comboBox_RevBrakeSpeed.SelectionChanged += comboBox_RevBrakeSpeed_SelectionChanged;
            comboBox_BrakeTime.SelectionChanged += comboBox_BrakeTime_SelectionChanged;

            comboBox_ProtectLock0.SelectionChanged += comboBox_ProtectLock0_SelectionChanged;
            comboBox_ProtectLock1.SelectionChanged += comboBox_ProtectLock1_SelectionChanged;
            comboBox_ProtectLock2.SelectionChanged += comboBox_ProtectLock2_SelectionChanged;
            comboBox_LossPahaseEn.SelectionChanged += comboBox_LossPahaseEn_SelectionChanged;
            comboBox_LocdSetMode.SelectionChanged += comboBox_LocdSetMode_SelectionChanged;
            textBox_LockFlux.LostFocus += textBox_LockFlux_LostFocus;
            textBox_LockMinSpeed.LostFocus += textBox_LockMinSpeed_LostFocus;
            textBox_LockMaxSpeed.LostFocus += textBox_LockMaxSpeed_LostFocus;
            textBox_LPLowCur.LostFocus += textBox_LPLowCur_LostFocus;
            textBox_LPNorhCur.LostFocus += textBox_LPNorhCur_LostFocus;
            comboBox_FaultRestoreTimes.SelectionChanged += comboBox_FaultRestoreTimes_SelectionChanged;
            comboBox_VoltageRecovery.SelectionChanged += comboBox_VoltageRecovery_SelectionChanged_1;

            comboBox_SpdCtrlMD.SelectionChanged += comboBox_SpdCtrlMD_SelectionChanged;
            comboBox_PwmOffMode.SelectionChanged += comboBox_PwmOffMode_SelectionChanged;
            comboBox_FGRD.SelectionChanged += comboBox_FGRD_SelectionChanged;
            comboBox_FGSet.SelectionChanged += comboBox_FGSet_SelectionChanged;
            comboBox_FGMUL.SelectionChanged += comboBox_FGMUL_SelectionChanged;
            textBox_PwmOffThr.LostFocus += textBox_PwmOffThr_LostFocus;
            comboBox_FGDIV.SelectionChanged += comboBox_FGDIV_SelectionChanged;
            comboBox_PWMOnMAX.SelectionChanged += comboBox_PWMOnMAX_SelectionChanged;
            comboBox_PWMRevEN.SelectionChanged += comboBox_PWMRevEN_SelectionChanged;
            comboBox_LockCoeffSet.SelectionChanged += comboBox_LockCoeffSet_SelectionChanged;

            comboBox_PullupEn.SelectionChanged += comboBox_PullupEn_SelectionChanged;
            comboBox_SlpEn.SelectionChanged += comboBox_SlpEn_SelectionChanged;

            textBox_SpdCtrl.LostFocus += textBox_SpdCtrl_LostFocus;
            comboBox_SpiDebug.SelectionChanged += comboBox_SpiDebug_SelectionChanged;
            comboBox_MotorDir.SelectionChanged += comboBox_MotorDir_SelectionChanged;
            comboBox_FocDebug12.SelectionChanged += comboBox_FocDebug12_SelectionChanged;
            comboBox_FocDebug34.SelectionChanged += comboBox_FocDebug34_SelectionChanged;

            checkBox_EnOnOffTest.Click += checkBox_EnOnOffTest_Click;
            textBox_StartDuty.LostFocus += textBox_StartDuty_LostFocus;
            textBox_StopDuty.LostFocus += textBox_StopDuty_LostFocus;
            textBox_StartDurationTime.LostFocus += textBox_StartDurationTime_LostFocus;
            textBox_StopDurationTime.LostFocus += textBox_StopDurationTime_LostFocus;
            textBox_TotalOnOffCnt.LostFocus += textBox_TotalOnOffCnt_LostFocus;
            checkBox_EnNewOnOffTest.Click += checkBox_EnNewOnOffTest_Click;
            checkBox_EnOnOff_Page4.Checked += checkBox_EnOnOff_Page4_Checked;
            checkBox_EnOnOff_Page4.Unchecked += checkBox_EnOnOff_Page4_Unchecked;
            btn_OnOffFileBrowse.Click += btn_OnOffFileBrowse_Click;

            tabItem4.PreviewDragOver += tabItem4_PreviewDragOver;
            tabItem4.PreviewDrop += tabItem4_PreviewDrop;
            btn_Generate.Click += btn_Generate_Click;
            btn_WriteEfuse.Click += btn_WriteEfuse_Click;
            btn_Verify.Click += btn_Verify_Click;
            btn_Open.Click += btn_Open_Click;
            checkBox_EnableWritingMode.Click += checkBox_EnableWritingMode_Click;
            textBox_PassedCnt.KeyDown += textBox_PassedCnt_KeyDown;
            textBox_PassedCnt.LostFocus += textBox_PassedCnt_LostFocus;
            textBox_FailedCnt.KeyDown += textBox_FailedCnt_KeyDown;
            textBox_FailedCnt.LostFocus += textBox_FailedCnt_LostFocus;
            btnRead.Click += btnRead_Click;
            btnDownload.Click += btnDownload_Click;
            btnDebug.Click += btnDebug_Click;
            btnStop.Click += btnStop_Click;

            comboBox_ProtectLock3.SelectionChanged += comboBox_ProtectLock3_SelectionChanged;

            textBox_SlvID.LostFocus += textBox_SlvID_LostFocus;
            textBox_UID1.LostFocus += textBox_UID1_LostFocus;
            btn_ReadID.Click += btn_ReadID_Click;
            btn_WriteID.Click += btn_WriteID_Click;
            btn_OnOffTest.Click += btn_OnOffTest_Click;
            #endregion
        }
        #endregion
    }
}
