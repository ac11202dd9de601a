/*
 * Text box for four-character times that checks each change and removes the character that breaks
 * the pattern. With DeliveryTime off, the text must be hour then minute on a 24-hour clock; with
 * it on, a separate pattern starting with 1 applies. The bound source is written only once four or
 * more characters are present.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace Teltebex.PalSist.UI.PalSist.CustomClasses
{
    public class cTimeBox : TextBox
    {
        private bool charRemoved;
        public bool DeliveryTime { get; set; }
        public cTimeBox()
        {
            DeliveryTime = false;
            charRemoved = false;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Text set before the control has loaded is not checked.
            if (this.IsLoaded)
            {
                bool error = false;
                if (DeliveryTime)
                {
                    // Each test checks the prefix typed so far. For example, "1740" fails at its
                    // third character because "74" matches neither [0-6][0-5] nor 7[0-3].
                    if (Text.Length > 0 && !Regex.IsMatch(Text.Substring(0, 1), "^1$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 1 && !Regex.IsMatch(Text.Substring(1, 1), "^[0-7]$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 2 && !Regex.IsMatch(Text.Substring(1, 2), "^(([0-6][0-5])|(7[0-3]))$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 3 && !Regex.IsMatch(Text.Substring(1, 3), "^(([0-6][0-5][0-9])|(7[0-2][0-9])|(730))$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 4)
                    {
                        error = true;
                    }
                }
                else
                {
                    // Digits are checked as hour 00-23 followed by minute 00-59. Typing "24" fails
                    // at the second digit, and any fifth character fails.
                    if (Text.Length > 0 && !Regex.IsMatch(Text.Substring(0, 1), "^[0-2]$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 1 && !Regex.IsMatch(Text.Substring(0, 2), "^(([0-1][0-9])|(2[0-3]))$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 2 && !Regex.IsMatch(Text.Substring(2, 1), "^[0-5]$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 3 && !Regex.IsMatch(Text.Substring(2, 2), "^([0-5][0-9])$"))
                    {
                        error = true;
                    }
                    else if (Text.Length > 4)
                    {
                        error = true;
                    }
                }
                // The control relies on Text being data-bound, because the binding expression is
                // used without a null check.
                BindingExpression be = GetBindingExpression(TextBox.TextProperty);

                // If the previous pass removed a character, this pass is the echo of that removal.
                // It only clears the flag, so the shortened text is not validated or trimmed
                // again.
                if (!charRemoved)
                {
                    if (be.HasError | error)
                    {
                        // With four or more characters, the text is written to the source, which
                        // also runs validation. Shorter text is only validated, so a partly typed
                        // time never reaches the source.
                        if (Text.Length > 3)
                        {
                            be.UpdateSource();
                        }
                        else
                        {
                            be.ValidateWithoutUpdate();
                        }
                    }

                    if (error)
                    {
                        // The flag is set before Text is assigned because the assignment raises
                        // this handler again immediately.
                        charRemoved = true;
                        // For one to four characters, the last character is dropped. Longer text,
                        // such as a paste, is cut to its first four characters.
                        if (Text.Length == 1)
                        {
                            Text = string.Empty;
                        }
                        else if (Text.Length == 2)
                        {
                            Text = Text.Substring(0, 1);
                        }
                        else if (Text.Length == 3)
                        {
                            Text = Text.Substring(0, 2);
                        }
                        else if (Text.Length == 4)
                        {
                            Text = Text.Substring(0, 3);
                        }
                        else
                        {
                            Text = Text.Substring(0, 4);
                        }
                        // Places the caret after the kept text so typing continues at the end.
                        Select(Text.Length, 0);
                    }
                }
                else
                {
                    charRemoved = false;
                }
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Uses the same rule as while typing: four or more characters update the source, and
            // fewer only re-run validation.
            var be = GetBindingExpression(TextBox.TextProperty);
            if (Text.Length > 3)
            {
                be.UpdateSource();
            }
            else
            {
                be.ValidateWithoutUpdate();
            }
        }
    }
}
