using System.Windows.Controls;

namespace EvlaRel
{
    /// <summary>
    /// The overlay that lies over grid1. It draws nothing and lets every click through.
    /// </summary>
    public class DisableWindows : Border
    {
        public DisableWindows()
        {
            IsHitTestVisible = false;
        }
    }
}
