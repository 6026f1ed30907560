/*
 * Runs one KNmAutod session from the command line: it points the object at the host and port given
 * in the first two arguments, logs in with the other two, prints the results, then disposes the
 * object.
 */
namespace Client
{
    using KNmAutodBD;
    using System;

    /// <summary>
    /// Does a COM client's part: Client.exe host port user password.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmAutod server = new KNmAutod();
            IKNmAutod app = server;
            app.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = app.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            object[] data = dataOut as object[];
            // A login that returns no array prints as empty brackets.
            Console.WriteLine("ProgramLogin: " + result + " [" + (data == null ? "" : string.Join(", ", data)) + "] " + error);
            Console.WriteLine("BuscarFechaServidor: " + app.BuscarFechaServidor());
            server.Dispose();
        }
    }
}
