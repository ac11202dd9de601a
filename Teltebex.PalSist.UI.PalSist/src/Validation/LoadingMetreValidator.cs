/*
 * Checks that a pallet entry does not push its consignment past 20 pallet spaces. The pallet is
 * taken from the binding's DataItem and the limit is checked only when the entered value parses as
 * an integer.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// Validates the loading metre field.
    /// </summary>
    public class LoadingMetreValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Expects a BindingExpression whose DataItem is a Pallet with a Consignment.
            BindingExpression binding = value as BindingExpression;
            Teltebex.PalSist.Business.Model.Pallet p = binding.DataItem as Teltebex.PalSist.Business.Model.Pallet;

            int lifts = p.Consignment.Lifts;
            int total = p.Consignment.Total;
            int numPallets = p.Full + p.Half + p.Quarter;
            bool newPallet = p.IsNew;

            object lm = BindingHelper.GetBoundValue(value);

            int lmVal = 0;

            if (lm != null && int.TryParse(lm.ToString(), out lmVal))
            {
                //Check if exceeded total number of spaces.
                if ((total + (newPallet ? numPallets : 0)) > 20)
                {
                    SystemSounds.Beep.Play();
                    return new ValidationResult(false, "Pallet spaces total exceeded!");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else return new ValidationResult(true, null);
        }
    }
}
