/*
 * Resource keys, all prefixed TargetDevice_, for the device platforms a policy configuration can
 * target, plus an Unknown entry.
 */
namespace Mobile.WinUI
{
	public class ConfigTargetTypes
	{
		public const string General = "TargetDevice_General";
		public const string Apple = "TargetDevice_Apple";
		public const string Android = "TargetDevice_Android";
		public const string Microsoft = "TargetDevice_Microsoft";
		public const string RIM = "TargetDevice_RIM";
        public const string ThinkSlate = "TargetDevice_ThinkSlate"; 
		public const string Unknown = "TargetDevice_Unknown";
	}
}
