/*
 * Sets up the main window at startup and guards edits to the on/off test grid. Window_Loaded
 * drives startup in a fixed order: it builds the tree view and content, loads a saved or default
 * configuration into the controls, resets the download counters, wires a BackgroundWorker, and
 * sets m_isInitialized only after all of that. RunasUser counts the persisted RestartCount setting
 * down, so that from a count of 1 a non-admin start relaunches itself once and the next non-admin
 * start stops with a message. The grid handlers share the m_isDgv1ValueChangedEn flag and the
 * m_DgvOnoffDtOld snapshot taken in InitDataGridView, so an emptied cell can be rolled back to
 * that snapshot.
 */
using System;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Markup;
using System.ComponentModel;
using System.Threading;

namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns 0 when the process already has administrator rights and 1 otherwise; in the
        /// non-admin case the window is closed before returning, either after a message or after a
        /// relaunch request.
        /// </summary>
        private int RunasUser()
        {
            int result = 0;
            Thread.Sleep(80);
            if( DllDebuggerAPI2.IsUserAdminPrivilege() )
            {
              OutputDebugString("is admin");
              result = 0;

              // Resets the counter to 1, so a later non-admin start is again allowed one relaunch
              // attempt.
              Properties.Settings.Default.RestartCount = 1;
              Properties.Settings.Default.Save();
            }
            else
            {
              OutputDebugString("is not admin, runasu");
              bool breStart = true;
              // The counter is the only thing that stops endless relaunching: a relaunched
              // instance that is still not admin sees 0 here and falls into the message branch.
              breStart = Properties.Settings.Default.RestartCount > 0;
              if( !breStart )
              {
                  // Trace: starting with RestartCount 1, the first non-admin start decrements it
                  // to 0 and relaunches; if that instance is still not admin it lands here, sets
                  // the count back to 1 and shows the message.
                  Properties.Settings.Default.RestartCount = 1;
                  Properties.Settings.Default.Save();
                  MessageBox.Show("Administrator permission required!","Administrator permission required!");
                  this.Close();
              }
              else
              {
                  // The decrement is saved before the relaunch so the new process reads the
                  // reduced count.
                  Properties.Settings.Default.RestartCount -= 1;
                  Properties.Settings.Default.Save();
                  // The relaunch targets the executable of this same process.
                  string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

                  DllDebuggerAPI2.RunasUserW(null, null, path, path, true, true, false);
                  this.Close();
              }
              
              result = 1;
            }
        return result;
        }

        /// <summary>
        ///  Appends a message to the log file.
        /// </summary>
        /// <param name="text"></param>
        public void Log(string text)
        {
            // The path is resolved against the current working directory, not the executable's
            // folder, and the log folder must already exist or the StreamWriter constructor
            // throws.
            String filePath = System.Environment.CurrentDirectory + "\\log\\SInfo.log";
            // The second argument opens the file for appending, so each call adds one separator
            // block and never truncates earlier entries.
            StreamWriter sw = new StreamWriter(filePath, true);
            sw.WriteLine("------------------------");
            sw.WriteLine("Time:" + System.DateTime.Now.ToString());
            sw.WriteLine(text);
            sw.WriteLine("");
            sw.Close();
        }

        private void dgv_Onoff_CellValidating(object sender, System.Windows.Forms.DataGridViewCellValidatingEventArgs e)
        {
            // Clear the row error in case the user presses ESC.   
            dgv_Onoff.Rows[e.RowIndex].ErrorText = "";

            int newInteger;

            // Don't try to validate the 'new row' until finished  
            // editing since there
            // is not any point in validating its initial value.
            if (dgv_Onoff.Rows[e.RowIndex].IsNewRow) { return; }

            // Text that does not parse, an empty cell and negative numbers are all rejected: for
            // example "-3" and "abc" both cancel the edit and keep focus in the cell.
            if (!int.TryParse(e.FormattedValue.ToString(), out newInteger) || newInteger < 0)
            {
                e.Cancel = true;
                dgv_Onoff.Rows[e.RowIndex].ErrorText = "the value must be a non-negative integer";
            }
        }

        private void dgv_Onoff_MouseLeave(object sender, EventArgs e)
        {
            // Forces any pending edit into the cell value and re-arms the value-changed handler
            // that the empty-cell rollback switched off.
            dgv_Onoff.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.Commit);
            m_isDgv1ValueChangedEn = true;
        }

        private void dgv_Onoff_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // The flag is false while a rollback is in progress, so the DataSource swap below
            // cannot re-enter this branch and show the message again.
            if (!m_isDgv1ValueChangedEn) return;
            if (dgv_Onoff[e.ColumnIndex, e.RowIndex].FormattedValue.ToString() == "")
            {
                m_isDgv1ValueChangedEn = false;
                int rowIndex = e.RowIndex;
                int colIndex = e.ColumnIndex;
                // Indices are shown 1-based, so row index 0 and column index 2 are reported as
                // "row[1], Column[3]".
                string strErrMsg = System.String.Format("row[{0:d}], Column[{1:d}] can't be empty!", rowIndex+1, colIndex+1);
                MessageBox.Show(strErrMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Binds a copy of the snapshot rather than the snapshot itself, so later edits
                // cannot change the rollback source.
                dgv_Onoff.DataSource = m_DgvOnoffDtOld.Copy();
                // Puts the cursor back on the offending cell after the grid has been rebound.
                dgv_Onoff.CurrentCell = dgv_Onoff[colIndex, rowIndex];
            }
            else
            {
                if(m_isDgv1ValueChangedEn)
                CheckDgvOnoff1Valid();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            {
                /***************************************
                 * Init TreeView
                 **************************************/
                ShowTreeView();

                /************************************
                 * Init Content
                 ***********************************/
                ShowContent();

                /***********************************
                 * Init UI value
                 ***********************************/
                InitUIConfig();
                /**********************************
                 * Init All Display Content of 
                 * writing firmware.
                 **********************************/
                InitDownloadPage();
                /*********************************
                 * Front-end Initialize
                 ********************************/
                bw = new BackgroundWorker();
                bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CompleteWork);
                bw.WorkerReportsProgress = true;
                bw.WorkerSupportsCancellation = true;
                
                m_isInitialized = true;
            }
            
        }
        private void InitDataGridView()
        {
            // Columns are added by name only, so they take the default string type and the numeric
            // defaults below are stored as text.
            System.Data.DataTable table = new System.Data.DataTable();  
            table.Columns.Add("StartDuty(%)");  
            table.Columns.Add("StartTime(s)");  
            table.Columns.Add("StopDuty(%)");
            table.Columns.Add("StopTime(s)");
            table.Columns.Add("TargetSpeed(rpm/min)");
            table.Columns.Add("MinTime(s)");
            table.Columns.Add("MaxTime(s)");
            table.Columns.Add("TotalCnt");
            
            //添加行
            DataRow workrow = table.NewRow();
            workrow["StartDuty(%)"] = 100;
            workrow["StartTime(s)"] = 5;
            workrow["StopDuty(%)"] = 0;
            workrow["StopTime(s)"] = 10;
            workrow["TargetSpeed(rpm/min)"] = 1000;
            workrow["MinTime(s)"] = 0;
            workrow["MaxTime(s)"] = 5;
            workrow["TotalCnt"] = 1;
            table.Rows.Add(workrow);

            dgv_Onoff.DataSource = table;
            dgv_Onoff.BackgroundColor = System.Drawing.Color.White;
            dgv_Onoff.AllowUserToAddRows = false;
            dgv_Onoff.Columns["TargetSpeed(rpm/min)"].Width = 180;
            // This copy is the rollback source used by dgv_Onoff_CellValueChanged when a cell is
            // emptied.
            m_DgvOnoffDtOld = table.Copy();
            /********************
             * Result datagridview
            ********************/
            System.Data.DataTable table2 = new System.Data.DataTable();
            table2.Columns.Add("ExeCnt");
            table2.Columns.Add("PassCnt");
            table2.Columns.Add("FailCnt");
            //添加行
            DataRow workrow2 = table2.NewRow();
            workrow2["ExeCnt"] = 0;
            workrow2["PassCnt"] = 0;
            workrow2["FailCnt"] = 0;
            table2.Rows.Add(workrow2);
            dgv_Onoff2.DataSource = table2;
            dgv_Onoff2.BackgroundColor = System.Drawing.Color.White;
            dgv_Onoff2.AllowUserToAddRows = false;
            dgv_Onoff2.ReadOnly = true;
            // The result grid is read-only and disabled, so its counts change only through
            // UpdateDgvOnOff2.
            dgv_Onoff2.Enabled = false;

            /********************************
             * Format the header style
            ********************************/
            System.Windows.Forms.DataGridViewCellStyle dgvheaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            dgvheaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dgvheaderStyle.ForeColor = System.Drawing.Color.IndianRed;
            dgvheaderStyle.BackColor = System.Drawing.Color.Ivory;
            // One style instance is shared by every header of dgv_Onoff; the result grid keeps its
            // default headers.
            foreach (System.Windows.Forms.DataGridViewColumn column in dgv_Onoff.Columns)
            {
                column.HeaderCell.Style = dgvheaderStyle;
            }
        }

        /// <summary>
        /// Replaces the result grid's single row with the given counts; it relies on DataSource
        /// still being the DataTable built in InitDataGridView with the ExeCnt, PassCnt and FailCnt
        /// columns.
        /// </summary>
        private void UpdateDgvOnOff2(int exeCnt, int passCnt, int failCnt)
        {
            System.Data.DataTable table2 = (System.Data.DataTable)dgv_Onoff2.DataSource;
            // Clearing first keeps exactly one row, rather than adding a new row on every update.
            table2.Clear();
            DataRow workrow2 = table2.NewRow();
            workrow2["ExeCnt"] = exeCnt;
            workrow2["PassCnt"] = passCnt;
            workrow2["FailCnt"] = failCnt;
            table2.Rows.Add(workrow2);
            dgv_Onoff2.DataSource = table2;
        }

        private void InitOnOffChart(int index)
        {
            // Shows the bar chart in the chart's content control, whatever index is passed.
            myOnOffCtnCtrl.Content = m_OnOffBarChart;
        }

        private void InitTimeList()
        {
            double start = 0;
            // The axis runs one unit past the configured start duration.
            double stop = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration + 1;
            double step = m_ChartStep;
            m_TimeList.Clear();
            // Points run from 0 to stop inclusive: with byStartDuration 4 and a step of 0.5 this
            // gives 0, 0.5, … 5, eleven points. The step must be positive, or the loop never
            // reaches stop.
            for (double dtime = start; dtime <= stop;  dtime += step)
            {
                m_TimeList.Add(dtime);
                // Each time point gets a zero count added alongside it.
                m_CountList.Add(0);
            }
        }
        private bool InitDownloadPage()
        {
            textBox_TotalCnt.Text   = "0";
            textBox_PassedCnt.Text  = "0";
            textBox_FailedCnt.Text  = "0";
            checkBox_EnableWritingMode.IsChecked = false;
            // Passes the now-unchecked state, so the page starts in its non-writing layout.
            InitDownloadHShow(checkBox_EnableWritingMode.IsChecked.Value);
            return true;
        }

        /// <summary>
        /// Returns the result of LoadDefaultConfig whenever the defaults are used, and true when
        /// the saved configuration opened successfully.
        /// </summary>
        private bool InitUIConfig()
        {
            bool bRet = true;
            int retCode = 0;
            /*********************
             * Init parameters
            *********************/
            m_sMotorParamCfg = new ParamStructureDef();
            /*********************
             * Open default config
            *********************/
            string ConfigPath = Properties.Settings.Default.CurrentConfig;
            // An empty saved path means no configuration was remembered, so the defaults are
            // loaded instead.
            if( ConfigPath.Length > 0 )
            {
                retCode = OpenSpecifyConfig(ConfigPath);
                // Any nonzero code from OpenSpecifyConfig counts as failure; the defaults are
                // loaded and UpdateUserConfigToUI is skipped.
                if( retCode != 0 )
                {
                    bRet = LoadDefaultConfig();
                    return bRet;
                }
                /********************
                 * Update user config
                ********************/
                UpdateUserConfigToUI();
            }
            else
                bRet = LoadDefaultConfig();
            return bRet;
        }

        private bool ClearUIContent()
        {
            // Empties the item lists of the combo boxes so they can be filled again; selections
            // and other controls are untouched. Always returns true.
            comboBox_FanDaBeiShu.Items.Clear();

            comboBox_FreqBase.Items.Clear();
            comboBox_SVPWM.Items.Clear();
            comboBox_DeadTimeEn.Items.Clear();
            comboBox_EBWMode.Items.Clear();
            comboBox_EKNum.Items.Clear();

            comboBoxl_LeadAngleSet.Items.Clear();
            comboBox_IPDTestEn.Items.Clear();
            comboBox_PreLocationEn.Items.Clear();
            comboBox_PreLocTime.Items.Clear();
            comboBox_PreCurrent.Items.Clear();

            comboBox_FocDfreqMin.Items.Clear();
            comboBox_FocEfreqHold.Items.Clear();
            comboBox_CloSpeed.Items.Clear();
            /*********************
             * Debug tools page
            *********************/
            comboBox_StartDuty.Items.Clear();

            comboBox_StartDutyInc.Items.Clear();
            comboBox_ControlMode.Items.Clear();
            /********DebugOnOffPage**********/
            comboBox_WoutMax.Items.Clear();
            /**********************************/
            comboBox_ISDEn.Items.Clear();
            comboBox_ISDBrakeEn.Items.Clear();
            comboBox_ISDBrakeMode.Items.Clear();
            comboBox_ISDStaTime.Items.Clear();
            comboBox_RevBrakeSpeed.Items.Clear();
            comboBox_BrakeTime.Items.Clear();
            comboBox_SpdCtrlMD.Items.Clear();
            comboBox_PwmOffMode.Items.Clear();
            comboBox_FGRD.Items.Clear();
            comboBox_FGSet.Items.Clear();

            comboBox_FGMUL.Items.Clear();

            comboBox_FGDIV.Items.Clear();

            /**********************************/
            comboBox_PWMOnMAX.Items.Clear();
            comboBox_PWMRevEN.Items.Clear();

            comboBox_LockCoeffSet.Items.Clear();
            /********DebugContolPage**********/
            comboBox_VoltageRecovery.Items.Clear();
            comboBox_IPDEn.Items.Clear();

            comboBox_IPDCurrentSet.Items.Clear();

            comboBox_SlpEn.Items.Clear();
            comboBox_PullupEn.Items.Clear();
            comboBox_FaultRestoreTimes.Items.Clear();
            comboBox_ProtectLock0.Items.Clear();
            comboBox_ProtectLock1.Items.Clear();
            comboBox_ProtectLock2.Items.Clear();
            comboBox_ProtectLock3.Items.Clear();
            comboBox_LossPahaseEn.Items.Clear();
            comboBox_LocdSetMode.Items.Clear();
            comboBox_SpiDebug.Items.Clear();
            comboBox_MotorDir.Items.Clear();
            comboBox_FocDebug12.Items.Clear();
            comboBox_FocDebug34.Items.Clear();

            return true;
        }
        /// <summary>
        /// Computes 60 × base frequency / JiDuiShu in integer arithmetic, so the result is
        /// truncated: if GetFreqBase returns 1000 and JiDuiShu is 4, the result is 15000. A
        /// JiDuiShu of 0 throws DivideByZeroException.
        /// </summary>
        private uint GetSpeedBase(bool bUseUIParam)
        {
            uint uiSpeedBase = 0;
            UInt16 usFreqBase = 0;   //uesd for testing waveform only

            if (bUseUIParam)
            {
                /* If use UI parameters for calculating, go below codes. */
                byte byJiDuiShu = byte.Parse(textBox_JiDuiShu.Text); //FOC Mode
                // With nothing selected, SelectedIndex is -1, which this unchecked cast turns into
                // 255.
                byte byFreqBase = (byte)comboBox_FreqBase.SelectedIndex;

                usFreqBase = GetFreqBase(byFreqBase);
                uiSpeedBase = (uint)(60 * usFreqBase / byJiDuiShu);
            }
            else
            {
                /* If use internal parameters for calculating, go below codes. */
                usFreqBase = GetFreqBase(m_sMotorParamCfg.m_sFocParamCfg.byFreqBase);
                // This branch takes both inputs from m_sMotorParamCfg instead of the controls, so
                // it gives the speed base of the loaded configuration even while the UI holds
                // unsaved edits.
                uiSpeedBase = (uint)(60 * usFreqBase / m_sMotorParamCfg.m_sMotorParamHwCfg.byJiDuiShu);
            }
            return uiSpeedBase;
        }
    }
}
