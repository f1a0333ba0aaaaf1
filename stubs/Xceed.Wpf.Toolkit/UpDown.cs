// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which is not served here. It holds only what part
// 001 uses: numeric up-down text boxes (DoubleUpDown, IntegerUpDown) whose Text and Value follow each other,
// with Minimum, Maximum and an InputValidationError event, the arrow keys stepping the value; and a SplitButton.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core.Input;

namespace Xceed.Wpf.Toolkit.Core.Input
{
    public class InputValidationErrorEventArgs : EventArgs
    {
        public InputValidationErrorEventArgs(Exception e) { Exception = e; }

        public Exception Exception { get; }
    }

    public delegate void InputValidationErrorEventHandler(object sender, InputValidationErrorEventArgs e);
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>A text box for a value of type T that can be stepped up and down.</summary>
    public abstract class UpDownBase<T> : Control where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).OnTextChanged((string)e.OldValue, (string)e.NewValue)));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).OnValueChanged()));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T?), typeof(UpDownBase<T>));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T?), typeof(UpDownBase<T>));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T), typeof(UpDownBase<T>));

        private bool syncing;

        protected UpDownBase()
        {
            var box = new FrameworkElementFactory(typeof(TextBox), "PART_TextBox");
            box.SetBinding(TextBox.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // The template is only the text box. The toolkit's up-down controls also show spinner
            // buttons and respond to the mouse wheel, while here the value steps only with the Up
            // and Down keys.
            Template = new ControlTemplate(GetType()) { VisualTree = box };
        }

        public event InputValidationErrorEventHandler InputValidationError;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public T? Value { get => (T?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public T? Minimum { get => (T?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public T? Maximum { get => (T?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public T Increment { get => (T)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }

        protected TextBox TextBox { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextBox = GetTemplateChild("PART_TextBox") as TextBox;
        }

        protected abstract bool TryParse(string text, out T value);

        protected abstract T Add(T value, T increment, int sign);

        protected virtual void OnTextChanged(string oldValue, string newValue)
        {
            if (syncing) return;
            syncing = true;
            try
            {
                if (string.IsNullOrWhiteSpace(newValue))
                    Value = null;
                else if (TryParse(newValue, out T value) && InRange(value))
                    Value = value;
                else
                    InputValidationError?.Invoke(this, new InputValidationErrorEventArgs(new InvalidDataException(newValue)));
            }
            finally { syncing = false; }
        }

        private bool InRange(T value) =>
            (Minimum == null || value.CompareTo(Minimum.Value) >= 0) && (Maximum == null || value.CompareTo(Maximum.Value) <= 0);

        private void OnValueChanged()
        {
            if (syncing) return;
            syncing = true;
            try { Text = Value == null ? string.Empty : Convert.ToString(Value.Value, CultureInfo.CurrentCulture); }
            finally { syncing = false; }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key != Key.Up && e.Key != Key.Down) return;
            T next = Add(Value ?? default(T), Increment, e.Key == Key.Up ? 1 : -1);
            if (InRange(next)) Value = next;
            e.Handled = true;
        }

        private class InvalidDataException : FormatException
        {
            public InvalidDataException(string text) : base("Valore non valido: " + text) { }
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : Primitives.UpDownBase<double>
    {
        public DoubleUpDown() { Increment = 1; }

        protected override bool TryParse(string text, out double value)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return double.TryParse(text.Replace(".", separator).Replace(",", separator), NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        protected override double Add(double value, double increment, int sign) => value + sign * increment;
    }

    public class IntegerUpDown : Primitives.UpDownBase<int>
    {
        public IntegerUpDown() { Increment = 1; }

        protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);

        protected override int Add(int value, int increment, int sign) => value + sign * increment;
    }

    /// <summary>A button with a drop-down part.</summary>
    public class SplitButton : ContentControl
    {
        /// <summary>
        /// DropDownContent is only stored and nothing here ever shows it, while the toolkit's
        /// SplitButton opens it in a pop-up from its arrow part.
        /// </summary>
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register("DropDownContent", typeof(object), typeof(SplitButton));

        public object DropDownContent { get => GetValue(DropDownContentProperty); set => SetValue(DropDownContentProperty, value); }
    }
}
