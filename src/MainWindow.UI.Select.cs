/*
 * Declares an initialization method for the select panel with an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace EvlaRel
{
    public partial class MainWindow : Window
    {
        private void InitUISelectPanel()
        {
        }
    }
}
