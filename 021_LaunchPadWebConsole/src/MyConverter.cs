/*
 * Turns a bool into the text "yes" or "no" for display. ConvertBack returns its input unchanged
 * rather than parsing the text back.
 */
using System;
using System.Windows.Data;




namespace LaunchPad.WebConsole
{ 
	public class MyConverter:IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// This statement returns back the Converted value
            return (((bool)value == false) ? "no" : "yes");
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// In general its not necessary to write ConvertBack
			return value;
		}
	}
}
