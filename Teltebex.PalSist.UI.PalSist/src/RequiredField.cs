using System.Windows.Controls;
using System.Windows.Media;

namespace Teltebex.PalSist.UI.PalSist
{
    /// <summary>
    /// The red asterisk beside a field that must be filled.
    /// </summary>
    public class RequiredField : TextBlock
    {
        public RequiredField()
        {
            Text = "*";
            Foreground = Brushes.Red;
        }
    }
}
