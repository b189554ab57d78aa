using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GbConvert
{
    // Declares a managed prototype for the unmanaged function.
    [ComVisible(false)]
    internal delegate void CallFromGLDelegate(string arg);

    public class GEDLogger
    {
        public GEDLogger(String fileName)
        {
            // Create the file.
            FileStream fs = new FileStream(fileName, FileMode.Create);
            // Redirect the out Console stream
            log = new StreamWriter(fs);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static bool CallFromGL(String arg)
        {
            try
            {
                Console.Write(arg);
            }
            catch
            {
                // This catch-all is necessary, because unhandled exceptions can't
                // be propagated back to GrowthLine.
                return false;
            }
            return true;
        }

        ~GEDLogger()
        {
        }

        public void Close()
        {
            log.Close();
        }

        public StreamWriter log;
    }
}
