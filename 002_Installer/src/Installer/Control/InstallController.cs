using System.Collections.Generic;

namespace Installer.Control
{
    internal class InstallController
    {
        /// <summary>
        /// Names are stored upper-case because the uninstaller compares them against upper-cased
        /// file names.
        /// </summary>
        protected static List<string> GetListOfFilesThatShouldNotBeRemoved()
        {
            // Prevents the un-installer from deleting files not to be removed
            return new List<string> 
            {
                "OVERRIDE_USERFOLDER_LOCATION.TXT",  
                "OVERRIDE_PROCESS_MONITOR.TXT"  ,
                "USE_ADO.TXT" ,
                "DI_API_CONNECT_METHOD.TXT"    
            };
        }
    }
}
