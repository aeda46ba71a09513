using ElreTra;

namespace NORVORA
{
    /// <summary>
    /// Parametri di un ricevitore IR: dove sta sul bus e come legge il telecomando.
    /// </summary>
    public class devParameters
    {
        public byte address;
        public byte line;
        public byte branch;
        public byte subbranch;
        /// <summary>
        /// Together with toggle, must match an auto-learned key before frmCommandDetails accepts
        /// it.
        /// </summary>
        public byte remoteaddress;
        public byte carrier;
        public bool toggle;
        public ABIRTolerance tolerance;
    }
}
