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

            object source = expression.DataItem;
            if (source == null || expression.ParentBinding.Path == null)
                return null;
            foreach (string name in expression.ParentBinding.Path.Path.Split('.'))
            {
                if (source == null)
                    return null;
                var property = source.GetType().GetProperty(name);
                if (property == null)
                    return null;
                source = property.GetValue(source, null);
            }
            return source;
        }
    }
}
