/*
 * Label that sets demi-bold text as a local value when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cLabel : Label
    {
        public cLabel()
        {
            this.FontWeight = FontWeights.DemiBold;
        }
    }
}
