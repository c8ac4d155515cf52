using System;

/// <summary>
/// The game's clock: the device's clock moved by the offset to the server's clock once the server has told its time.
/// </summary>
public static class ServerTime
{
	#region Members
	public static TimeSpan m_Offset = TimeSpan.Zero;
	#endregion

	public static DateTime Now
	{
		// The offset stays zero until the server's time arrives, so until then this is the device
		// clock.
		get { return DateTime.Now + m_Offset; }
	}

	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow + m_Offset; }
	}
}
