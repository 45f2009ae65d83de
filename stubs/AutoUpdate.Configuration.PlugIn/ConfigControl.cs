// Stand-in for the host's plug-in API: the base of every plug-in's settings page, which reads and
// writes its named controls as text.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace AutoUpdate.Configuration.PlugIn
{
	/// <summary>
	/// A plug-in's settings page.
	/// </summary>
	public class ConfigControl : UserControl
	{
		public ConfigControl()
		{
		}

		public ConfigControl(ApplicationPlugin plugIn)
		{
		}

		#region Properties

		/// <summary>
		/// Where the named controls are looked for.
		/// </summary>
		public virtual DependencyObject ParentControl
		{
			get { return this; }
		}

		/// <summary>
		/// The date entered for the config files.
		/// </summary>
		public string FileDate
		{
			get { return GetData("ConfigFileDate"); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Fills the page from the plug-in's config files.
		/// </summary>
		public virtual void UpdateUI(ApplicationPlugin plugIn)
		{
		}

		/// <summary>
		/// Returns the value of the control with the given name, ignoring case; null where there is
		/// none.
		/// </summary>
		public string GetData(string name)
		{
			object control = FindControl(ParentControl, name);

			DateTimePicker picker = control as DateTimePicker;
			if (picker != null)
				return picker.Value.HasValue ? picker.Value.Value.ToString(DateTimePicker.Format, CultureInfo.InvariantCulture) : null;

			TextBox textBox = control as TextBox;
			if (textBox != null)
				return textBox.Text;

			CheckBox checkBox = control as CheckBox;
			if (checkBox != null)
				return (checkBox.IsChecked == true).ToString();

			ComboBox comboBox = control as ComboBox;
			if (comboBox != null)
			{
				ContentControl item = comboBox.SelectedItem as ContentControl;
				if (item != null && item.Tag != null)
					return item.Tag.ToString();
				if (item != null && item.Content != null)
					return item.Content.ToString();
				return comboBox.Text;
			}
			return null;
		}

		/// <summary>
		/// Shows a value in the control with the given name, ignoring case; a name with no control
		/// is skipped.
		/// </summary>
		public void SetData(string name, object data)
		{
			object control = FindControl(ParentControl, name);
			string text = Convert.ToString(data);

			DateTimePicker picker = control as DateTimePicker;
			TextBox textBox = control as TextBox;
			CheckBox checkBox = control as CheckBox;
			ComboBox comboBox = control as ComboBox;
			if (picker != null)
			{
				DateTime value;
				picker.Value = DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : (DateTime?)null;
			}
			else if (textBox != null)
				textBox.Text = text;
			else if (checkBox != null)
				checkBox.IsChecked = !string.IsNullOrEmpty(text) && bool.Parse(text);
			else if (comboBox != null)
			{
				ContentControl match = FindItem(comboBox, text, true) ?? FindItem(comboBox, text, false);
				if (match != null)
					comboBox.SelectedItem = match;
				else if (comboBox.IsEditable)
					comboBox.Text = text;
			}
		}

		/// <summary>
		/// Returns the item whose Tag (or else Content) matches the text ignoring case.
		/// </summary>
		private static ContentControl FindItem(ComboBox comboBox, string text, bool byTag)
		{
			foreach (object entry in comboBox.Items)
			{
				ContentControl item = entry as ContentControl;
				object value = item == null ? null : byTag ? item.Tag : item.Content;
				if (value != null && string.Equals(value.ToString(), text, StringComparison.OrdinalIgnoreCase))
					return item;
			}
			return null;
		}

		/// <summary>
		/// Returns the text of the label that targets the control with the given name, without its
		/// trailing ':'; else the name.
		/// </summary>
		public string GetFieldLabel(string name)
		{
			object control = FindControl(ParentControl, name);
			if (control != null)
			{
				foreach (Label label in FindAll<Label>(ParentControl))
				{
					if (label.Target == control && label.Content != null)
						return label.Content.ToString().TrimEnd(':');
				}
			}
			return name;
		}

		/// <summary>
		/// Returns the typed fields inside the panel.
		/// </summary>
		public List<Control> GetRequiredControls(Panel panel)
		{
			return new List<Control>(FindAll<TextBox>(panel));
		}

		/// <summary>
		/// Enables or disables each direct child of the panel.
		/// </summary>
		public void EnableChildren(Panel panel, bool enabled)
		{
			foreach (UIElement child in panel.Children)
				child.IsEnabled = enabled;
		}

		/// <summary>
		/// Shows each appSettings entry in the control named by its key.
		/// </summary>
		public void ApplyConfigSettings(System.Configuration.Configuration config)
		{
			foreach (KeyValueConfigurationElement setting in config.AppSettings.Settings)
				SetData(setting.Key, setting.Value);
		}

		/// <summary>
		/// Returns the appSettings value with the given key, or null.
		/// </summary>
		public string GetAppSettingValue(System.Configuration.Configuration config, string key)
		{
			KeyValueConfigurationElement setting = config.AppSettings.Settings[key];
			return setting == null ? null : setting.Value;
		}

		/// <summary>
		/// Lets only digits be typed into a field.
		/// </summary>
		protected void NumericOnlyPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			foreach (char c in e.Text)
			{
				if (!char.IsDigit(c))
				{
					e.Handled = true;
					return;
				}
			}
		}

		private static FrameworkElement FindControl(DependencyObject parent, string name)
		{
			foreach (FrameworkElement element in FindAll<FrameworkElement>(parent))
			{
				if (string.Equals(element.Name, name, StringComparison.OrdinalIgnoreCase))
					return element;
			}
			return null;
		}

		/// <summary>
		/// Every element of the type below the parent in the logical tree.
		/// </summary>
		private static IEnumerable<T> FindAll<T>(DependencyObject parent) where T : DependencyObject
		{
			foreach (object child in LogicalTreeHelper.GetChildren(parent))
			{
				DependencyObject element = child as DependencyObject;
				if (element == null)
					continue;
				if (element is T)
					yield return (T)element;
				foreach (T descendant in FindAll<T>(element))
					yield return descendant;
			}
		}

		#endregion
	}
}
