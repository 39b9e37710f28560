namespace IxlaVel.Gaming.Engine
{
	/// <summary>
	/// A measured download speed in bytes per second, with a rough class for logs.
	/// </summary>
	public struct SpeedCheckResult
	{
		public double Speed;
		/// <summary>"None", "Slow" (below 64 KB/s), "Medium" (below 1 MB/s) or "Fast".</summary>
		public string Class;

		public static string ClassOf(double speed)
		{
			if (speed <= 0)
			{
				return "None";
			}
			if (speed < 64 * 1024)
			{
				return "Slow";
			}
			if (speed < 1024 * 1024)
			{
				return "Medium";
			}
			return "Fast";
		}
	}
}
