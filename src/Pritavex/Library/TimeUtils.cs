using Pritavex.Core;

namespace Pritavex.Library
{
	/// <summary>In-game clock helpers.</summary>
	public static class TimeUtils
	{
		/// <summary>
		/// Moves the in-game clock forward to the next time the day shows hours:minutes:seconds
		/// (time never runs back; asking for the current time leaves it unchanged).
		/// </summary>
		public static void TimeSpecification(int hours, int minutes, int seconds)
		{
			GameManager gm = Singleton<GameManager>.Instance;
			double day = gm.SecondsInFullDay;
			double target = (hours + minutes / 60.0 + seconds / 3600.0) * gm.SecondsInHour;
			double delta = (target - gm.CurrentTime % day) % day;
			if (delta < 0) delta += day;
			gm.saveData._currentTime += delta;
		}
	}
}
