// STAND-IN: the few Extended WPF Toolkit (Xceed) controls that PalSist uses. The toolkit is not
// served here, so this assembly keeps its name, namespaces and XAML namespace and gives the
// called members their plain job: a text box with up and down buttons that holds a number
// between Minimum and Maximum, and a masked text box that is a plain text box. See README.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(T), typeof(UpDownBase<T>), new PropertyMetadata(default(T)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(T), typeof(UpDownBase<T>), new PropertyMetadata(default(T)));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(UpDownBase<T>));

        protected UpDownBase()
        {
            var grid = new FrameworkElementFactory(typeof(DockPanel));
            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(DockPanel.DockProperty, Dock.Right);
            buttons.AppendChild(Button("\u25B2", 1));
            buttons.AppendChild(Button("\u25BC", -1));
            var text = new FrameworkElementFactory(typeof(TextBox));
            text.SetBinding(TextBox.TextProperty, new Binding("Text")
            {
                RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            });
            grid.AppendChild(buttons);
            grid.AppendChild(text);
            Template = new ControlTemplate(GetType()) { VisualTree = grid };
        }

        private FrameworkElementFactory Button(string content, int step)
        {
            var button = new FrameworkElementFactory(typeof(RepeatButton));
            button.SetValue(ContentControl.ContentProperty, content);
            button.SetValue(FontSizeProperty, 6.0);
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => Value = Step(Value, step)));
            return button;
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T Minimum
        {
            get { return (T)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public T Maximum
        {
            get { return (T)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// The value one step up (step 1) or down (step -1) from value.
        /// </summary>
        protected abstract T Step(T value, int step);

        /// <summary>
        /// Clamps a value between Minimum and Maximum, where they are set.
        /// </summary>
        protected abstract T Clamp(T value, T minimum, T maximum);

        protected abstract T Parse(string text);

        private static object CoerceValue(DependencyObject d, object value)
        {
            var upDown = (UpDownBase<T>)d;
            return upDown.Clamp((T)value, upDown.Minimum, upDown.Maximum);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (UpDownBase<T>)d;
            upDown.Text = e.NewValue == null ? string.Empty : Convert.ToString(e.NewValue, CultureInfo.CurrentCulture);
            upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = (UpDownBase<T>)d;
            upDown.Value = upDown.Parse((string)e.NewValue);
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    using Xceed.Wpf.Toolkit.Primitives;

    public class IntegerUpDown : UpDownBase<int?>
    {
        /// <summary>
        /// The step is always 1 in this stub; the toolkit's IntegerUpDown steps by its Increment
        /// property, which this stub does not declare.
        /// </summary>
        protected override int? Step(int? value, int step) { return (value ?? 0) + step; }

        protected override int? Clamp(int? value, int? minimum, int? maximum)
        {
            if (value.HasValue && minimum.HasValue && value < minimum) return minimum;
            if (value.HasValue && maximum.HasValue && value > maximum) return maximum;
            return value;
        }

        protected override int? Parse(string text)
        {
            int result;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out result) ? result : Value;
        }
    }

    public class DecimalUpDown : UpDownBase<decimal?>
    {
        /// <summary>
        /// As with IntegerUpDown, the step is always 1 here, whereas the toolkit's DecimalUpDown
        /// adds its Increment property.
        /// </summary>
        protected override decimal? Step(decimal? value, int step) { return (value ?? 0m) + step; }

        protected override decimal? Clamp(decimal? value, decimal? minimum, decimal? maximum)
        {
            if (value.HasValue && minimum.HasValue && value < minimum) return minimum;
            if (value.HasValue && maximum.HasValue && value > maximum) return maximum;
            return value;
        }

        protected override decimal? Parse(string text)
        {
            decimal result;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out result) ? result : Value;
        }
    }

    /// <summary>
    /// Declared only: a plain text box; no mask is applied.
    /// </summary>
    public class MaskedTextBox : TextBox
    {
    }
}
