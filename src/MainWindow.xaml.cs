/*
 * Sets up the main window's shared state and wiring when it is constructed. It declares the device
 * lists, register and eFuse buffers, counters, flags and timers that the window's other methods
 * share. The constructor then builds the UI in a fixed order: it loads the XAML controls, clears
 * the byte buffers, points the icon paths at the working directory, initializes the user control,
 * the on/off test configuration, the grid and the chart, and sizes the register arrays. It then
 * creates six dispatcher timers and a worker thread and attaches their handlers, but starts none
 * of them. It ends with one device enumeration that is flagged as an arrival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using System.ComponentModel;

using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Security.Principal;
using ZedGraph;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Runtime.Serialization.Formatters.Binary;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

using System.Windows.Interop;

namespace EvlaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        private const bool DEBUG_INFO = false;
        //make a device arrive or removing from system.
        public const int WM_DEVICE_CHANGE = 0x0219;

        /// <summary>
        /// These match the Win32 device-change event codes, which are carried in the wParam of the
        /// device-change message declared above.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// With CharSet.Auto the marshaller binds to the Unicode entry point on current Windows, so
        /// the text reaches an attached debugger unchanged; the constructor uses it to trace
        /// startup.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        private FileScriptParser commonConfigSetting { get; set; }
        const ushort cst_wSampleFreq = 25000;
        const float cst_fDOUTMAX = 0.051f;
        const byte METHOD_PLL = 0;
        const byte METHOD_SMO = 1;
        const byte cst_Disable = 0;
        const byte cst_Enable = 1;
        const byte Voltage_LOOP = 0;
        const byte Current_LOOP = 1;
        const byte Speed_LOOP = 2;
        const byte Wind_LOOP = 3;
        const byte SpdCtrlM_Anolog = 0;
        const byte SpdCtrlM_DIGITAL = 1;
        const byte SpdCtrlM_I2C = 2;
        /// <summary>
        /// Evaluates to about 6.2831852; it keeps only the precision of the seven-decimal literal,
        /// not Math.PI.
        /// </summary>
        const float cst_2PI = 2 * 3.1415926f;

        /// <summary>
        /// Seed and polynomial for a 16-bit CRC; no CRC is computed in the code shown here.
        /// </summary>
        public const ushort CRC_SEED = 0xFFFF;
        public const ushort POLY16 = 0x1021;

        public const int ONOFF_SIMULATE_MOTOR = 1;

        public System.ComponentModel.BackgroundWorker bw;

        private System.Windows.Media.Animation.Storyboard myStoryboard;
        private System.Windows.Media.Animation.Storyboard myStaustStoryboard;

        XmlDocument document = null;

        public List<CDevListItemData> m_DevList = new List<CDevListItemData>();
        private List<DllDebuggerAPI.S_DevMapInfo> arrPortMapInfo = new List<DllDebuggerAPI.S_DevMapInfo>();
        private List<string> arrDeviceSN = new List<string>();
        private List<string> arrPulloutDeviceSN = new List<string>();
        private List<DllDebuggerAPI.S_DevMapInfo> arrPulloutPortInfo = new List<DllDebuggerAPI.S_DevMapInfo>();

        private System.Windows.Threading.DispatcherTimer timer;

        private System.Windows.Threading.DispatcherTimer Downloadtimer;

        private System.Windows.Threading.DispatcherTimer OnTimer;
        private System.Windows.Threading.DispatcherTimer OffTimer;
        private System.Windows.Threading.DispatcherTimer OnOffTimer;
        private System.Windows.Threading.DispatcherTimer readTimer;
        private List<ParamStructureDef.S_OnOffTestRecordCfg> m_OnOffTestTotalList
            = new List<ParamStructureDef.S_OnOffTestRecordCfg>();

        private List<double> m_TimeList = new List<double>();
        private List<int> m_CountList = new List<int>();


        private DateTime dtBeginTime;
        private DateTime dtEndTime;
        private DateTime dtBeginOnTestTime;
        private DateTime dtInitTime;
        private DateTime dtFinalTime;

        private uint m_dwOkFailFlag = 0;

        public string FOLDER_ICON;
        public string TAG_ICON;
        public string EDITABLE_ICON;

        float m_fMotorSpeedBase = 0;
        float m_fMotorVoltageBase = 0;
        float m_fMotorCurrentBase = 0;

        byte m_byFlagEllipseStopCnt = 0;

        byte m_byIsUserCfgLoaded = 0;

        Thread timeThread;


        public int m_i32TotalCnt = 0;
        public int m_i32SuccCnt = 0;
        public int m_i32FailCnt = 0;
        #region HW Parameters
        private FileScriptParser m_FileScriptParser;
        private ParamStructureDef m_ParamStructureDef;
        private string _strCurPath;
        float m_fHW_RSHUNT;
        float m_fHW_AMPGAIN;
        float m_fHW_ADC_REF;
        #endregion

        #region define write register array parameters
        /// <summary>
        /// The constructor's clearing loops index these buffers up to 63 and 1023, so shrinking any
        /// of them would throw IndexOutOfRangeException at startup.
        /// </summary>
        public byte[] m_byEfuseArr = new byte[64];
        public byte[] m_byREfuseArr = new byte[64];
        public byte[] m_byWEfuseBitArr = new byte[1024];//用于存放写Efuse第2、3号area的值
        public byte[] m_byREfuseBitArr = new byte[1024];
        public byte[] m_byAdminREfuseBitArr = new byte[1024];//的菜单写生成NVM BIN (admin)下读出Efuse值并存到数组
        #endregion
        DllDebuggerAPI.S_PreReg sPreReg = new DllDebuggerAPI.S_PreReg();
        DllDebuggerAPI.S_PreReg sPreCcfgReg = new DllDebuggerAPI.S_PreReg();

        System.Windows.Media.Animation.DoubleAnimation da;
        System.Windows.Media.Animation.DoubleAnimation daStatusLed;

        public int i32OptVal = 0;

        private OnOffBarChart m_OnOffBarChart = new OnOffBarChart();

        private string m_strFilePath;
        private string m_strFailRemark = string.Empty;

        private System.Data.DataTable m_DgvOnoffDtOld = new System.Data.DataTable();//Create the DataTable Object and Define the Variable

        private ParamStructureDef.S_OnOffTestRecordCfg m_OnOffTestRecordS =
            new ParamStructureDef.S_OnOffTestRecordCfg();

        private E_BtnOptType m_eBtnOptType;

        private string m_strWriteBinFile;
        private byte m_byWriteBufSrcMode = 0;
        public ushort m_wTgtSrcVal;

        double m_ChartStep = 0;

        private string m_srcFilePath = String.Empty;


        #region define Callback function
        /// <summary>
        /// Keeping the delegate in a field ties its lifetime to the window, so the instance is not
        /// collected while the window exists.
        /// </summary>
        DllDebuggerAPI.PFN_GPL32DownloaderCallback pfnStatusCallback =
                    new DllDebuggerAPI.PFN_GPL32DownloaderCallback(DllDebuggerAPI._DeviceStatusCallback);
        #endregion

        /// <summary>
        /// What EnumDevice handles: 1 a debugger arrived (also set in the constructor), 2 one was
        /// removed, 0 neither.
        /// </summary>
        int i32DevChangeFlag = 0;

        private bool m_isDgv1ValueChangedEn = true;

        private bool m_isInitialized = false;

        private bool m_bFindDev = false;

        public TextBlock txtOldItem = new TextBlock();
        public TextBlock txtNewItem = new TextBlock();

        byte m_byTabIndex = 0;

        byte m_byDebugFlag = 0;

        int i32LastPollOk = 0;

        byte m_byMotorStatus = 0;
        byte m_byFaultStatus = 0;

        public ushort m_wRunningSpeed = 0;

        ushort m_wUDCVal = 0;
        ushort m_wIPDPositionVal = 0;
        ushort m_wWOUTVal = 0;
        ushort m_wUQVal = 0;
        ushort m_wUDVal = 0;
        ushort m_wIA_MaxVal = 0;
        ushort m_wIB_MaxVal = 0;
        ushort m_wIC_MaxVal = 0;
        ushort m_wIA_ARefVal = 0;
        ushort m_wIB_ARefVal = 0;
        ushort m_wIC_ARefVal = 0;
        ushort m_wFlux = 0;
        ushort m_wPwmReal = 0;
        ushort m_wIQFDBVal = 0;
        ushort m_wIPDI1Val = 0;
        ushort m_wIPDI2Val = 0;
        byte m_byOCPVal = 0;

        ushort m_wDownloadFlag = 0;
        ushort wTestIndex = 0;
        ushort m_wFailRealCnt = 0;

        byte m_byOldFaultVal = 0;
        byte m_byFaultCnt = 0;

        uint m_dwPassCnt = 0;
        uint m_dwFailCnt = 0;
        uint m_dwTotalCnt = 0;

        byte m_byCommunicationStatus = 0;

        ushort m_wReadThreadWasOn = 0;
        bool m_bStartFlag = true;
        bool m_bStopFlag = false;
        bool m_bFinishedTest = false;
        bool m_bCanceled = false;
        bool m_bStopSpdCtrl = false;

        /// <summary>
        /// InitializeComponent must run first, because it assigns the named controls such as
        /// checkBox_EnNewOnOffTest and dgv_Onoff that the later steps read and subscribe to.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            OutputDebugString("mainwindow");
            RunasUser();
            InitControlEvent();

            // Variable initialize
            for (int i = 0; i < 64; i++)
            {
                m_byEfuseArr[i] = 0x00;//初始化每次读的Efuse值的数组和每次写的类型
            }
            for (int i = 0; i < 64; i++)
            {
                m_byREfuseArr[i] = 0x00;
            }

            // Clears the three 1024-byte eFuse bit buffers in one pass, because they share the
            // same length.
            for (int i = 0; i < 1024; i++)
            {
                m_byWEfuseBitArr[i] = 0x00;
                m_byREfuseBitArr[i] = 0x00;
                m_byAdminREfuseBitArr[i] = 0x00;
            }


            m_fMotorSpeedBase = 0;
            m_fMotorVoltageBase = 0;
            m_fMotorCurrentBase = 0;

            m_byIsUserCfgLoaded = 0;

            // The icon paths are built from the process working directory, so they point elsewhere
            // if the program is started from a different folder.
            TAG_ICON = System.Environment.CurrentDirectory + "\\UIConfigFile\\Icon\\sample.ico";
            FOLDER_ICON = System.Environment.CurrentDirectory + "\\UIConfigFile\\Icon\\ft.ico";
            EDITABLE_ICON = System.Environment.CurrentDirectory + "\\UIConfigFile\\Icon\\favicon.ico";

            // Init User Control
            InitUserControl();

            // IsChecked is a nullable bool; comparing it with true maps both an unchecked box and
            // an indeterminate (null) box to false.
            bool isChecked = checkBox_EnNewOnOffTest.IsChecked == true;

            // The on/off test configuration is chosen from the checkbox state as it stands right
            // after InitUserControl, before the grid and the chart are built.
            InitOnOffConfig(isChecked);
            InitDataGridView();
            InitOnOffChart(0);
            m_dwOkFailFlag = 0;

            m_byMotorStatus = 0;
            m_byFaultStatus = 0;

            m_wRunningSpeed = 0;
            // The field starts at 0; the constructor raises this counter to 5 before any timer can
            // tick.
            m_byFlagEllipseStopCnt = 5;

            // Only 32 registers are declared as in use, while each address and value array holds
            // 384 entries. sPreCcfgReg gets its arrays here but keeps its default register count.
            sPreReg.byRegisterNum = 32;
            sPreReg.adwRegAdd = new UInt32[384];
            sPreReg.adwRegVal = new UInt32[384];
            sPreCcfgReg.adwRegAdd = new UInt32[384];
            sPreCcfgReg.adwRegVal = new UInt32[384];
            commonConfigSetting = new FileScriptParser();
            // This must be set before the EnumDevice call at the end of the constructor, so that
            // the first enumeration takes the arrival path.
            i32DevChangeFlag = 1;

            #region initialize timer
            // The 200 ms general poll and the 50 ms download timer get their intervals here.
            // DispatcherTimer raises Tick on the UI thread, so the handlers can touch controls
            // directly.
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += new EventHandler(timer_Tick);

            Downloadtimer = new System.Windows.Threading.DispatcherTimer();
            Downloadtimer.Interval = TimeSpan.FromMilliseconds(50);
            Downloadtimer.Tick += new EventHandler(Downloadtimer_Tick);

            // The on-phase timer fires every 3 s. OffTimer, OnOffTimer and readTimer get no
            // interval here and keep DispatcherTimer's default of TimeSpan.Zero until something
            // else sets it.
            OnTimer = new System.Windows.Threading.DispatcherTimer();
            OnTimer.Interval = TimeSpan.FromSeconds(3);
            OnTimer.Tick += new EventHandler(timer_OnTick);
            OutputDebugString("begin on test..\r\n");
            // The thread is only constructed here; DispatcherThread does not run until Start is
            // called on it.
            timeThread = new Thread(new ThreadStart(DispatcherThread));
            OffTimer = new System.Windows.Threading.DispatcherTimer();
            OffTimer.Tick += new EventHandler(timer_OffTick);
            OnOffTimer = new System.Windows.Threading.DispatcherTimer();
            OnOffTimer.Tick += new EventHandler(OnOffTimer_Tick);
            readTimer = new System.Windows.Threading.DispatcherTimer();
            readTimer.Tick += new EventHandler(readTimer_Tick);

            // dgv_Onoff raises Windows Forms events, so these handlers use the Forms delegate
            // types rather than WPF routed events.
            dgv_Onoff.MouseLeave += new EventHandler(dgv_Onoff_MouseLeave);
            dgv_Onoff.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(dgv_Onoff_CellValueChanged);
            #endregion
            // The startup scan picks up devices that were already connected, because
            // i32DevChangeFlag is still 1 at this point.
            EnumDevice();
        }

       
    }
}
