namespace ElreTra
{	
// delegate for messages received
//
public delegate void msgEventHandler(object sender, MsgEventArgs e); 
			
// delegate for params
//
public delegate void paramsEventHandler(object sender, ParamsMsgEventArgs e);

// delegate for stored
//
public delegate void storedEventHandler(object sender, storedMsgEventArgs e);

}
