namespace ElreTra
{
	// delegate for messages received
	//
	public delegate void engagedEventHandler(object sender, EngagedMsgEventArgs e);
}
