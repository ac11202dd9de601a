/*
 * Checks a whole form on request. Validate walks the logical tree under Child and makes every
 * binding that is not OneWay run its rules, then reads each element's Validation.HasError, so one
 * call marks every failing field at once.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// Wraps a form: Validate runs the validation rules of every binding inside it and tells
    /// whether the form is free of errors.
    /// </summary>
    public class ErrorProvider : Decorator
    {
        public bool Validate()
        {
            bool valid = true;
            // With no Child nothing is walked and true is returned; the loop never stops early, so
            // every element's bindings are validated even after an error is found.
            foreach (DependencyObject element in Elements(Child))
            {
                // A binding is a local value, so the local value enumerator reaches every bound
                // property of the element.
                var values = element.GetLocalValueEnumerator();
                while (values.MoveNext())
                {
                    var expression = BindingOperations.GetBindingExpression(element, values.Current.Property);
                    // ValidateWithoutUpdate runs the rules on the current target value without
                    // writing that value to the source.
                    if (expression != null && expression.ParentBinding.Mode != BindingMode.OneWay)
                        expression.ValidateWithoutUpdate();
                }
                if (System.Windows.Controls.Validation.GetHasError(element))
                    valid = false;
            }
            return valid;
        }

        private static IEnumerable Elements(DependencyObject parent)
        {
            if (parent == null)
                yield break;
            yield return parent;
            // Only logical children are walked, so parts built by a control template are not
            // visited; children that are not DependencyObjects, such as strings, are skipped.
            foreach (object child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
                foreach (object descendant in Elements((DependencyObject)child))
                    yield return descendant;
        }
    }
}
