/*
 * Check box that sets demi-bold text as a local value when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cCheckBox : CheckBox
    {
        public cCheckBox()
        {
            FontWeight = FontWeights.DemiBold;
        }
    }
}
