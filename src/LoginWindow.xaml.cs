/*
 * Guards a special settings dialog behind a super-user password and copies the values that dialog
 * passes back into the main window's motor parameter configuration. The constructor takes the main
 * window from the application and focuses the password box. Pressing Enter or the OK button runs
 * HandleOK, which trims the input, derives a PBKDF2-SHA256 hash from it and compares that with a
 * stored one. On a match the settings dialog opens modally with the main window's configuration,
 * ReceiveValues is hooked to its PassValuesEvent, and this window closes once the dialog returns.
 * A second class declares native entry points imported from LRunas.dll.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvlaRel
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Set from Application.Current.MainWindow in the constructor; HandleOK and ReceiveValues
        /// reach the motor configuration through it via the mainWindow property.
        /// </summary>
        private MainWindow m_mainWindow;
        public LoginWindow()
        {
            this.InitializeComponent();
            // If the application's main window is another type the cast throws; if none is set yet
            // the reference is null and HandleOK fails only later, on a matching password.
            mainWindow = (MainWindow)Application.Current.MainWindow;     // 获取主窗口对象

            // 使密码框获取输入焦点并全选
            FocusManager.SetFocusedElement(this, passwordBox_Super);
            // Selecting everything in the box means the first keystroke replaces whatever it
            // holds.
            passwordBox_Super.SelectAll();
            passwordBox_Super.Focus();
        }

        // 处理回车键的 KeyDown 事件处理程序
        private void passwordBox_Super_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return starts a check, running the same path as the OK button.
            if (e.Key == Key.Return) // 检查是否按下了回车键
            {
                HandleOK(); // 调用处理函数
            }
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            HandleOK(); // 调用处理函数
        }       

        /// <summary>
        /// 0 - OK; 1 - password error; 2 - string is empty
        /// </summary>
        /// <returns></returns>
        private int HandleOK()
        {
            // nRet stays 0 only on the matching path, and only after the settings dialog has
            // closed.
            int nRet = 0;
            // The trimmed text is written back into the box, so input made only of spaces becomes
            // empty and is rejected below with code 2.
            passwordBox_Super.Password = passwordBox_Super.Password.Trim(); // 密码输入框去除空格
            // Only a salted PBKDF2-SHA256 hash of the super-user password is kept, not the
            // password itself.
            byte[] abySuperPasswordSalt = Convert.FromBase64String("+GdmbWswbphLBwhQDV9BqF==");
            string superPasswordHash = "U+WibNP/2pG85bQn7WF03uPYjqPT38MmdSe91p3jVvA=";
            if (passwordBox_Super.Password.Length > 0)
            {
                string inputPasswordHash;
                // Derives 32 bytes with 100000 iterations over SHA-256 using the fixed salt. The
                // Base64 text is compared as a string, so salt, iteration count, algorithm and
                // output length must all match those used to produce the stored hash.
                using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(passwordBox_Super.Password, abySuperPasswordSalt, 100000, HashAlgorithmName.SHA256))
                    inputPasswordHash = Convert.ToBase64String(pbkdf2.GetBytes(32));
                if (inputPasswordHash == superPasswordHash)
                {
                    SpecialSettingWindow specialSettingWindow = new SpecialSettingWindow();
                    specialSettingWindow.m_sSpecialParamCfg = mainWindow.m_sMotorParamCfg;
                    SpecialSettingWindow dialog = specialSettingWindow;
                    // The handler is attached before ShowDialog, so values the dialog raises while
                    // it is open reach ReceiveValues.
                    dialog.PassValuesEvent += ReceiveValues;
                    this.Visibility = Visibility.Hidden;
                    // ShowDialog blocks until the dialog closes; only then is this hidden login
                    // window closed.
                    dialog.ShowDialog();

                    // 关闭窗口
                    this.Close();
                }
                else
                {
                    MessageBox.Show("Error password，please input correct password！");
                    // Clearing the box after a mismatch makes the user retype the whole password.
                    passwordBox_Super.Password = "";
                    nRet = 1;
                }
            }
            else
            {
                MessageBox.Show("The input string should not be empty！");
                nRet = 2;
            }

            return nRet;
        }

        // 接收事件的处理方法
        private void ReceiveValues(object sender, PassValuesEventArgs e)
        {
            // 更新主窗口特殊设置参数
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = e.SpecialParamCfg.byAdcRefVoltage;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byAdcRefVoltage = e.SpecialParamCfg.byAdcRefVoltage;
            // Each special register field is copied one by one from the event's SpecialParamCfg
            // into the main window's configuration, so a field added to that block must also be
            // added here to be carried over.
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byPiSatEn = e.SpecialParamCfg.byPiSatEn;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byCpCkSel = e.SpecialParamCfg.byCpCkSel;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byIsdDrvM = e.SpecialParamCfg.byIsdDrvM;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byCloseLoopDis = e.SpecialParamCfg.byCloseLoopDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOutpuFixed = e.SpecialParamCfg.byOutpuFixed;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOmegaFixed = e.SpecialParamCfg.byOmegaFixed;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOpenLoopDis = e.SpecialParamCfg.byOpenLoopDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byCuovDis = e.SpecialParamCfg.byCuovDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byUvolDis = e.SpecialParamCfg.byUvolDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byOvolDis = e.SpecialParamCfg.byOvolDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byTsdDis = e.SpecialParamCfg.byTsdDis;
            mainWindow.m_sMotorParamCfg.m_eSpecialRegCfg.byWkBtEn = e.SpecialParamCfg.byWkBtEn;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // 关闭窗口
            this.Close();
        }

        /// <summary>  
        ///  show/hide dialog in modal/nonmodal
        /// </summary>  
        /// <param name="bShow">if show modal dialog </param>  
        private void ShowModalDialog(bool bShow)
        {
        }

        public MainWindow mainWindow
        {
            get { return this.m_mainWindow; }
            set { this.m_mainWindow = value; }
        }
    }
    /****************************************************************************
    *  If necessary convert the C function variadic, such as dll of file mapping
    ****************************************************************************/
    class DllDebuggerAPI2
    {
        /// <summary>
        /// Like LoginWindow, this class keeps only the main window reference, taken in its
        /// constructor, beside static imports from LRunas.dll that use the stdcall convention.
        /// </summary>
        private MainWindow m_mainWindow;

        //运行测试命令
        [System.Runtime.InteropServices.DllImport("LRunas.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int RunasUserW(
                string lpwszUserName,
                string lpwszUserPsw,
                string lpwszCmdLine,
                string lpwszParam,
                bool bAdminPrivilege,
                bool bRemember,
                bool bForceDisplayInterface);

        /// <summary>
        /// Same parameters as RunasUserW, but the strings are marshalled as ANSI. In both, the bool
        /// parameters marshal by default as the 4-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LRunas.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int RunasUserA(
                string lpwszUserName,
                string lpwszUserPsw,
                string lpwszCmdLine,
                string lpwszParam,
                bool bAdminPrivilege,
                bool bRemember,
                bool bForceDisplayInterface);

        /// <summary>
        /// The bool result is marshalled back from a 4-byte Win32 BOOL by default.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("LRunas.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern bool IsUserAdminPrivilege();

        public DllDebuggerAPI2()
        {
            mainWindow = (MainWindow)Application.Current.MainWindow;     // 获取主窗口对象
        }

        public MainWindow mainWindow
        {
            get { return this.m_mainWindow; }
            set { this.m_mainWindow = value; }
        }
    }
}
