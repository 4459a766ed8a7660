using System;
using System.Diagnostics;

namespace TorsaNor.Utilities
{
    /// <summary>
    /// Every caught exception is reported here, called as HandleException.GlobalError(ex) or as
    /// ex.GlobalError().
    /// </summary>
    public static class HandleException
    {
        public static void GlobalError(this Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }
}
