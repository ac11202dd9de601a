/*
 * Button that sets demi-bold text as a local value and adds a plain IsNavigation flag, which
 * markup can set but cannot bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cButton : Button
    {
        public cButton()
        {
            FontWeight = FontWeights.DemiBold;
        }

        public bool IsNavigation { get; set; }
    }
}
