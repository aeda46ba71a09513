namespace ElreTra
{	
// delegate for eavesdropping messages
//
public delegate void assignedEventHandler(object sender, AssignedMsgEventArgs e); 
}
