/*
 * UserControl subclass that adds nothing of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cUserControl : UserControl
    {
        public cUserControl()
        {
        }
    }
}
