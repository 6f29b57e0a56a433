using System;
using System.Collections.Generic;

namespace DalvoVel
{
    public static class ExceptionHelper
    {
        public static int LineNumber(this Exception e)
        {
            int linenum = 0;
            try
            {
                // The first frame with a line number is the one nearest the throw.
                linenum = Convert.ToInt32(e.StackTrace.Substring(e.StackTrace.IndexOf(":line") + 5).Split('\r', '\n')[0]);
            }
            catch
            {
                //Stack trace is not available!
            }
            return linenum;
        }
    }
}
