/*
 * Keeps a scale slider and an integer up-down in step, with the up-down showing the slider's scale
 * factor as a whole percentage.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.UserControls.ToolBars
{
    /// <summary>
    ///     Interaction logic for ResizeControl.xaml
    /// </summary>
    public partial class ResizeControl
    {
        public ResizeControl()
        {
            InitializeComponent();

            // The default setting is a factor; multiplied by 100 and formatted with ### it shows
            // as a whole percentage.
            uiScaleSlider.ToolTip = string.Format("Screen scale factor 67% - 300%. Right click mouse to reset to {0:###}%.",Properties.Settings.Default.DefaultWindowScale * 100);

            // The up-down shows the slider's scale as a percentage, and sets it.
            uiScaleSlider.ValueChanged += (s, e) => uiIntegerUpDown.Value = (int)Math.Round(e.NewValue * 100);
            uiIntegerUpDown.ValueChanged += (s, e) =>
            {
                // Writing back only when the percentages differ ends the loop: a slider at 1.5
                // sets the up-down to 150, whose handler then sees 150 equal to round(1.5 × 100)
                // and leaves the slider alone.
                if (uiIntegerUpDown.Value.HasValue && uiIntegerUpDown.Value != (int)Math.Round(uiScaleSlider.Value * 100))
                    uiScaleSlider.Value = uiIntegerUpDown.Value.Value / 100.0;
            };
            // Starts the up-down at the slider's current value.
            uiIntegerUpDown.Value = (int)Math.Round(uiScaleSlider.Value * 100);
        }
    }
}
