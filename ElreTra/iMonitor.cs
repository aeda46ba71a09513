using System;

namespace ElreTra
{
	/// <summary>
	/// Monitor Interface 
	/// </summary>
	/// This class is a simple interface to provide a monitor for viewing and analyzing BRIBELIA Bus
	/// messages. 
	public interface iMonitor
	{
		// pass a message from the bus
		void receiveMe(Byte[] data) ;
		void log(String data);
		/// <summary>
		/// The sending flag marks which direction the logged TCP bytes travelled.
		/// </summary>
		void logTCP(Byte[] data, Boolean sending);
      void debugLog(String data);
	}
}
