/*
 * Adds to the MainWindow partial class a nested enum that tags button options with fixed integer
 * codes.
 */
using System.Runtime;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;


namespace EvlaRel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public enum E_BtnOptType
        {
            eBtn_OPT_DEBUG = 1,
            eBtn_OPT_STOP = 2,      
            /// <summary>
            /// Values jump from 2 to 19, so an int cast to this enum matches a named member only
            /// for 1, 2 or 19.
            /// </summary>
            eBtn_OPT_ON_OFF_TEST = 19,
        }
    }
}
