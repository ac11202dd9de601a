using System.Windows.Data;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// A validation rule with ValidationStep UpdatedValue is given the BindingExpression rather
    /// than the value; this reads the value from the binding's source.
    /// </summary>
    public static class BindingHelper
    {
        public static object GetBoundValue(object value)
        {
            var expression = value as BindingExpression;
            if (expression == null)
                return value;

            // The resolved source is the item itself where the DataContext is a collection view.
            object source = expression.ResolvedSource;
            if (source == null || expression.ResolvedSourcePropertyName == null)
                return null;
            var property = source.GetType().GetProperty(expression.ResolvedSourcePropertyName);
            return property == null ? null : property.GetValue(source, null);
        }
    }
}
