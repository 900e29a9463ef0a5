/*
 * Turns a bool that marks a group into the group or user label when the target is a string, or
 * into the matching icon when the target is an image source; other targets get the value back
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LaunchPad.WebConsole.Resources;


namespace LaunchPad.WebConsole.Converters
{
	public class UserTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
				object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a bool; any other value makes the cast throw.
			bool isGroup = (bool)value;

			if (targetType == typeof(string))
			{
				return isGroup ? MobilityWebConsoleStringResources.GroupType : MobilityWebConsoleStringResources.UserType;
			}
			else if (targetType == typeof(ImageSource))
			{
				return isGroup ? new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/userGroup16.png", UriKind.RelativeOrAbsolute)) : new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/UsersNormal.png", UriKind.RelativeOrAbsolute));
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			// Conversion runs one way only.
			throw new NotSupportedException();
		}
	}
}
