using System;

public class TimeHelper
{
	/// <summary>
	/// Now, in milliseconds since 1970-01-01 UTC.
	/// </summary>
	public static long getCurTimeInMillySecond()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
