namespace ElreTra
{	
	// delegate for messages received
	//
	public delegate void ackEventHandler(object sender, MsgEventArgs e);
}
