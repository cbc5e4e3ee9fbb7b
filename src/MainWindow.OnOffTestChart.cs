/*
 * Runs a repeated on/off cycle test of a motor from the main window and records the results. The
 * Test button checks the settings grid and chart step, resets counters, lists and the bar chart,
 * and starts the timers; pressing it again stops speed control and the timers through
 * ExecuteStopOperation. DispatcherThread loops over the set number of cycles. In each cycle it
 * starts OnTimer and waits for m_bStartFlag to clear, then starts OffTimer and waits for
 * m_bStopFlag to clear, and posts UpdateCnt to the UI thread. The records in m_OnOffTestTotalList
 * and the time/count buckets in m_TimeList and m_CountList are written to Excel as three tables
 * and drawn as pass and fail bars. The page's text boxes check their values when they lose focus
 * and put back the loaded or default value on bad input.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Microsoft.Win32;
using NPOI.XSSF.UserModel.Helpers;
using System.Runtime.InteropServices;
using System.Threading;
using ZedGraph;
using System.IO;
using System.IO.Ports;
using System.Data;
using System.Text.RegularExpressions;
namespace EvlaRel
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region OnOff Test
        /// <summary>
        /// The button's caption picks the action: "Test" starts a run and any other caption stops
        /// one. On start, the order matters: settings are checked before any counter or chart is
        /// reset, and the timers start only after the flags are cleared.
        /// </summary>
        private void btn_OnOffTest_Page4_Click(object sender, RoutedEventArgs e)
        {
            if (btn_OnOffTest.Content.ToString() == "Test")
            {
                // With an empty path the user may still go on after answering Yes; the run then
                // has no save path.
                if (textBox_OnOffFilePath.Text == "")
                {
                    MessageBoxResult rst = MessageBox.Show("Excel文件保存路径为空，如果希望测试结束之后将数据保存到Excel中，请在页面下方设置路径。是否现在开始OnOff测试吗？点击[Yes]继续，点击[No]退出。", "Question",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (rst == MessageBoxResult.No)
                    {
                        return;
                    }
                }
                else
                {
                    string str1 = m_srcFilePath;
                    // The typed path is not reused; a new name is built from m_srcFilePath with a
                    // time stamp and a forced .xlsx extension, so each run gets its own workbook.
                    // For example, "D:\out\OnOff.xls" becomes "D:\out\OnOff_yyyyMMdd_HHmmss.xlsx"
                    // with the current time filled in.
                    str1 = string.Format("{0}\\{1}{2}.xlsx", System.IO.Path.GetDirectoryName(str1), System.IO.Path.GetFileNameWithoutExtension(str1), DateTime.Now.ToString("_yyyyMMdd_HHmmss"));
                    textBox_OnOffFilePath.Text = str1;
                }
                textBox_OnOffFilePath.ToolTip = textBox_OnOffFilePath.Text;
                // This turns off the grid's value-changed handling while the grid is checked and
                // possibly rebound; CheckDgvOnoff1Valid turns it back on before it returns.
                m_isDgv1ValueChangedEn = false;
                //start on/off test
                if (CheckDgvOnoff1Valid() != 0)
                {
                    // On a failed check the grid has already been reverted to the last accepted
                    // values, so nothing else needs undoing here.
                    return;
                }
                // Text that is not a number above 0 stops the start, before anything is locked; an
                // empty box falls back to a step of one second.
                if (!string.IsNullOrEmpty(textBox_OnoffChartStep.Text))
                {
                    if (!double.TryParse(textBox_OnoffChartStep.Text, out m_ChartStep) || m_ChartStep <= 0)
                    {
                        MessageBox.Show("invalid chart step, please input a number above 0.");
                        return;
                    }
                }
                else
                {
                    m_ChartStep = 1.0;
                }
                // The first speed command of the run is the start duty, and the executed, fail and
                // pass counters start again from zero.
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty;
                m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = 0;
                m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt = 0;
                m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt = 0;
                // These three lists feed the Excel tables and the bar chart, so they must be empty
                // before a new run adds to them.
                m_OnOffTestTotalList.Clear();
                m_TimeList.Clear();
                m_CountList.Clear();
                UpdateDgvOnOff2(0, 0, 0);
                InitTimeList();
                // Passing null for both lists clears the pass and fail bars left from the last
                // run.
                m_OnOffBarChart.UpdatePointPairList(null, null);
                // The x axis runs from 0 to the start duration plus 2; a start duration of 10
                // gives 0 to 12.
                m_OnOffBarChart.SetXAxisScale(0, (m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration + 2));
                // Axis labels span the detect window in steps of m_ChartStep; for example, min
                // 1.0, max 3.0 and step 0.5 give labels at 1.0, 1.5, 2.0, 2.5 and 3.0.
                m_OnOffBarChart.UpdateXAxisTextLables(m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime, m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime, m_ChartStep);

                // HandleOnoffDisplay gets false while a run is active; the stop and completion
                // paths pass true.
                HandleOnoffDisplay(false);
                // All three flags are cleared before the timers start, so the cycle loop does not
                // see a cancel or a phase flag left over from the last run.
                m_bStartFlag = false;
                m_bStopFlag = false;
                m_bCanceled = false;
                OnOffTimer.Interval = TimeSpan.FromMilliseconds(1);
                OnOffTimer.Start(); //on/off test timer start

                // This time is written as "Begin test time" in the Excel summary table.
                dtInitTime = DateTime.Now;
                OutputDebugString("OnOff test start------");
                readTimer.Interval = TimeSpan.FromMilliseconds(10);
                readTimer.IsEnabled = true;
                readTimer.Start();
                // Changing the caption makes the next click take the stop branch.
                btn_OnOffTest.Content = "Stop";
            }
            else //stop
            {
                // The stop type is set before ExecuteStopOperation runs, which sends speed 0 and
                // sets m_bCanceled.
                m_eBtnOptType = E_BtnOptType.eBtn_OPT_STOP;
                ExecuteStopOperation();
                OnOffTimer.Interval = TimeSpan.FromMilliseconds(1);
                btn_OnOffTest.Content = "Test";
            }
        }
        /// <summary>
        /// Reads row 0 of the grid's table, checks the eight columns in order, and stores each
        /// value in m_sOnOffTestCfg as it goes. Returns 0 on success, 1 on an exception, 2 on a
        /// format error and 3 on a range error. Values stored before a failing column stay in the
        /// config; for example, if column 2 is out of range, the start duty and start duration have
        /// already been updated. On failure the grid is rebound to a copy of m_DgvOnoffDtOld. On
        /// success that saved table takes the new values.
        /// </summary>
        private int CheckDgvOnoff1Valid()
        {
            int rst = 0;

            // Committing first puts any cell still being edited into the DataTable; otherwise the
            // last typed value would not be checked.
            dgv_Onoff.CommitEdit(System.Windows.Forms.DataGridViewDataErrorContexts.LeaveControl);
            DataTable dt = dgv_Onoff.DataSource as DataTable;
            // itemArr is a string array, so a cell that is not a string makes the CopyTo below
            // throw, and the catch reports that as result 1.
            string[] itemArr = new string[dt.Rows[0].ItemArray.Length];
            int i = 0;
            int intValue = 0;
            // The current cell is kept so focus can be put back on it after a failed check rebinds
            // the grid.
            int currentCol = dgv_Onoff.CurrentCell.ColumnIndex;
            int currentRow = dgv_Onoff.CurrentCell.RowIndex;
            Double dblValue = 0.0;
            bool isInputOk = false;
            try
            {
                dt.Rows[0].ItemArray.CopyTo(itemArr, 0);
                for (i = 0; i < itemArr.Length; i++)
                {
                    // The pattern check runs before any conversion, so text such as "abc" gives
                    // result 2 with a format message, not an exception.
                    isInputOk = CheckInputValid(itemArr[i].ToString());
                    if (!isInputOk)
                    {
                        MessageBox.Show("The input is not in the correct format!", "Error");
                        rst = 2;
                        break;
                    }
                    // Column positions are fixed: 0 start duty (0–100), 1 start duration (0–60), 2
                    // stop duty (0–100), 3 stop duration (0–120), 4 target speed, 5 min detect
                    // time, 6 max detect time, 7 total count.
                    switch (i)
                    {
                        case 0:
                            // The pattern accepts decimals, but Convert.ToInt32 throws on text
                            // such as "12.5", so a decimal in an integer column ends in the catch
                            // with result 1, not result 3.
                            intValue = Convert.ToInt32(itemArr[i]);
                            if (intValue < 0 || (intValue > 100))
                            {
                                rst = 3;
                                MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                                // This break only leaves the switch; the result check after the
                                // switch leaves the loop.
                                break;
                            }
                            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty = (byte)intValue;
                            break;
                        case 1:
                            intValue = Convert.ToInt32(itemArr[i]);
                            if (intValue < 0 || (intValue > 60))
                            {
                                rst = 3;
                                MessageBox.Show("invalid value, please input decimal integer between 0 and 60.");
                                break;
                            }
                            m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration = (byte)intValue;
                            break;
                        case 2:
                            intValue = Convert.ToInt32(itemArr[i]);
                            if (intValue < 0 || (intValue > 100))
                            {
                                rst = 3;
                                MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                                break;
                            }
                            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty = (byte)intValue;
                            break;
                        case 3:
                            intValue = Convert.ToInt32(itemArr[i]);
                            if (intValue < 0 || (intValue > 120))
                            {
                                rst = 3;
                                MessageBox.Show("invalid value, please input decimal integer between 0 and 120.");
                                break;
                            }
                            m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration = (byte)intValue;
                            break;
                        case 4:
                            dblValue = Convert.ToDouble(itemArr[i]);
                            // Rounds to two places, so 1234.567 is stored as 1234.57; the same is
                            // done for both detect times.
                            m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed = Math.Round(dblValue, 2);
                            break;
                        case 5:
                            dblValue = Convert.ToDouble(itemArr[i]);
                            m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime = Math.Round(dblValue, 2);
                            break;
                        case 6:
                            dblValue = Convert.ToDouble(itemArr[i]);
                            m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime = Math.Round(dblValue, 2);
                            break;
                        case 7:
                            intValue = Convert.ToInt32(itemArr[i]);
                            // The count is a ushort, so the limit is 65535.
                            if (intValue < 0 || (intValue > 65535))
                            {
                                rst = 3;
                                MessageBox.Show("invalid value, please input decimal integer between 0 and 65535.");
                                break;
                            }
                            m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt = (ushort)intValue;
                            break;
                        default:
                            break;
                    }
                    // Stopping at the first bad column means only one message is shown and i keeps
                    // that column's index.
                    if (rst != 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("The \"StartDuty\", \"StartTime\", \"StopDuty\", \"StopTime\", \"TotalCnt\" must be an integer!",
                                "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                rst = 1;
            }

            try
            {
                if (rst != 0)
                {
                    // A copy is bound so later edits in the grid cannot change the saved table
                    // that the next failure falls back to.
                    dgv_Onoff.DataSource = m_DgvOnoffDtOld.Copy();
                }
                else
                {
                    // On success each value is copied into the saved table's first row, which
                    // becomes the fallback for the next failed check.
                    DataRow drSrc = dt.Rows[0];
                    DataRow drNew = m_DgvOnoffDtOld.Rows[0];
                    for (i = 0; i < drSrc.Table.Columns.Count; i++)
                    {
                        drNew[i] = drSrc[i];
                    }
                }
                // i is below the item count only after an early stop: the success branch loops
                // over all columns and leaves i equal to the column count. For example, a failure
                // at column 3 of 8 leaves i at 3, so the current cell is restored.
                if (i < itemArr.Length)
                {
                    dgv_Onoff.CurrentCell = dgv_Onoff[currentCol, currentRow];
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show(ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                rst = 1;
            }
            // Turned back on on every path that reaches here, including failures.
            m_isDgv1ValueChangedEn = true;
            return rst;
        }



        /// <summary>
        /// Accepts an optional leading minus, one or more digits, an optional dot and more digits.
        /// "12", "-3", "1." and "0.25" match; "", ".5", " 5" and "1e3" do not.
        /// </summary>
        private bool CheckInputValid(string str)
        {
            Regex reg = new Regex(@"^[-]?\d+[.]?\d*$");
            if (!reg.IsMatch(str))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs without end on its own thread. Each pass reads the set count and runs that many
        /// cycles unless m_bFinishedTest or m_bCanceled is set. While either flag is set, every
        /// pass breaks at once and sleeps 100 ms, so the thread just polls until the flags change.
        /// </summary>
        public void DispatcherThread()
        {
            while (true)
            {
                int i = 0;

                // These markers make sure each timer is started only once per phase; each phase
                // clears the other phase's marker.
                byte byOnTimerStarted = 0;
                byte byOffTimerStarted = 0;

                // The count is read once per pass, so a change made during a run takes effect only
                // on the next pass.
                ushort wTotalCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;
                for (i = 0; i < wTotalCnt; i++)
                {
                    if (!(m_bFinishedTest || m_bCanceled))
                    {
                        OutputDebugString("begin onoff..\r\n");
                        // This loop spins without sleeping: it starts OnTimer once and leaves as
                        // soon as it reads m_bStartFlag as false, stopping OnTimer. The start
                        // handler and ExecuteStopOperation both clear that flag.
                        while (true)
                        {
                            // The executed count is 1-based, so the third cycle (i = 2) shows 3.
                            m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt = (ushort)(i + 1);
                            if (byOnTimerStarted == 0)
                            {
                                byOnTimerStarted = 1;
                                OnTimer.Start();
                                byOffTimerStarted = 0;
                            }
                            if (m_bStartFlag == false)
                            {
                                OnTimer.Stop();
                                break;
                            }
                        }
                        // A finish or cancel seen after the on phase skips the off phase and ends
                        // the cycles.
                        if (m_bFinishedTest || m_bCanceled)
                        {
                            break;
                        }
                        // This mirrors the on phase: OffTimer runs until m_bStopFlag reads false.
                        while (true)
                        {
                            if (byOffTimerStarted == 0)
                            {
                                byOffTimerStarted = 1;
                                OffTimer.Start();
                                byOnTimerStarted = 0;
                            }
                            if (m_bStopFlag == false)
                            {
                                OffTimer.Stop();
                                break;
                            }
                        }
                        // UpdateCnt touches controls, so it is posted to the text box's
                        // dispatcher; BeginInvoke returns without waiting for it.
                        textBox_DoneCnt.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(UpdateCnt));
                        Thread.Sleep(100);
                    }
                    else
                    {
                        break;
                    }
                }
                // i equals the count only when every cycle ran; a break leaves i at the cycle it
                // stopped on. With a count of 5, a cancel during the third cycle leaves i at 2, so
                // the test is not marked finished. A count of 0 marks it finished at once.
                if (wTotalCnt == i)
                {
                    m_bFinishedTest = true;
                    OutputDebugString("finished\r\n");
                }
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Stops a run: sends speed 0, turns off reading and background work, stops the timer,
        /// resets the buttons and sets the flags that make DispatcherThread leave its loops. Always
        /// returns true.
        /// </summary>
        private bool ExecuteStopOperation()
        {
            byte byVal = 0;
            m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = byVal;
            // m_bStopSpdCtrl is true only for the length of this one ExecuteDebugOperation call;
            // its result is not used.
            m_bStopSpdCtrl = true;
            int iRst = ExecuteDebugOperation();
            m_bStopSpdCtrl = false;
            DllDebuggerAPI._sReadThreadEn = 0;
            CancelBackWorker();
            timer.Stop();
            bool bEna = true;
            // The buttons depend on whether on/off testing is enabled. If it is, the on/off
            // display comes back and Debug stays off. If not, the Test button is turned off and
            // Debug and Stop are turned on.
            byVal = m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn;
            if (byVal == cst_Enable)
            {
                HandleOnoffDisplay(bEna);
                btnDebug.IsEnabled = !bEna;
            }
            else
            {
                btn_OnOffTest.IsEnabled = !bEna;
                btnDebug.IsEnabled = bEna;
                btnStop.IsEnabled = bEna;
            }
            // Setting m_bCanceled and clearing both phase flags last makes either spin loop in
            // DispatcherThread exit and the cycle loop stop.
            m_bCanceled = true;
            m_bStartFlag = false;
            m_bStopFlag = false;
            return true;
        }
        /// <summary>
        /// Runs on the UI thread after each cycle and shows the executed count. On the last cycle,
        /// or once the test is finished, it restores the display and sends the stop duty as the
        /// speed command.
        /// </summary>
        private void UpdateCnt()
        {
            ushort nCnt = m_sMotorParamCfg.m_sOnOffTestCfg.wExecutedCnt;
            // For example, with a total of 10, the end branch runs when the executed count reaches
            // 10; its ExecuteDebugOperation result is not used.
            if ((nCnt == m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt) || m_bFinishedTest)
            {
                bool bEna = true;
                HandleOnoffDisplay(bEna);
                btnDebug.IsEnabled = !bEna;
                m_sMotorParamCfg.m_sUserStatusInfoCfg.bySpdCtrl = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty;
                int ret = ExecuteDebugOperation();
            }
            textBox_DoneCnt.Text = nCnt.ToString();
        }
        private void checkBox_EnNewOnOffTest_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_EnNewOnOffTest.IsChecked == true)
            {
                // Clearing the other box raises its Unchecked handler, which writes cst_Disable,
                // so the enable value must be written after this line.
                checkBox_EnOnOff_Page4.IsChecked = false;
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Enable;
            }
            else
            {
                m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Disable;
            }
            // InitOnOffConfig gets the checked state, so it runs for both checking and unchecking.
            InitOnOffConfig(checkBox_EnNewOnOffTest.IsChecked == true);
        }

        /// <summary>
        /// Clearing the other box here does not run its Click handler, since Click comes from user
        /// input and not from setting IsChecked, so InitOnOffConfig is not called.
        /// </summary>
        private void checkBox_EnOnOff_Page4_Checked(object sender, RoutedEventArgs e)
        {
            checkBox_EnNewOnOffTest.IsChecked = false;

            // The Test button becomes usable only when m_bFindDev is set; Debug and Stop are
            // turned off either way.
            if (m_bFindDev)
            {
                btn_OnOffTest.IsEnabled = true;
            }
            btnDebug.IsEnabled = false;
            btnStop.IsEnabled = false;
            m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Enable;
            if (textBox_OnOffFilePath.Text == "")
            {
                // The format puts BaseDirectory directly in front of the folder name without
                // adding a separator. The path is used only when the box is empty, so a path the
                // user already chose is kept.
                string strPath = string.Format("{0:s}UserConfigFile\\OnOffTest.xlsx", AppDomain.CurrentDomain.BaseDirectory);
                textBox_OnOffFilePath.Text = strPath;
                textBox_OnOffFilePath.ToolTip = textBox_OnOffFilePath.Text;
                // m_srcFilePath is the base from which the start handler builds the time-stamped
                // file name.
                m_srcFilePath = textBox_OnOffFilePath.Text;
            }
        }

        /// <summary>
        /// Returns the buttons to their state without on/off testing and clears the enable setting.
        /// </summary>
        private void checkBox_EnOnOff_Page4_Unchecked(object sender, RoutedEventArgs e)
        {
            btn_OnOffTest.IsEnabled = false;
            btnDebug.IsEnabled = true;
            btnStop.IsEnabled = true;
            m_sMotorParamCfg.m_sOnOffTestCfg.byOnOffTestEn = cst_Disable;
        }

        /// <summary>
        /// Builds a one-row table with the current date and time, a fixed body text, the fail
        /// count, m_wFailRealCnt, the last fault code, its remark and a status. The status is
        /// "FAIL" when the fault code is nonzero and "/" otherwise. ExcelHelper writes the table to
        /// the named file and is disposed by the using block.
        /// </summary>
        public void SaveAsExcel(string strFileName)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Date");
            dt.Columns.Add("Time");
            dt.Columns.Add("Body");
            dt.Columns.Add("FailIdx");
            dt.Columns.Add("RealCnt");
            dt.Columns.Add("FaultCode");
            dt.Columns.Add("Status");
            dt.Columns.Add("Remark");
            DataRow dr;
            DateTime dtNow = DateTime.Now;
            int nVal = 0;
            dr = dt.NewRow();
            dr["Date"] = dtNow.ToString("yyyy/MM/dd");
            dr["Time"] = dtNow.ToString("HH:mm:ss");
            dr["Body"] = "FT8213";
            nVal = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
            dr["FailIdx"] = nVal;
            nVal = m_wFailRealCnt;
            dr["RealCnt"] = nVal;
            string str;
            dr["FaultCode"] = m_byOldFaultVal;
            if (m_byOldFaultVal != 0)
                dr["Status"] = "FAIL";
            else
                dr["Status"] = "/";
            dr["Remark"] = m_strFailRemark;
            // The debug text joins the fault code and remark; code 5 with remark "x" gives "5_x".
            str = m_byOldFaultVal.ToString() + "_" + m_strFailRemark;
            OutputDebugString(str);
            dt.Rows.Add(dr);

            using (ExcelHelper myExcelHelper = new ExcelHelper(strFileName))
            {
                myExcelHelper.DataTableToExcel(dt, 0, 1, "Sheet1", true, true);
            }
        }

        /// <summary>
        /// Writes three tables to one workbook: a one-row summary of settings and counts, one row
        /// per test record, and the time/count buckets. With a null name the tables are built but
        /// no file is written. Any exception is logged and shown, not thrown.
        /// </summary>
        private void SaveOnOffTestDataToExcel(string strFileName)
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                // Columns are added without a type, so they are string columns and each value is
                // stored as text.
                dt.Columns.Add("Begin test time");
                dt.Columns.Add("End test time");
                dt.Columns.Add("Target speed(rpm/min)");
                dt.Columns.Add("Min detect time(s)");
                dt.Columns.Add("Max detect time(s)");
                dt.Columns.Add("Total count");
                dt.Columns.Add("Pass count");
                dt.Columns.Add("Fail count");
                DataRow dr = dt.NewRow();
                dr[0] = dtInitTime;
                dr[1] = dtFinalTime;
                dr[2] = m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed;
                dr[3] = m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime;
                dr[4] = m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime;
                dr[5] = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;
                dr[6] = m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt;
                dr[7] = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt.Columns.Add("Index");
                dt.Columns.Add("Time interval(s)");
                dt.Columns.Add("Current speed(rpm/min)");
                dt.Columns.Add("Status");
                OutputDebugString("table2 begin:" + DateTime.Now);
                // Record indexes in the sheet start at 1.
                for (int i = 0; i < m_OnOffTestTotalList.Count; i++)
                {
                    ParamStructureDef.S_OnOffTestRecordCfg recForSaveExcelMs = m_OnOffTestTotalList[i];
                    dr = dt.NewRow();
                    dr["Index"] = i + 1;
                    dr["Time interval(s)"] = recForSaveExcelMs.dTimeInterval;
                    dr["Current speed(rpm/min)"] = recForSaveExcelMs.dCurSpeed;
                    dr["Status"] = recForSaveExcelMs.strStatus;
                    dt.Rows.Add(dr);
                }
                OutputDebugString("table2 end:" + DateTime.Now);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt.Columns.Add("Time(s)");
                dt.Columns.Add("Count");
                // m_TimeList and m_CountList are read at the same index, so both must have the
                // same length; a shorter count list throws, and the catch reports the error.
                for (int i = 0; i < m_TimeList.Count; i++)
                {
                    dr = dt.NewRow();
                    dr["Time(s)"] = m_TimeList[i];
                    dr["Count"] = m_CountList[i];
                    dt.Rows.Add(dr);
                }
                OutputDebugString("table3 end:" + DateTime.Now);
                ds.Tables.Add(dt);
                if (strFileName != null)
                {
                    using (ExcelHelper2 myExcelHelper2 = new ExcelHelper2(strFileName))
                    {
                        myExcelHelper2.DataSetToExcel(ds, null);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show(ex.ToString(), "ExcelHelper Exception");
            }
        }

        /// <summary>
        /// Writes the same summary and bucket tables, but only the newest record, then redraws only
        /// the newest bar. The record list and the time list must not be empty: index -1 throws,
        /// the catch shows the error, and the chart is not updated.
        /// </summary>
        private void SaveOnOffTestDataToExcel2(string strFileName, bool isAddBar, bool isClosed)
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt.Columns.Add("Begin test time");
                dt.Columns.Add("End test time");
                dt.Columns.Add("Target speed(rpm/min)");
                dt.Columns.Add("Min detect time(s)");
                dt.Columns.Add("Max detect time(s)");
                dt.Columns.Add("Total count");
                dt.Columns.Add("Pass count");
                dt.Columns.Add("Fail count");
                DataRow dr = dt.NewRow();
                dr[0] = dtInitTime;
                dr[1] = dtFinalTime;
                dr[2] = m_sMotorParamCfg.m_sOnOffTestCfg.dTgtSpeed;
                dr[3] = m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime;
                dr[4] = m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime;
                dr[5] = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt;
                dr[6] = m_sMotorParamCfg.m_sOnOffTestCfg.wPassCnt;
                dr[7] = m_sMotorParamCfg.m_sOnOffTestCfg.wFailCnt;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt.Columns.Add("Index");
                dt.Columns.Add("Time interval(s)");
                dt.Columns.Add("Current speed(rpm/min)");
                dt.Columns.Add("Status");
                // The index keeps the record's place in the full list, so with 40 records the row
                // shows 40.
                int i = m_OnOffTestTotalList.Count - 1;
                ParamStructureDef.S_OnOffTestRecordCfg recForSaveExcelMs = m_OnOffTestTotalList[i];
                dr = dt.NewRow();
                dr["Index"] = i + 1;
                dr["Time interval(s)"] = recForSaveExcelMs.dTimeInterval;
                dr["Current speed(rpm/min)"] = recForSaveExcelMs.dCurSpeed;
                dr["Status"] = recForSaveExcelMs.strStatus;
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt.Columns.Add("Time(s)");
                dt.Columns.Add("Count");
                for (i = 0; i < m_TimeList.Count; i++)
                {
                    dr = dt.NewRow();
                    dr["Time(s)"] = m_TimeList[i];
                    dr["Count"] = m_CountList[i];
                    dt.Rows.Add(dr);
                }
                ds.Tables.Add(dt);
                // A null or empty name skips the file write, but the newest bar is still drawn.
                if (!string.IsNullOrEmpty(strFileName))
                {
                    using (ExcelHelper2 myExcelHelper2 = new ExcelHelper2(strFileName))
                    {
                        // Both flags are set before DataSetToExcel so they apply to this write.
                        myExcelHelper2.SetAddBarFlag(isAddBar);
                        myExcelHelper2.SetIsClosed(isClosed);
                        myExcelHelper2.DataSetToExcel(ds, null);
                    }
                }
                UpdateBarChart2();
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show(ex.ToString(), "ExcelHelper Exception");
            }
        }
        /// <summary>
        /// Redraws every bucket. A bucket passes when its time is within the detect window, both
        /// ends included. With min 1.0 and max 3.0, times 1.0 and 3.0 pass, while 0.5 and 3.5 fail.
        /// </summary>
        private void UpdateBarChart()
        {
            int i;
            double minVal = m_sMotorParamCfg.m_sOnOffTestCfg.dMinDetectTime;
            double maxVal = m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime;
            PointPairList pointListPass = new PointPairList();
            PointPairList pointListFail = new PointPairList();
            for (i = 0; i < m_TimeList.Count; i++)
            {
                if ((m_TimeList[i] >= minVal) && (m_TimeList[i] <= maxVal))
                    pointListPass.Add(m_TimeList[i], m_CountList[i]);
                else
                    pointListFail.Add(m_TimeList[i], m_CountList[i]);
            }
            m_OnOffBarChart.UpdatePointPairList(pointListPass, pointListFail);
        }
        /// <summary>
        /// Adds only the newest bucket, and the test is different: a time passes when it is below
        /// max plus one and the min is not used. With max 3.0, 3.9 passes and 4.0 fails.
        /// </summary>
        private void UpdateBarChart2()
        {
            int i;
            double maxVal = m_sMotorParamCfg.m_sOnOffTestCfg.dMaxDetectTime;
            PointPairList pointListPass = new PointPairList();
            PointPairList pointListFail = new PointPairList();
            i = m_TimeList.Count - 1;
            if (m_TimeList[i] < (maxVal + 1))
                pointListPass.Add(m_TimeList[i], m_CountList[i]);
            else
                pointListFail.Add(m_TimeList[i], m_CountList[i]);
            m_OnOffBarChart.UpdatePointPairList2(pointListPass, pointListFail);
        }
        #endregion
        /// <summary>
        /// byte.Parse throws on non-integers, on negatives and on values above 255, and values
        /// 101–255 fail the range check. A bad entry is replaced by the config value once the user
        /// config is loaded, or else by the resource default. A good value is only accepted and is
        /// not written to the config here.
        /// </summary>
        private void textBox_StartDuty_LostFocus(object sender, RoutedEventArgs e)
        {
            int bRst = 0;
            string strVal = textBox_StartDuty.Text;
            byte byVal;
            try
            {
                byVal = byte.Parse(strVal);
                if (byVal > 100)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                    bRst = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                bRst = 1;
            }
            if (bRst != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    textBox_StartDuty.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuty.ToString();
                else
                    textBox_StartDuty.Text = (string)FindResource("Cfg_UserOnOffStartDuty");
            }
        }
        /// <summary>
        /// Same check as the start duty: 0–100. A bad entry is restored from the stop duty or its
        /// resource default.
        /// </summary>
        private void textBox_StopDuty_LostFocus(object sender, RoutedEventArgs e)
        {
            int bRst = 0;
            string strVal = textBox_StopDuty.Text;
            byte byVal;
            try
            {
                byVal = byte.Parse(strVal);
                if (byVal > 100)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                    bRst = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 100.");
                bRst = 1;
            }
            if (bRst != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    textBox_StopDuty.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuty.ToString();
                else
                    textBox_StopDuty.Text = (string)FindResource("Cfg_UserOnOffStopDuty");
            }
        }
        /// <summary>
        /// Accepts 0–30000. ushort.Parse throws above 65535, and the check catches 30001–65535.
        /// </summary>
        private void textBox_TotalOnOffCnt_LostFocus(object sender, RoutedEventArgs e)
        {
            int bRst = 0;
            string strVal = textBox_TotalOnOffCnt.Text;
            ushort byVal;
            try
            {
                byVal = ushort.Parse(strVal);
                if (byVal > 30000)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 0 and 30000.");
                    bRst = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 0 and 30000.");
                bRst = 1;
            }
            if (bRst != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    textBox_TotalOnOffCnt.Text = m_sMotorParamCfg.m_sOnOffTestCfg.wTotalSetCnt.ToString();
                else
                    textBox_TotalOnOffCnt.Text = (string)FindResource("Cfg_UserOnOffTotalCnt");
            }
        }
        /// <summary>
        /// Accepts 5–60 seconds, while the grid check allows 0–60; a bad entry is restored from the
        /// start duration.
        /// </summary>
        private void textBox_StartDurationTime_LostFocus(object sender, RoutedEventArgs e)
        {
            int bRst = 0;
            string strVal = textBox_StartDurationTime.Text;
            byte byVal;
            try
            {
                byVal = byte.Parse(strVal);
                if (byVal < 5 || byVal > 60)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 5 and 60.");
                    bRst = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 5 and 60.");
                bRst = 1;
            }
            if (bRst != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    textBox_StartDurationTime.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStartDuration.ToString();
                else
                    textBox_StartDurationTime.Text = (string)FindResource("Cfg_UserOnOffStartDutyTime");
            }
        }
        /// <summary>
        /// Accepts 5–120 seconds, while the grid check allows 0–120; a bad entry is restored from
        /// the stop duration.
        /// </summary>
        private void textBox_StopDurationTime_LostFocus(object sender, RoutedEventArgs e)
        {
            int bRst = 0;
            string strVal = textBox_StopDurationTime.Text;
            byte byVal;
            try
            {
                byVal = byte.Parse(strVal);
                if (byVal < 5 || byVal > 120)
                {
                    MessageBox.Show("invalid value, please input decimal integer between 5 and 120.");
                    bRst = 1;
                }
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                MessageBox.Show("invalid value, please input decimal integer between 5 and 120.");
                bRst = 1;
            }
            if (bRst != 0)
            {
                if (m_byIsUserCfgLoaded == 1)
                    textBox_StopDurationTime.Text = m_sMotorParamCfg.m_sOnOffTestCfg.byStopDuration.ToString();
                else
                    textBox_StopDurationTime.Text = (string)FindResource("Cfg_UserOnOffStopDutyTime");
            }
        }

        private void tabItem4_PreviewDrop(object sender, DragEventArgs e)
        {
            // This handler opens the dropped file. Drag-over lets only file data be dropped, so
            // the cast outside the try finds a file list.
            string str1 = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            try
            {
                // Only the first of several dropped files is opened. An error from opening it is
                // logged and shown instead of leaving the drop event.
                DoOpenOperation(str1);
            }
            catch (Exception ex)
            {
                LOG.Write(ex.ToString());
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// File data gets the Link effect and is marked handled; any other data gets None, which
        /// blocks the drop.
        /// </summary>
        private void tabItem4_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
            }
            else
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// A cancelled dialog changes nothing. A chosen path updates the box, its tooltip and
        /// m_srcFilePath; an .xls choice still becomes .xlsx at start, because the start handler
        /// rebuilds the name with that extension.
        /// </summary>
        private void btn_OnOffFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFile = new SaveFileDialog() { Filter = "Excel file(*.xlsx)|*.xlsx|Excel 97-2003(*.xls)|*.xls" };
            bool result = saveFile.ShowDialog() == true;
            if (result == true)
            {
                textBox_OnOffFilePath.Text = saveFile.FileName;
                textBox_OnOffFilePath.ToolTip = textBox_OnOffFilePath.Text;
                m_srcFilePath = textBox_OnOffFilePath.Text;
            }
        }
    }
}
