/*
 * Holds one motor-controller configuration as private fields behind public get/set properties, and
 * moves it to and from an XML file whose root element is UserConfig. LoadConfig reads each value
 * from a fixed child element through the ReadXML helpers. Those helpers turn a missing element
 * into 0 or an empty string, and they parse integer text through strToInt before cutting it down
 * to Byte or UInt16. SaveConfig builds a fresh document with the WriteXML helpers, one child
 * element per property, and saves it, so a value survives a save and reload only if both methods
 * use the same element name. Both methods record the path in m_ConfigFile and report failure by
 * returning 1 instead of throwing.
 */
using System;
using System.Xml;
using System.Windows;

namespace EvlaRel
{
    /// <summary>
    /// The properties store whatever they are given. The only range handling in this class is the
    /// truncating cast in the Byte and UInt16 readers, so out-of-range file values arrive here
    /// already wrapped.
    /// </summary>
    class FileScriptParser
    {
        //Motor Parameters
        private Byte motor_polepairs = 0;
        private float motor_Rs = 0;
        private float motor_Lq = 0;
        private float motor_Ke = 0;
        private float motor_HwRsHunt = 0;
        private Byte motor_HwAmpGain = 0;
        private Byte motor_HwAdcRef = 0;
        //FOC Parameters
        private Byte foc_FreqBase = 0;
        private Byte foc_Svpwm = 0;
        private Byte foc_DeadtimeEn = 0;
        private Byte foc_EbwMode = 0;
        private UInt16 foc_Ebw = 0;
        private Byte foc_Ek = 0;
        private float foc_ATOBw = 0;
        private Byte foc_SpdBw = 0;
        private Byte foc_LeadAngleSet = 0;
        /// <summary>
        /// Kept as raw text in both directions: LoadConfig copies the element text unparsed. The
        /// field is null until the first load, and an empty string after loading a file that lacks
        /// FocParamSampleTime.
        /// </summary>
        private string foc_SampleTime;
        //Align Configuration
        private Byte align_VVFEn = 0;
        private Byte align_VVFTime = 0;
        private Byte align_VVFCurrent = 0;
        private Byte algin_IPDEn = 0;
        private Byte align_IPDCurrentSet = 0;
        private Byte align_IPDTestEn = 0;
        /// <summary>
        /// Read through ReadXMLWordValue, so file text above 65535 wraps instead of failing.
        /// </summary>
        private UInt16 align_IPDAlignAngele = 0;
        //Star Configration
        private float start_Current = 0;
        private Byte start_FocEfreqAccx = 0;
        private Byte start_FocEfreqMinx = 0;
        private Byte start_FocEfreqHoldx = 0;
        private Byte start_FocEfreqCloSpeed = 0;
        private Byte start_duty = 0;
        private Byte start_dutyInc = 0;
        //Run Configuration
        private Byte run_ctrl_mode = 0;
        private float run_dqKp = 0;
        private float run_dqKi = 0;
        private Byte Run_FocQMinx = 0;
        private Byte run_Ramp_Inc = 0;
        private float run_Wkp = 0;
        private float run_Wki = 0;
        private Byte run_WoutMax = 0;
        private UInt16 run_MinDuty = 0;
        private UInt16 run_MaxDuty = 0;
        private UInt16 run_MinSpeed = 0;
        private UInt16 run_MaxSpeed = 0;
        private float run_MinCur = 0;
        private float run_MaxCur = 0;
        private UInt16 run_LimitSpeed = 0;
        private float run_MinWindCur = 0;
        private float run_MaxWindCur = 0;

        //Wind Configuration
        private Byte isd_En = 0;
        private Byte isd_Brake_En = 0;
        private Byte isd_Brake_Mode = 0;
        private Byte isd_StatTime = 0;
        private Byte isd_RevBrakeSpeed = 0;
        private Byte isd_BrakeTime = 0;
        //Other Configuration
        private Byte other_SpdCtrlMd = 0;
        private Byte other_PwmOffMode = 0;
        private Byte other_PwmOffThr = 0;
        private Byte other_FgRd = 0;
        private Byte other_FgSet = 0;
        private Byte other_FgMul = 0;
        private Byte other_FgDiv = 0;
        private Byte other_PwmOnMax = 0;
        private Byte other_PwmRevEn = 0;
        //Protection Configuration
        private Byte pt_FaultRevTimes = 0;
        private Byte pt_Lock0 = 0;
        private Byte pt_Lock1 = 0;
        private Byte pt_Lock2 = 0;
        private Byte pt_Lock3 = 0;
        private Byte pt_LossPhaseEn = 0;
        private Byte pt_LockSetMode = 0;
        private UInt16 pt_LockFlux = 0;
        private UInt16 pt_LockMinSpeed = 0;
        private UInt16 pt_LocMaxSpeed = 0;
        private Byte pt_LockCoeffSet = 0;
        private float pt_LpLowCurrent = 0;
        private float pt_LpNorhCurrent = 0;
        /// <summary>
        /// Exposed through m_byVolatageRevTime, whose property sits among the align properties, and
        /// stored in the file as PtCfgFaultVolRestorTime.
        /// </summary>
        private Byte pt_FaultVolRestorTime = 0;

        //User Information
        private Byte UserInfo_SlpEn = 0;
        private Byte UserInfo_PUEn = 0;
        /// <summary>
        /// The three UserInfo strings are stored verbatim, with no numeric parsing. Like
        /// foc_SampleTime, they are null until a load and empty when their element is absent.
        /// </summary>
        private string UserInfo_SlvID;
        private string UserInfo_UID1;
        private string UserInfo_SpdCtrl;//SpeedSetting
        private Byte UserInfo_SpiDebug = 0;
        private Byte UserInfo_Dir = 0;
        private Byte UserInfo_FDS0 = 0;
        private Byte UserInfo_FDS1 = 0;
        //SPC Configuration
        private Byte spc_adc_ref_voltage = 0;
        private Byte spc_pi_sat_en = 0;
        private Byte spc_cp_cksel = 0;
        private Byte spc_isd_drv_m = 0;
        private Byte spc_close_loop_dis = 0;
        private Byte spc_outpu_fixed = 0;
        private Byte spc_omega_fixed = 0;
        private Byte spc_open_loop_dis = 0;
        private Byte spc_cuov_dis = 0;
        private Byte spc_uvol_dis = 0;
        private Byte spc_ovol_dis = 0;
        private Byte spc_tsd_dis = 0;
        private Byte spc_wk_bt_en = 0;
        //Start Set
        private Byte start_OnOffEn = 0;
        private Byte startOn_Off_duty = 0;
        private Byte startOn_Off_duration_time = 0;
        /// <summary>
        /// Loaded from and saved to the TotalSetCnt element as a UInt16, so a count above 65535 in
        /// the file wraps on load.
        /// </summary>
        private UInt16 startOn_Off_totalCnt = 0;
        private UInt16 startOn_Off_executeCnt = 0;
        private UInt16 startOn_Off_failCnt = 0;
        //Stop Set
        private Byte stop_duty = 0;
        private Byte stop_duration_time = 0;

        //system resource
        private Byte logEn = 0;
        /// <summary>
        /// Path of the last file given to LoadConfig, set only once the XML has parsed, or to
        /// SaveConfig, set before the save is attempted.
        /// </summary>
        private string configFile;
        /// <summary>
        /// These three settings have no element in the XML file. Only the constructor and their
        /// properties set them.
        /// </summary>
        private Int32 mapMode;
        private UInt32 cpiMode;
        private UInt32 mouseId;

        /// <summary>
        /// Captured once in the constructor through the mainWindow property.
        /// </summary>
        private MainWindow mainWnd;

        //Constructor
        public FileScriptParser()
        {
           // Needs a running WPF Application: Application.Current is null without one, and then
           // reading MainWindow throws. The cast throws InvalidCastException if the main window is
           // of another type.
           mainWindow = (MainWindow)Application.Current.MainWindow;
           // Starting values for the settings that live outside the XML file. LoadConfig and
           // SaveConfig never change them.
           m_MapMode = 1;
           m_CPIMode = 1;
           m_MouseID = 0;
                
           logEn = 0;
        }
       //XML Formate Read:
       public float ReadXMLFloatValue(XmlElement root)
        {
            // Returned unchanged when the element is missing, so an absent float setting loads as
            // 0.
            float fRetVal = 0;
            
            if (root != null)
            {
                fRetVal = (float)Convert.ToDouble(root.InnerText);
            }
            return fRetVal;
        }
        public Byte ReadXMLByteValue(XmlElement root)
        {
            Byte byTemp = 0;
            // Stays 0 when the element is missing, so the cast below yields 0.
            Int32 iRetVal = 0;
            if (root != null)
            {
                // Goes through strToInt. Empty text gives 0, while text that is not a whole
                // number, such as "1.5", throws and ends the whole LoadConfig.
                iRetVal = strToInt(root.InnerText);

            }
            // In the default unchecked context the cast keeps only the low 8 bits, with no error:
            // "300" becomes 44 (300 - 256), and "-1" becomes 255.
            byTemp = (Byte)iRetVal;

            return byTemp;
        }

        public UInt16 ReadXMLWordValue(XmlElement root)
        {
            UInt16 wRetVal = 0;
            // Stays 0 when the element is missing.
            int iRetVal = 0;
            if (root != null)
            {
                // Same parsing as the Byte reader: empty text gives 0, and non-integer text
                // throws.
                iRetVal = strToInt(root.InnerText);
            }
            // The cast keeps the low 16 bits: "70000" becomes 4464 (70000 - 65536), and "-1"
            // becomes 65535.
            wRetVal = (UInt16)iRetVal;
            return wRetVal;
        }
        
        

        public string ReadXMLStringValue(XmlElement root)
        {
            // A missing element gives an empty string, never null, so a string loaded through here
            // is non-null after LoadConfig.
            string strRetVal = "";

            if (root != null)
            {
                // InnerText joins the text of all descendants, so an element that wraps child
                // elements yields their combined text.
                strRetVal = root.InnerText;
            }
            return strRetVal;
        }
        //Motor Parameters
        public Byte m_byPolePairs
        {
            get { return motor_polepairs; }
            set { motor_polepairs = value; }
        }

        /// <summary>
        /// Read from MotorParamRS by ReadXMLFloatValue and written back by WriteXMLFloatValue, so
        /// its file text follows the current culture's number format.
        /// </summary>
        public float m_fRS
        {
            get { return motor_Rs; }
            set { motor_Rs = value; }
        }


        public float m_fLQ
        {
            get { return motor_Lq; }
            set { motor_Lq = value; }
        }

        public float m_fKe
        {
            get { return motor_Ke; }
            set { motor_Ke = value; }
        }

        /// <summary>
        /// Stored as MotorParamHwRSHunt, a float, unlike the Byte hardware gain stored beside it.
        /// </summary>
        public float m_fHwRSHunt
        {
            get { return motor_HwRsHunt; }
            set { motor_HwRsHunt = value; }
        }

        public Byte m_byHwAmpGain
        {
            get { return motor_HwAmpGain; }
            set { motor_HwAmpGain = value; }
        }

        public Byte m_byHwAdcRef
        {
            get { return motor_HwAdcRef; }
            set { motor_HwAdcRef = value; }
        }
        //FOC Parameters
        public Byte m_byFreqBase
        {
            get { return foc_FreqBase; }
            set { foc_FreqBase = value; }
        }
        public Byte m_bySvpwm
        {
            get { return foc_Svpwm; }
            set { foc_Svpwm = value; }
        }
        public Byte m_byDeadtimeEn
        {
            get { return foc_DeadtimeEn; }
            set { foc_DeadtimeEn = value; }
        }
        public Byte m_byEbwMode
        {
            get { return foc_EbwMode; }
            set { foc_EbwMode = value; }
        }
        /// <summary>
        /// UInt16, stored as FocParamEbw. It is read and written as plain decimal text.
        /// </summary>
        public UInt16 m_wEbw
        {
            get { return foc_Ebw; }
            set { foc_Ebw = value; }
        }
        public Byte m_byEkNum
        {
            get { return foc_Ek; }
            set { foc_Ek = value; }
        }
        public float m_fAtoBw
        {
            get { return foc_ATOBw; }
            set { foc_ATOBw = value; }
        }
        public Byte m_bySpdBw
        {
            get { return foc_SpdBw; }
            set { foc_SpdBw = value; }
        }
        public Byte m_byLeadAngleSet
        {
            get { return foc_LeadAngleSet; }
            set { foc_LeadAngleSet = value; }
        }
        /// <summary>
        /// Passed through as text both ways; no code here checks that it holds a number.
        /// </summary>
        public string m_strSampleTime
        {
            get { return foc_SampleTime; }
            set { foc_SampleTime = value; }
        }
        //Align Configuration
        public Byte m_byVolatageRevTime
        {
            // Although listed with the align properties, this reads and writes
            // pt_FaultVolRestorTime, which the file stores as PtCfgFaultVolRestorTime in the
            // protection group.
            get { return pt_FaultVolRestorTime; }
            set { pt_FaultVolRestorTime = value; }
        }
        public Byte m_byIPDEn
        {
            get { return algin_IPDEn; }
            set { algin_IPDEn = value; }
        }
        public Byte m_byIPDCurrentSet
        {
            get { return align_IPDCurrentSet; }
            set { align_IPDCurrentSet = value; }
        }
        public Byte m_byIPDTestEn
        {
            get { return align_IPDTestEn; }
            set { align_IPDTestEn = value; }
        }
        public UInt16 m_wIPDAlignAngle
        {
            get { return align_IPDAlignAngele; }
            set { align_IPDAlignAngele = value; }
        }
        /// <summary>
        /// Backs align_VVFEn and is stored as AlignCfgAlignEn.
        /// </summary>
        public Byte m_byPreLocEn
        {
            get { return align_VVFEn; }
            set { align_VVFEn = value; }
        }
        /// <summary>
        /// Backs align_VVFTime and is stored as AlignCfgAlignTime.
        /// </summary>
        public Byte m_byPreLocTime
        {
            get { return align_VVFTime; }
            set { align_VVFTime = value; }
        }
        /// <summary>
        /// Backs align_VVFCurrent but is stored as AlignCfgAlignDuty.
        /// </summary>
        public Byte m_byPreLocCurrent
        {
            get { return align_VVFCurrent; }
            set { align_VVFCurrent = value; }
        }
        //Start Configuration
        public float m_fStartCurrent
        {
            get { return start_Current; }
            set { start_Current = value; }
        }
        public Byte m_byFocEfreqAccx
        {
            get { return start_FocEfreqAccx; }
            set { start_FocEfreqAccx = value; }
        }
        /// <summary>
        /// Stored as StartCfgDfreQMinx, a name that differs from the property name.
        /// </summary>
        public Byte m_byFocEfreqMinx
        {
            get { return start_FocEfreqMinx; }
            set { start_FocEfreqMinx = value; }
        }
        /// <summary>
        /// Stored as StartCfgDfreQHold.
        /// </summary>
        public Byte m_byFocEfreqHoldx
        {
            get { return start_FocEfreqHoldx; }
            set { start_FocEfreqHoldx = value; }
        }
        public Byte m_byCloSpeed
        {
            get { return start_FocEfreqCloSpeed; }
            set { start_FocEfreqCloSpeed = value; }
        }
        public Byte m_byStartDuty
        {
            get { return start_duty; }
            set { start_duty = value; }
        }
        public Byte m_byStartDutyInc
        {
            get { return start_dutyInc; }
            set { start_dutyInc = value; }
        }
        //Run Configuration
        public Byte m_byControlMode
        {
            get { return run_ctrl_mode; }
            set { run_ctrl_mode = value; }
        }
        public float m_fDqKp
        {
            get { return run_dqKp; }
            set { run_dqKp = value; }
        }
        public float m_fDqKi
        {
            get { return run_dqKi; }
            set { run_dqKi = value; }
        }
        public Byte m_byFocQMinx
        {
            get { return Run_FocQMinx; }
            set { Run_FocQMinx = value; }
        }
        /// <summary>
        /// Backs run_Ramp_Inc and is stored as RunCfgRampInc.
        /// </summary>
        public Byte m_byRamInc
        {
            get { return run_Ramp_Inc; }
            set { run_Ramp_Inc = value; }
        }
        public float m_fWKp
        {
            get { return run_Wkp; }
            set { run_Wkp = value; }
        }
        public float m_fWKi
        {
            get { return run_Wki; }
            set { run_Wki = value; }
        }
        public Byte m_byWoutMax
        {
            get { return run_WoutMax; }
            set { run_WoutMax = value; }
        }
        /// <summary>
        /// Duty limits are UInt16, read with the word reader, so file values wrap above 65535.
        /// </summary>
        public UInt16 m_wMinDuty
        {
            get { return run_MinDuty; }
            set { run_MinDuty = value; }
        }
        public UInt16 m_wMaxDuty
        {
            get { return run_MaxDuty; }
            set { run_MaxDuty = value; }
        }
        public UInt16 m_wMinSpeed
        {
            get { return run_MinSpeed; }
            set { run_MinSpeed = value; }
        }
        public UInt16 m_wMaxSpeed
        {
            get { return run_MaxSpeed; }
            set { run_MaxSpeed = value; }
        }
        public float m_fMinCurrent
        {
            get { return run_MinCur; }
            set { run_MinCur = value; }
        }
        public float m_fMaxCurrent
        {
            get { return run_MaxCur; }
            set { run_MaxCur = value; }
        }
        /// <summary>
        /// The wind current limits are floats, stored as RunCfgMinWindCurrent and
        /// RunCfgMaxWindCurrent.
        /// </summary>
        public float m_fMinWindCurrent
        {
            get { return run_MinWindCur; }
            set { run_MinWindCur = value; }
        }
        public float m_fMaxWindCurrent
        {
            get { return run_MaxWindCur; }
            set { run_MaxWindCur = value; }
        }
        public UInt16 m_wLimitSpeed
        {
            get { return run_LimitSpeed; }
            set { run_LimitSpeed = value; }
        }
        //Wind Configuration
        public Byte m_byIsdEn
        {
            get { return isd_En; }
            set { isd_En = value; }
        }
        public Byte m_byIsdBrakeEn
        {
            get { return isd_Brake_En; }
            set { isd_Brake_En = value; }
        }
        /// <summary>
        /// Stored as WindCfgIsdBkeMode; the two properties below use the same Bke spelling in their
        /// element names.
        /// </summary>
        public Byte m_byIsdBrakeMode
        {
            get { return isd_Brake_Mode; }
            set { isd_Brake_Mode = value; }
        }
        public Byte m_byIsdStaTime
        {
            get { return isd_StatTime; }
            set { isd_StatTime = value; }
        }
        public Byte m_byRevBrakeSpeed
        {
            get { return isd_RevBrakeSpeed; }
            set { isd_RevBrakeSpeed = value; }
        }
        public Byte m_byBrakeTime
        {
            get { return isd_BrakeTime; }
            set { isd_BrakeTime = value; }
        }
        //Other Configuration
        public Byte m_bySpdCtrlMd
        {
            get { return other_SpdCtrlMd; }
            set { other_SpdCtrlMd = value; }
        }

        public Byte m_byPwmOffMode
        {
            get { return other_PwmOffMode; }
            set { other_PwmOffMode = value; }
        }

        public Byte m_byPwmOffThr
        {
            get { return other_PwmOffThr; }
            set { other_PwmOffThr = value; }
        }

        public Byte m_byFgRd
        {
            get { return other_FgRd; }
            set { other_FgRd = value; }
        }

        public Byte m_byFgSet
        {
            get { return other_FgSet; }
            set { other_FgSet = value; }
        }

        public Byte m_byFgMul
        {
            get { return other_FgMul; }
            set { other_FgMul = value; }
        }
        public Byte m_byFgDiv
        {
            get { return other_FgDiv; }
            set { other_FgDiv = value; }
        }
        public Byte m_byPwmOnMax
        {
            get { return other_PwmOnMax; }
            set { other_PwmOnMax = value; }
        }
        /// <summary>
        /// Stored as OtherCfgRevEn.
        /// </summary>
        public Byte m_byPwmRevEn
        {
            get { return other_PwmRevEn; }
            set { other_PwmRevEn = value; }
        }
    //Protection Configuration
        public Byte byLock0
        {
            get { return pt_Lock0; }
            set { pt_Lock0 = value; }
        }
        public Byte byLock1
        {
            get { return pt_Lock1; }
            set { pt_Lock1 = value; }
        }
        public Byte byLock2
        {
            get { return pt_Lock2; }
            set { pt_Lock2 = value; }
        }
        public Byte byLock3
        {
            get { return pt_Lock3; }
            set { pt_Lock3 = value; }
        }
        public Byte byLossPhaseEn
        {
            get { return pt_LossPhaseEn; }
            set { pt_LossPhaseEn = value; }
        }
        public Byte byLockSetMode
        {
            get { return pt_LockSetMode; }
            set { pt_LockSetMode = value; }
        }
        /// <summary>
        /// The lock flux and lock speed limits are UInt16, stored under PtCfgLockFlux,
        /// PtCfgLockMinSpeed and PtCfgLockMaxSpeed.
        /// </summary>
        public UInt16 wLockFlux
        {
            get { return pt_LockFlux; }
            set { pt_LockFlux = value; }
        }
        public UInt16 wLockMinSpeed
        {
            get { return pt_LockMinSpeed; }
            set { pt_LockMinSpeed = value; }
        }
        /// <summary>
        /// Backs pt_LocMaxSpeed, but the element name is PtCfgLockMaxSpeed.
        /// </summary>
        public UInt16 wLocMaxSpeed
        {
            get { return pt_LocMaxSpeed; }
            set { pt_LocMaxSpeed = value; }
        }
        public Byte m_byLockCoeffSet
        {
            get { return pt_LockCoeffSet; }
            set { pt_LockCoeffSet = value; }
        }
        public float fLpLowCurrent
        {
            get { return pt_LpLowCurrent; }
            set { pt_LpLowCurrent = value; }
        }
        public float fLpNorhCurrent
        {
            get { return pt_LpNorhCurrent; }
            set { pt_LpNorhCurrent = value; }
        }
        /// <summary>
        /// Backs pt_FaultRevTimes and is stored as PtCfgFaultRevTimes.
        /// </summary>
        public Byte byFaultRecovTimes
        {
            get { return pt_FaultRevTimes; }
            set { pt_FaultRevTimes = value; }
        }
        //User Information
        public Byte m_bySlpEn
        {
            get { return UserInfo_SlpEn; }
            set { UserInfo_SlpEn = value; }
        }
        /// <summary>
        /// Stored as UserInfoCfgPUEn.
        /// </summary>
        public Byte m_byPullUpEn
        {
            get { return UserInfo_PUEn; }
            set { UserInfo_PUEn = value; }
        }
        /// <summary>
        /// Slave ID, UID1 and speed-control settings are kept as text and written back exactly as
        /// held.
        /// </summary>
        public string m_strSlaveId
        {
            get { return UserInfo_SlvID; }
            set { UserInfo_SlvID = value; }
        }
        public string m_strUID1
        {
            get { return UserInfo_UID1; }
            set { UserInfo_UID1 = value; }
        }
        public string m_strSpdCtrl
        {
            get { return UserInfo_SpdCtrl; }
            set { UserInfo_SpdCtrl = value; }
        }
        public Byte m_bySpiDebug
        {
            get { return UserInfo_SpiDebug; }
            set { UserInfo_SpiDebug = value; }
        }
        /// <summary>
        /// Stored as UserInfoMotorDir, without the Cfg part that most UserInfo elements carry.
        /// </summary>
        public Byte m_byMotorDir
        {
            get { return UserInfo_Dir; }
            set { UserInfo_Dir = value; }
        }
        public Byte m_byFDS0
        {
            get { return UserInfo_FDS0; }
            set { UserInfo_FDS0 = value; }
        }
        public Byte m_byFDS1
        {
            get { return UserInfo_FDS1; }
            set { UserInfo_FDS1 = value; }
        }
        //SPC Configuration
        public Byte m_byAdcRefVoltage
        {
            get { return spc_adc_ref_voltage; }
            set { spc_adc_ref_voltage = value; }
        }
        public Byte m_bySpcPiSatEn
        {
            get { return spc_pi_sat_en; }
            set { spc_pi_sat_en = value; }
        }
        public Byte m_bySpcCpCkSel
        {
            get { return spc_cp_cksel; }
            set { spc_cp_cksel = value; }
        }
        public Byte m_byIsdDrvM
        {
            get { return spc_isd_drv_m; }
            set { spc_isd_drv_m = value; }
        }
        public Byte m_byCloseLoopDis
        {
            get { return spc_close_loop_dis; }
            set { spc_close_loop_dis = value; }
        }
        public Byte m_byOutpuFixed
        {
            get { return spc_outpu_fixed; }
            set { spc_outpu_fixed = value; }
        }
        public Byte m_byOmegaFixed
        {
            get { return spc_omega_fixed; }
            set { spc_omega_fixed = value; }
        }
        public Byte m_byOpenLoopDis
        {
            get { return spc_open_loop_dis; }
            set { spc_open_loop_dis = value; }
        }
        public Byte m_byCuovDis
        {
            get { return spc_cuov_dis; }
            set { spc_cuov_dis = value; }
        }
        public Byte m_byUvolDis
        {
            get { return spc_uvol_dis; }
            set { spc_uvol_dis = value; }
        }
        public Byte m_byOvolDis
        {
            get { return spc_ovol_dis; }
            set { spc_ovol_dis = value; }
        }
        public Byte m_byTsdDis
        {
            get { return spc_tsd_dis; }
            set { spc_tsd_dis = value; }
        }
        public Byte m_byWkBtEn
        {
            get { return spc_wk_bt_en; }
            set { spc_wk_bt_en = value; }
        }
        //Start Set
        public Byte m_byOnoffTestEn
        {
            get { return start_OnOffEn; }
            set { start_OnOffEn = value; }
        }
        /// <summary>
        /// Stored as StartOnoffDuty.
        /// </summary>
        public Byte m_byStartOnOffDuty
        {
            get { return startOn_Off_duty; }
            set { startOn_Off_duty = value; }
        }
        /// <summary>
        /// Stored as StartDurationTime; the stop pair below uses StopDuty and StopDurationTime.
        /// </summary>
        public Byte m_byStartDurationTime
        {
            get { return startOn_Off_duration_time; }
            set { startOn_Off_duration_time = value; }
        }
        //Stop Set
        public Byte m_byStopDuty
        {
            get { return stop_duty; }
            set { stop_duty = value; }
        }
        public Byte m_byStopDurationTime
        {
            get { return stop_duration_time; }
            set { stop_duration_time = value; }
        }
        
        /// <summary>
        /// Stored as TotalSetCnt.
        /// </summary>
        public UInt16 m_wTotalCnt
        {
            get { return startOn_Off_totalCnt; }
            set { startOn_Off_totalCnt = value; }
        }
        public UInt16 m_wExecutedCnt
        {
            get { return startOn_Off_executeCnt; }
            set { startOn_Off_executeCnt = value; }
        }
        public UInt16 m_wFailCnt
        {
            get { return startOn_Off_failCnt; }
            set { startOn_Off_failCnt = value; }
        }


        /// <summary>
        /// Stored as LogEn, the last element both methods handle.
        /// </summary>
        public Byte m_byLogEn
        {
            get { return logEn; }
            set { logEn = value; }
        }
        /// <summary>
        /// Set by LoadConfig after the XML parses and by SaveConfig before saving. SaveConfig then
        /// saves to this path.
        /// </summary>
        public string m_ConfigFile
        {
            get { return configFile; }
            set { configFile = value; }
        }
        /// <summary>
        /// Returns 0 when every element was read, and 1 if the file could not be parsed or any
        /// value failed to convert.
        /// </summary>
        public int LoadConfig(string strConfigFile)
        {
            int iRet = 0;
            // A new document on each call, so nothing from an earlier load carries over.
            XmlDocument doc = new XmlDocument();

            try
            {
                // Throws on a missing file or malformed XML. The catch below handles it, before
                // any field has changed.
                doc.Load(strConfigFile);
                // Recorded only after the file parsed, so a failed parse keeps the previous path.
                m_ConfigFile = strConfigFile;

                // Each lookup uses an absolute path under UserConfig. A missing element gives
                // null, and the null cast passes through to the helper's default. A file whose
                // root has another name therefore loads every value as 0 or an empty string and
                // still returns 0.
                m_byPolePairs = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamPolePairs"));
      
                m_fRS = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamRS"));
          
                m_fLQ = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamLQ"));
          
                m_fKe = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamKe"));
           
                // Float elements with empty text throw here, where integer elements with empty
                // text quietly read as 0.
                m_fHwRSHunt = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamHwRSHunt"));
                m_byHwAmpGain = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/MotorParamHwAmpGain"));

                m_byFreqBase = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamFreqBase"));

                m_bySvpwm = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamSvpwm"));

                m_byDeadtimeEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamDeadTimeEn"));

                m_wEbw = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamEbw"));

                m_fAtoBw = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamAtoBw"));
                m_bySpdBw = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamSpdBw"));
                m_byEbwMode = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamEbwMode"));
          
                m_byEkNum = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamEKNum"));

                // The only FOC value read as text.
                m_strSampleTime = ReadXMLStringValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamSampleTime"));
                m_byLeadAngleSet = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/FocParamLeadAngleSet"));

                m_byIPDEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgIpdEn"));
           
                m_byIPDCurrentSet = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgIpdCurSet"));

                m_byIPDTestEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgIpdTestEn"));

                // Word-sized value; the element name uses IPDAlignAngle, while the field spells it
                // Angele.
                m_wIPDAlignAngle = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgIPDAlignAngle"));

                m_byPreLocEn= ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgAlignEn"));
                m_byPreLocTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgAlignTime"));
                m_byPreLocCurrent = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/AlignCfgAlignDuty"));

                // The start group begins here; several of its element names differ from their
                // property names, so match them against SaveConfig when adding a setting.
                m_fStartCurrent = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgStartCurrent"));
           
                m_byFocEfreqAccx = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgFocAccx"));
           
                m_byFocEfreqMinx = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgDfreQMinx"));
         
                m_byFocEfreqHoldx = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgDfreQHold"));

                m_byCloSpeed = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgCloseSpeed"));

                m_byStartDuty = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgStartDuty"));

                m_byStartDutyInc = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartCfgStartDutyInc"));

                m_byControlMode = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgCtrlMode"));

                m_fDqKp = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgDqKp"));
                m_fDqKi = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgDqKi"));
                m_byRamInc = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgRampInc"));
                m_fWKp= ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgWkp"));
                m_fWKi = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgWki"));
                m_byWoutMax = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgWoutMax"));
                m_wMinDuty = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMinDuty"));
                m_wMaxDuty = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMaxDuty"));

                m_fMinCurrent= ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMinCurrent"));
                m_fMaxCurrent= ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMaxCurrent"));
                m_wMinSpeed = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMinSpeed"));
                m_wMaxSpeed = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMaxSpeed"));

                m_fMinWindCurrent = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMinWindCurrent"));
                m_fMaxWindCurrent = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgMaxWindCurrent"));

                // Assignments run in file-independent order. If one throws, every field assigned
                // above keeps its new value and every field below keeps its old one.
                m_wLimitSpeed = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/RunCfgLimitSpeed"));
                m_byIsdEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgIsdEn"));

                m_byIsdBrakeEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgIsdBrakeEn"));

                m_byIsdBrakeMode = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgIsdBkeMode"));

                m_byIsdStaTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgIsdStaTime"));

                m_byRevBrakeSpeed = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgRevBkeSpeed"));

                m_byBrakeTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/WindCfgBkeTime"));

                m_bySpdCtrlMd = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgSpdCtrlMD"));

                m_byPwmOffMode = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgPwmOffMode"));

                m_byPwmOffThr = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgPwmOffThr"));
                m_byFgRd = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgFGRD"));
                m_byFgSet = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgFGSet"));
                m_byFgMul = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgFGMul"));
                m_byFgDiv = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgFGDiv"));

                m_byPwmOnMax = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgPwmOnMax"));
                m_byPwmRevEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/OtherCfgRevEn"));

                // Protection group. byFaultRecovTimes and the lock properties have no m_ prefix,
                // unlike most other properties.
                byFaultRecovTimes = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgFaultRevTimes"));
                byLock0 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLock0"));
                byLock1 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLock1"));
                byLock2 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLock2"));
                byLock3 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLock3"));
                byLossPhaseEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLossPhaseEn"));
                byLockSetMode = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLockSetMode"));
                wLockFlux = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLockFlux"));
                wLockMinSpeed = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLockMinSpeed"));
                wLocMaxSpeed = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLockMaxSpeed"));
                m_byLockCoeffSet = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLockCoeffSet"));
                fLpLowCurrent = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLPLowCur"));
                fLpNorhCurrent = ReadXMLFloatValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgLPNorhCur"));
                // Loaded here with the protection values, matching the PtCfg element name rather
                // than where its property is declared.
                m_byVolatageRevTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/PtCfgFaultVolRestorTime"));

                m_bySlpEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgSlpEn"));
                m_byPullUpEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgPUEn"));
                // Strings use the string reader, so an absent element becomes an empty string
                // rather than failing.
                m_strSlaveId = ReadXMLStringValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgSlvID"));
                m_strUID1 = ReadXMLStringValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgUID1"));
                m_strSpdCtrl = ReadXMLStringValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgSpdCtrl"));
                m_bySpiDebug = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoSpiDebug"));
                m_byMotorDir = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoMotorDir"));
                m_byFDS0 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgFDS0"));
                m_byFDS1 = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/UserInfoCfgFDS1"));

                m_byAdcRefVoltage = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcAdcRefVol"));
                m_bySpcPiSatEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcPiSatEn"));
                m_bySpcCpCkSel = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcCpCkSel"));
                m_byIsdDrvM = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcIsdDrvM"));
                m_byCloseLoopDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcCloseLoopDis"));
                m_byOutpuFixed = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcOutpuFixed"));
                m_byOmegaFixed = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcOmegaFixed"));
                m_byOpenLoopDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcOpenLoopDis"));
                m_byCuovDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcCuovDis"));
                m_byUvolDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcUvolDis"));
                m_byOvolDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcOvolDis"));
                m_byTsdDis = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcTsdDis"));
                m_byWkBtEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/SpcWkBtEn"));

                m_byOnoffTestEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartOnoffEn"));
                m_byStartOnOffDuty = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartOnoffDuty"));
                m_byStartDurationTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StartDurationTime"));
                m_byStopDuty = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StopDuty"));
                m_byStopDurationTime = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/StopDurationTime"));
                // The only counter read from the file.
                m_wTotalCnt = ReadXMLWordValue((XmlElement)doc.SelectSingleNode("/UserConfig/TotalSetCnt"));
                // Last value read. A failure on any earlier line skips this one.
                m_byLogEn = ReadXMLByteValue((XmlElement)doc.SelectSingleNode("/UserConfig/LogEn"));
            }
            catch (Exception e)
            {
                // Writes the full exception text, including the stack trace, through LOG.Write.
                LOG.Write(e.ToString());
                // Modal: it blocks until OK is pressed. This method only reports the failure
                // through its return value; fields assigned before the exception keep their new
                // values.
                MessageBox.Show(e.Message + "App will load default config.", "Exception Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Callers tell a failed load from a successful one by this 1.
                iRet = 1;
            }
            return iRet;
        }

        /// <summary>
        /// Byte and UInt16 arguments widen to Int32 implicitly, so one writer serves both sizes.
        /// The new element is appended after the root's existing children, so file order follows
        /// call order.
        /// </summary>
        public void WriteXMLIntValue(XmlDocument doc, XmlElement root, string strKeyName,Int32 iValue)
        {
            XmlElement ele = doc.CreateElement(strKeyName);
    
            // Plain decimal digits, which strToInt reads back exactly for any value within the
            // Byte or UInt16 range.
            ele.InnerText =iValue.ToString();
            root.AppendChild(ele);
        }
        
        /// <summary>
        /// Writes the float's culture-dependent text, for example "0.25".
        /// </summary>
        public void WriteXMLFloatValue(XmlDocument doc, XmlElement root, string strKeyName, float fValue)
        {
            // The element is created by the target document so that it can be appended to its
            // root.
            XmlElement ele = doc.CreateElement(strKeyName);
            // The reader parses this text with the current culture, so a file read under another
            // culture may not give the same value.
            ele.InnerText = fValue.ToString();
            root.AppendChild(ele);
        }

        public void WriteXMLStringValue(XmlDocument doc, XmlElement root, string strKeyName, string strValue)
        {
            // The element is created by the target document so that it can be appended to its
            // root.
            XmlElement ele = doc.CreateElement(strKeyName);
            // Set as text, so characters such as < and & are escaped when saved, and reading
            // InnerText back gives the original string.
            ele.InnerText = strValue;
            root.AppendChild(ele);

        }
       
        

        /// <summary>
        /// Returns 0 after a successful save and 1 on any exception. Unlike LoadConfig, it shows no
        /// message box.
        /// </summary>
        public int SaveConfig(string strCfgFileName)
        {
            int iRet = 0;
            // A fresh document means the saved file holds only the elements written below.
            // Elements in an existing file that this method does not write are lost on overwrite.
            XmlDocument doc1 = new XmlDocument();
            try
            {
                XmlElement nod;
                // Updated before anything can fail, so even a failed save changes m_ConfigFile.
                m_ConfigFile = strCfgFileName;
                doc1.RemoveAll();
                //<<<<<<<<<<<<<<<<<<Write UserConfig.xml file>>>>>>>>>>>>>>>>>>>>
   
                nod = doc1.CreateElement("UserConfig");


                // The call order here sets the element order in the file. LoadConfig finds
                // elements by path, so order does not matter when reading.
                WriteXMLIntValue(doc1, nod, "MotorParamPolePairs", m_byPolePairs);

                WriteXMLFloatValue(doc1, nod, "MotorParamRS", m_fRS);

                WriteXMLFloatValue(doc1, nod, "MotorParamLQ", m_fLQ);

                WriteXMLFloatValue(doc1, nod, "MotorParamKe", m_fKe);

                WriteXMLFloatValue(doc1, nod, "MotorParamHwRSHunt", m_fHwRSHunt);

                WriteXMLIntValue(doc1, nod, "MotorParamHwAmpGain", m_byHwAmpGain);

                WriteXMLIntValue(doc1, nod, "FocParamFreqBase", m_byFreqBase);


                WriteXMLIntValue(doc1, nod, "FocParamSvpwm", m_bySvpwm);

                WriteXMLIntValue(doc1, nod, "FocParamDeadTimeEn", m_byDeadtimeEn);

                WriteXMLIntValue(doc1, nod, "FocParamEbw", m_wEbw);

                WriteXMLFloatValue(doc1, nod, "FocParamAtoBw", m_fAtoBw);

                WriteXMLIntValue(doc1, nod, "FocParamSpdBw", m_bySpdBw);

                WriteXMLIntValue(doc1, nod, "FocParamEbwMode", m_byEbwMode);

     
                WriteXMLIntValue(doc1, nod, "FocParamEKNum", m_byEkNum);

                // Written as text; a null string here is whatever the property held, as no default
                // is applied on save.
                WriteXMLStringValue(doc1, nod, "FocParamSampleTime", m_strSampleTime);
                WriteXMLIntValue(doc1, nod, "FocParamLeadAngleSet", m_byLeadAngleSet);

                
                WriteXMLIntValue(doc1, nod, "AlignCfgIpdEn", m_byIPDEn);
                WriteXMLIntValue(doc1, nod, "AlignCfgIpdCurSet", m_byIPDCurrentSet);

                WriteXMLIntValue(doc1, nod, "AlignCfgIpdTestEn", m_byIPDTestEn);

                WriteXMLIntValue(doc1, nod, "AlignCfgIPDAlignAngle", m_wIPDAlignAngle);
                 
                WriteXMLIntValue(doc1, nod, "AlignCfgAlignEn", m_byPreLocEn);

                WriteXMLIntValue(doc1, nod, "AlignCfgAlignTime", m_byPreLocTime);

                WriteXMLIntValue(doc1, nod, "AlignCfgAlignDuty",m_byPreLocCurrent);
                 

                WriteXMLFloatValue(doc1, nod, "StartCfgStartCurrent", m_fStartCurrent);
                 

                WriteXMLIntValue(doc1, nod, "StartCfgFocAccx", m_byFocEfreqAccx);

                WriteXMLIntValue(doc1, nod, "StartCfgDfreQMinx", m_byFocEfreqMinx);

                WriteXMLIntValue(doc1, nod, "StartCfgDfreQHold", m_byFocEfreqHoldx);

                WriteXMLIntValue(doc1, nod, "StartCfgCloseSpeed",m_byCloSpeed);

                WriteXMLIntValue(doc1, nod, "StartCfgStartDuty", m_byStartDuty);

                WriteXMLIntValue(doc1, nod, "StartCfgStartDutyInc",m_byStartDutyInc);

                WriteXMLIntValue(doc1, nod, "RunCfgCtrlMode", m_byControlMode);

                WriteXMLFloatValue(doc1, nod, "RunCfgDqKp", m_fDqKp);
                WriteXMLFloatValue(doc1, nod, "RunCfgDqKi", m_fDqKi);

                WriteXMLIntValue(doc1, nod, "RunCfgRampInc", m_byRamInc);

                WriteXMLFloatValue(doc1, nod, "RunCfgWkp", m_fWKp);

                WriteXMLFloatValue(doc1, nod, "RunCfgWki", m_fWKi);

                WriteXMLIntValue(doc1, nod, "RunCfgWoutMax", m_byWoutMax);

                WriteXMLIntValue(doc1, nod, "RunCfgMinDuty", m_wMinDuty);

                WriteXMLIntValue(doc1, nod, "RunCfgMaxDuty", m_wMaxDuty);

                WriteXMLFloatValue(doc1, nod, "RunCfgMinCurrent", m_fMinCurrent);

                WriteXMLFloatValue(doc1, nod, "RunCfgMaxCurrent", m_fMaxCurrent);

                WriteXMLIntValue(doc1, nod, "RunCfgMinSpeed", m_wMinSpeed);

                WriteXMLIntValue(doc1, nod, "RunCfgMaxSpeed", m_wMaxSpeed);

                WriteXMLFloatValue(doc1, nod, "RunCfgMinWindCurrent", m_fMinWindCurrent);

                WriteXMLFloatValue(doc1, nod, "RunCfgMaxWindCurrent", m_fMaxWindCurrent);

                WriteXMLIntValue(doc1, nod, "RunCfgLimitSpeed", m_wLimitSpeed);

                WriteXMLIntValue(doc1, nod, "WindCfgIsdEn", m_byIsdEn);

                WriteXMLIntValue(doc1, nod, "WindCfgIsdBrakeEn",m_byIsdBrakeEn);

                WriteXMLIntValue(doc1, nod, "WindCfgIsdBkeMode", m_byIsdBrakeMode);

                WriteXMLIntValue(doc1, nod, "WindCfgIsdStaTime", m_byIsdStaTime);

                WriteXMLIntValue(doc1, nod, "WindCfgRevBkeSpeed",m_byRevBrakeSpeed);

                WriteXMLIntValue(doc1, nod, "WindCfgBkeTime",m_byBrakeTime);


                WriteXMLIntValue(doc1, nod, "OtherCfgSpdCtrlMD", m_bySpdCtrlMd);
               
                WriteXMLIntValue(doc1, nod, "OtherCfgPwmOffMode", m_byPwmOffMode);

                WriteXMLIntValue(doc1, nod, "OtherCfgPwmOffThr",m_byPwmOffThr);
                WriteXMLIntValue(doc1, nod, "OtherCfgFGRD", m_byFgRd);


                WriteXMLIntValue(doc1, nod, "OtherCfgFGSet", m_byFgSet);

                WriteXMLIntValue(doc1, nod, "OtherCfgFGMul",m_byFgMul);

                WriteXMLIntValue(doc1, nod, "OtherCfgFGDiv",m_byFgDiv);

                WriteXMLIntValue(doc1, nod, "OtherCfgPwmOnMax", m_byPwmOnMax);

                WriteXMLIntValue(doc1, nod, "OtherCfgRevEn", m_byPwmRevEn);


                // Protection group; its element names must match the PtCfg paths in LoadConfig
                // exactly.
                WriteXMLIntValue(doc1, nod, "PtCfgFaultRevTimes", byFaultRecovTimes);
                WriteXMLIntValue(doc1, nod, "PtCfgLock0",byLock0);

                WriteXMLIntValue(doc1, nod, "PtCfgLock1", byLock1);

                WriteXMLIntValue(doc1, nod, "PtCfgLock2", byLock2);

                WriteXMLIntValue(doc1, nod, "PtCfgLock3",byLock3);

                WriteXMLIntValue(doc1, nod, "PtCfgLossPhaseEn", byLossPhaseEn);


                WriteXMLIntValue(doc1, nod, "PtCfgLockSetMode", byLockSetMode);
                WriteXMLIntValue(doc1, nod, "PtCfgLockFlux",wLockFlux);

                WriteXMLIntValue(doc1, nod, "PtCfgLockMinSpeed", wLockMinSpeed);

                WriteXMLIntValue(doc1, nod, "PtCfgLockMaxSpeed", wLocMaxSpeed);

                WriteXMLIntValue(doc1, nod, "PtCfgLockCoeffSet",m_byLockCoeffSet);

                WriteXMLFloatValue(doc1, nod, "PtCfgLPLowCur", fLpLowCurrent);

                WriteXMLFloatValue(doc1, nod, "PtCfgLPNorhCur", fLpNorhCurrent);

                // Written here with the protection values, to match where LoadConfig reads
                // PtCfgFaultVolRestorTime.
                WriteXMLIntValue(doc1, nod, "PtCfgFaultVolRestorTime",m_byVolatageRevTime);

                WriteXMLIntValue(doc1, nod, "UserInfoCfgSlpEn",m_bySlpEn);
                WriteXMLIntValue(doc1, nod, "UserInfoCfgPUEn", m_byPullUpEn);

                WriteXMLStringValue(doc1, nod, "UserInfoCfgSlvID", m_strSlaveId);

                WriteXMLStringValue(doc1, nod, "UserInfoCfgUID1", m_strUID1);

                WriteXMLStringValue(doc1, nod, "UserInfoCfgSpdCtrl", m_strSpdCtrl);

                WriteXMLIntValue(doc1, nod, "UserInfoSpiDebug", m_bySpiDebug);

                WriteXMLIntValue(doc1, nod, "UserInfoMotorDir",m_byMotorDir);

                WriteXMLIntValue(doc1, nod, "UserInfoCfgFDS0", m_byFDS0);

                WriteXMLIntValue(doc1, nod, "UserInfoCfgFDS1", m_byFDS1);

                WriteXMLIntValue(doc1, nod, "SpcAdcRefVol", m_byAdcRefVoltage);

                WriteXMLIntValue(doc1, nod, "SpcPiSatEn", m_bySpcPiSatEn);

                WriteXMLIntValue(doc1, nod, "SpcCpCkSel", m_bySpcCpCkSel);

                WriteXMLIntValue(doc1, nod, "SpcIsdDrvM", m_byIsdDrvM);

                WriteXMLIntValue(doc1, nod, "SpcCloseLoopDis", m_byCloseLoopDis);

                WriteXMLIntValue(doc1, nod, "SpcOutpuFixed", m_byOutpuFixed);

                WriteXMLIntValue(doc1, nod, "SpcOmegaFixed", m_byOmegaFixed);

                WriteXMLIntValue(doc1, nod, "SpcOpenLoopDis",m_byOpenLoopDis);

                WriteXMLIntValue(doc1, nod, "SpcCuovDis", m_byCuovDis);

                WriteXMLIntValue(doc1, nod, "SpcUvolDis", m_byUvolDis);

                WriteXMLIntValue(doc1, nod, "SpcOvolDis", m_byOvolDis);

                WriteXMLIntValue(doc1, nod, "SpcTsdDis", m_byTsdDis);

                WriteXMLIntValue(doc1, nod, "SpcWkBtEn", m_byWkBtEn);

                WriteXMLIntValue(doc1, nod, "StartOnoffEn", m_byOnoffTestEn);

                WriteXMLIntValue(doc1, nod, "StartOnoffDuty", m_byStartOnOffDuty);

                WriteXMLIntValue(doc1, nod, "StartDurationTime",m_byStartDurationTime);

                WriteXMLIntValue(doc1, nod, "StopDuty",m_byStopDuty);

                WriteXMLIntValue(doc1, nod, "StopDurationTime",m_byStopDurationTime);

                // The only counter written to the file.
                WriteXMLIntValue(doc1, nod, "TotalSetCnt", m_wTotalCnt);
                WriteXMLIntValue(doc1, nod, "LogEn", m_byLogEn);


                // The root is attached only after all children are added. It is the document's
                // single top-level element, which the /UserConfig paths in LoadConfig need.
                doc1.AppendChild(nod);
                // Overwrites any existing file at that path. Write failures, such as a denied
                // path, land in the catch below.
                doc1.Save(m_ConfigFile);
            }
            catch (Exception e)
            {
                // Full exception text goes through LOG.Write; the only other trace of the failure
                // is the return value.
                LOG.Write(e.ToString());
                iRet = 1;
            }
            return iRet;
        }
    
        /// <summary>
        /// Shared by the Byte and UInt16 readers; it returns a full int and leaves narrowing to
        /// them.
        /// </summary>
        public int strToInt(String strVal)
        {
             int iRet = 0;
             // Empty text is treated as 0 instead of letting int.Parse throw.
             if (strVal.Length <= 0) return 0;
            // int.Parse accepts surrounding whitespace and a leading sign, so " -7 " gives -7.
            // "1.5" or "0x10" throws FormatException, and "3000000000" throws OverflowException.
            // Either exception ends LoadConfig.
            iRet = int.Parse(strVal);
             return iRet;
        }
        /// <summary>
        /// Together with m_CPIMode and m_MouseID, set by the constructor and never saved to or
        /// loaded from the XML file.
        /// </summary>
        public Int32 m_MapMode
        {
            get { return mapMode; }
            set { mapMode = value; }
        }
        public UInt32 m_CPIMode
        {
            get { return cpiMode; }
            set { cpiMode = value; }
        }
        public UInt32 m_MouseID
        {
            get { return mouseId; }
            set { mouseId = value; }
        }
        /// <summary>
        /// Holds the window captured in the constructor; it is null only if the application had no
        /// main window at that time.
        /// </summary>
        public MainWindow mainWindow
        {
            get { return mainWnd; }
            set { mainWnd = value; }
        }


    }
}
