/*
 * Holds one shared instance of BRIBELIA232 and an iMonitor reference. init recreates the instance
 * if stop cleared it, then passes on the port; stop swallows any exception.
 */
namespace ElreTra
{
    public static class Plant
    {

        public static BRIBELIA232 ab = new BRIBELIA232(); //public perché eventle ne possono avere bisogno

        public static iMonitor mon;
        public static void init( string porta )
        {
            if ( ab == null ) ab = new BRIBELIA232();
            ab.init( porta );
        }
        public static void stop()
        {
            try
            {
                if ( ab != null )
                {
                    ab.Stop();
                    ab = null;
                }
                if ( mon != null )
                    mon = null;
            }
            catch
            {
            }
        }
    }
}
