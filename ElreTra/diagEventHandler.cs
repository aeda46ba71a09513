namespace ElreTra
{	
	// delegate for diag tool
	//
	public delegate void diagEventHandler(object sender, MsgEventArgs e);
}
