// Stand-in for the host's plug-in API: the string helpers the plug-ins call.
using System;
using System.Globalization;

namespace AutoUpdate.Configuration.PlugIn
{
	public static class StringExtensions
	{
		/// <summary>
		/// Returns the date part of a date and time text written under the invariant culture.
		/// </summary>
		public static string ToDateString(this string text)
		{
			return DateTime.Parse(text, CultureInfo.InvariantCulture).ToShortDateString();
		}

		/// <summary>
		/// Returns the value of <paramref name="name"/> among '|'-separated name=value pairs, such
		/// as "name=Lab|MSH3=LAB"; the name is matched ignoring case, and empty when absent.
		/// </summary>
		public static string GetNamedValue(this string text, string name)
		{
			foreach (string pair in text.Split('|'))
			{
				string[] parts = pair.Split(new[] { '=' }, 2);
				if (parts.Length == 2 && string.Equals(parts[0], name, StringComparison.OrdinalIgnoreCase))
					return parts[1];
			}
			return string.Empty;
		}
	}
}
