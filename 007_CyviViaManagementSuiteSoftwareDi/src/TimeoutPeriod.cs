/*
 * Wraps one timeout unit (seconds, minutes or hours), converts between that unit and its length in
 * seconds, and shows its localized name. GetPeriods returns the three units in that order.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for TimeoutsPeriod.
	/// </summary>
	public class TimeoutPeriod
	{
		public static TimeoutPeriod[] GetPeriods()
		{
			TimeoutPeriod[] periods = new TimeoutPeriod[3];
			periods[0] = new TimeoutPeriod(TIMEOUT_PERIOD.SECONDS);
			periods[1] = new TimeoutPeriod(TIMEOUT_PERIOD.MINUTES);
			periods[2] = new TimeoutPeriod(TIMEOUT_PERIOD.HOURS);
			return periods;
		}

		private TIMEOUT_PERIOD _period;
		public TIMEOUT_PERIOD Timeout
		{
			get { return _period; }
			set { _period = value; }
		}

		public TimeoutPeriod(TIMEOUT_PERIOD period)
		{
			_period = period;
		}

		public int GetTimeoutInSeconds()
		{
			// A unit outside the three cases gives 0 seconds.
			int seconds = 0;
			switch (_period)
			{
				case TIMEOUT_PERIOD.SECONDS:
					seconds = 1;
					break;
				case TIMEOUT_PERIOD.MINUTES:
					seconds = 60;
					break;
				case TIMEOUT_PERIOD.HOURS:
					seconds = 60 * 60;
					break;
			}
			return seconds;
		}

		public TIMEOUT_PERIOD GetTimeoutFromSeconds(int seconds)
		{
			// Only the exact unit lengths map back; 120 or 0, for example, gives HOURS.
			switch (seconds)
			{
				case 1:
					return TIMEOUT_PERIOD.SECONDS;
				case 60:
					return TIMEOUT_PERIOD.MINUTES;
				case 3600:
					return TIMEOUT_PERIOD.HOURS;
				default:
					// default is HOURS
					return TIMEOUT_PERIOD.HOURS;
			}
		}

		public override string ToString()
		{
			// Any unit other than seconds or minutes shows the hours text.
			if (_period == TIMEOUT_PERIOD.SECONDS)
			{
				return L10n.GetString("TimeoutPeriod.Seconds");
			}
			else if (_period == TIMEOUT_PERIOD.MINUTES)
			{
				return L10n.GetString("TimeoutPeriod.Minutes");
			}
			else // _period == TIMEOUT_PERIOD.HOURS
			{
				return L10n.GetString("TimeoutPeriod.Hours");
			}
		}
	}
}
