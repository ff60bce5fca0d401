/*
 * Creates the Shockwave Flash COM object and exits with the upper 16 bits of its reported version,
 * or 0 on failure.
 */
using System;

namespace FlashVersionChecker
{
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                ShockwaveFlashObjects.ShockwaveFlashClass sfl = new ShockwaveFlashObjects.ShockwaveFlashClass();            
                int version = sfl.FlashVersion();
                return version >> 16;
            }
            catch(Exception e)
            {
               // Any exception, including failure to create the COM object, gives exit code 0.
               return 0;
            }
        }
    }
}
