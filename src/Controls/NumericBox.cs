/*
 * A WPF text box that holds a nullable number in a dependency property bound two-way and shows it
 * as text. When the number or the decimal count changes, one shared callback rewrites the text.
 * Text flows back into the number only when the user presses Enter or focus leaves. At that point
 * the text is trimmed, parsed, clamped, rounded, stored and then shown again. Both directions use
 * the current culture, so the decimal separator follows the user's locale.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Controls
{
    /// <summary>
    /// Text box for a number: shows <see cref="Value"/> with <see cref="DecimalDigits"/> decimals and,
    /// on Enter or when focus leaves, writes the typed number back clamped to
    /// <see cref="Minimum"/>..<see cref="Maximum"/>. Empty text means no value; text that is not a
    /// number is replaced by the current value.
    /// </summary>
    public class NumericBox : TextBox
    {
        /// <summary>
        /// Bindings without an explicit Mode still receive committed values. DecimalDigits shares
        /// the same change callback, so either change reformats the text at once.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDisplayChanged));

        /// <summary>
        /// Minimum and Maximum have no change callback. Changing them neither re-clamps nor
        /// redisplays the current value; they take effect only at the next commit.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(NumericBox), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(NumericBox), new PropertyMetadata(double.MaxValue));

        /// <summary>
        /// A negative count is treated as 0 both when formatting and when rounding.
        /// </summary>
        public static readonly DependencyProperty DecimalDigitsProperty = DependencyProperty.Register(
            "DecimalDigits", typeof(int), typeof(NumericBox), new PropertyMetadata(0, OnDisplayChanged));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The typed text is committed before the base focus handling runs.
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits and is marked handled before the base handler runs, so it does not
            // continue as an unhandled key.
            if (e.Key == Key.Enter)
            {
                Commit();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private static void OnDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumericBox)d).ShowValue();
        }

        private void ShowValue()
        {
            // Example: Value 3.14159 with DecimalDigits 2 formats with "F2" as "3.14". A null
            // Value gives empty text.
            Text = Value.HasValue ? Value.Value.ToString("F" + Math.Max(0, DecimalDigits), CultureInfo.CurrentCulture) : "";
        }

        private void Commit()
        {
            // A read-only box never writes Value; any edited text is put back to the current
            // value.
            if (IsReadOnly)
            {
                ShowValue();
                return;
            }

            string text = (Text ?? "").Trim();
            double number;
            if (text.Length == 0)
            {
                Value = null;
            }
            else if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                // The value is clamped first and then rounded to at most 15 decimals, the limit
                // Math.Round accepts. Example: Minimum 0, Maximum 10 and DecimalDigits 1 turn
                // "12.34" into 10. They turn "3.46" into 3.5. Midpoints round to even, so "2.25"
                // becomes 2.2.
                number = Math.Round(Math.Min(Maximum, Math.Max(Minimum, number)), Math.Max(0, Math.Min(15, DecimalDigits)));
                Value = number;
            }
            // Reformatting always runs. Unparsable text therefore falls back to the current value,
            // and a number equal to the old one, which raises no change callback, still has its
            // text normalised.
            ShowValue();
        }
    }
}
