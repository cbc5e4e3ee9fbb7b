using System.Windows;

namespace EvlaRel
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            // RunasUser closes the window in its constructor when it relaunches the tool
            // elevated; a window closed before it was shown has left Windows and can't be shown.
            if (Windows.Count > 0)
                mainWindow.Show();
        }
    }
}
