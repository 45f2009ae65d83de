// Stand-in for the WPFToolkit.Extended date picker control: a plain text box whose text and
// Value are kept in step.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
	/// <summary>
	/// Text box holding a date and time in the format the plug-ins write.
	/// </summary>
	public class DateTimePicker : TextBox
	{
		/// <summary>
		/// The format of the text under the invariant culture, the one the plug-ins write their
		/// config dates in.
		/// </summary>
		public const string Format = "MM/dd/yyyy h:mm tt";

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof(DateTime?), typeof(DateTimePicker),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		private bool m_syncing;

		/// <summary>
		/// The date shown; null when the text does not parse.
		/// </summary>
		public DateTime? Value
		{
			get { return (DateTime?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DateTimePicker picker = (DateTimePicker)d;
			if (picker.m_syncing)
				return;

			DateTime? value = (DateTime?)e.NewValue;
			picker.m_syncing = true;
			picker.Text = value.HasValue ? value.Value.ToString(Format, CultureInfo.InvariantCulture) : string.Empty;
			picker.m_syncing = false;
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (m_syncing)
				return;

			DateTime parsed;
			m_syncing = true;
			Value = DateTime.TryParseExact(Text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed) ? parsed : (DateTime?)null;
			m_syncing = false;
		}
	}
}
