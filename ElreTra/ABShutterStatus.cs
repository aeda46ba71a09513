namespace ElreTra
{
	/// <summary>
	/// <p>SHUTTER STATUS </p><p>&nbsp;</p>
	/// <p>&nbsp;Status value for shutters in information report message&nbsp;</p>
	/// <p>&nbsp;See the structure of Information Report message&nbsp;</p>
	/// </summary>
	public enum ABShutterStatus : byte
	{
		/// <summary>
		/// Values start at 0x01, so a zero or default byte matches no named status.
		/// </summary>
		UP_STOP		   = 0x01,
		UP_RUNNING		= 0x02,
		DOWN_STOP		= 0x03,
		DOWN_RUNNING	= 0x04,
		HALFWAY		   = 0x05,
	}
}
