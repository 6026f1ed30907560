/*
 * Exercises KNmAutod end to end against the in-memory application server, reaching it only through
 * its IKNmAutod and Midas.IAppServer views. xUnit builds a new instance for every test, so each
 * test gets its own host. Most tests log in first, because the server refuses calls from a session
 * that has no user. The server's records and SQLite database are static, so data carries over
 * between tests run in one process.
 */
namespace KNmAutodBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Text;
    using Xunit;

    /// <summary>
    /// Each test opens the stand-in server on a free loopback port and uses KNmAutod through the
    /// interfaces that a COM client holds.
    /// </summary>
    public class KNmAutodTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmAutod server = new KNmAutod();
        private readonly IKNmAutod app;
        private readonly Midas.IAppServer midas;

        public KNmAutodTests()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = AppServer.Program.Open(this.port);
            this.app = this.server;
            this.midas = this.server;
            this.app.Set_Appserver("127.0.0.1", this.port.ToString());
        }

        public void Dispose()
        {
            this.host.Abort();
        }

        private object[] LogIn(string user)
        {
            object dataOut;
            string error;
            Assert.Equal(0, this.app.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            return (object[])dataOut;
        }

        private static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        private object Apply(string provider, string lines)
        {
            object ownerData = null;
            int errors;
            return this.midas.AS_ApplyUpdates(provider, Bytes(lines), 0, out errors, ref ownerData);
        }

        private string GetRecords(string provider, int count, ref object parameters, out int recsOut)
        {
            object ownerData = null;
            // A negative count asks for every matching line. The reply is UTF-8 bytes, with the
            // lines joined by newlines.
            return Encoding.UTF8.GetString((byte[])this.midas.AS_GetRecords(provider, count, out recsOut, 0, null, ref parameters, ref ownerData));
        }

        [Fact]
        public void ProgramLoginReturnsTheUser()
        {
            Assert.Equal(new object[] { "ana" }, this.LogIn("ana"));
        }

        [Fact]
        public void ProgramLoginWithAnEmptyUserFails()
        {
            object dataOut;
            string error;
            Assert.Equal(1, this.app.ProgramLogin(new object[] { "", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerClock()
        {
            this.LogIn("ana");
            Assert.InRange(this.app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AppliedRecordsComeBackFiltered()
        {
            this.LogIn("ana");
            // The server returns null here, so the assertion expects KNmAutod to hand DBNull.Value
            // to the COM caller instead.
            Assert.Equal(DBNull.Value, this.Apply("CLIENTES", "1 uno\n2 dos\n3 tres\n5 cinco"));
            int recsOut;
            // The filter is the first parameter turned into text. The value 5 becomes "5", and
            // only the line "5 cinco" contains it.
            object parameters = 5;
            Assert.Equal("5 cinco", this.GetRecords("CLIENTES", -1, ref parameters, out recsOut));
            Assert.Equal("", parameters);
            // DBNull.Value is expected to act as an empty filter. Every line then matches, and a
            // count of 2 keeps the first two lines.
            parameters = DBNull.Value;
            Assert.Equal("1 uno\n2 dos", this.GetRecords("CLIENTES", 2, ref parameters, out recsOut));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ProviderNamesAndParamsDescribeTheRecords()
        {
            this.LogIn("ana");
            this.Apply("ARTICULOS", "a\nb\nc");
            object ownerData = null;
            Assert.Contains("ARTICULOS", ((string)this.midas.AS_GetProviderNames()).Split(','));
            Assert.Equal(3, this.midas.AS_GetParams("ARTICULOS", ref ownerData));
        }

        [Fact]
        public void DataRequestJoinsTheItems()
        {
            this.LogIn("ana");
            Assert.Equal("a,1", this.midas.AS_DataRequest("X", new object[] { "a", 1 }));
            Assert.Equal("", this.midas.AS_DataRequest("X", DBNull.Value));
        }

        [Fact]
        public void RowRequestFindsAndExecuteDeletes()
        {
            this.LogIn("ana");
            this.Apply("PEDIDOS", "10 abierto\n11 cerrado\n12 cerrado");
            object ownerData = null;
            // The row request returns the first line that starts with the given text, so "11"
            // finds "11 cerrado".
            Assert.Equal(Bytes("11 cerrado"), this.midas.AS_RowRequest("PEDIDOS", Bytes("11"), 0, ref ownerData));
            object parameters = null;
            this.midas.AS_Execute("PEDIDOS", "cerrado", ref parameters, ref ownerData);
            // Execute deletes every line that contains the command text and reports the count
            // through ownerData. Both "cerrado" lines are removed, which leaves one line.
            Assert.Equal(2, ownerData);
            Assert.Equal(1, this.midas.AS_GetParams("PEDIDOS", ref ownerData));
        }

        [Fact]
        public void GenericAnswersWithUserAndCompany()
        {
            this.LogIn("ana");
            this.app.AsignaEmpresa(new object[] { "EMP1" });
            object dataOut;
            Assert.Equal(2, this.app.Generic(new object[] { "x", 7 }, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP1", "x", 7 }, dataOut);
            // The count and the reply show DBNull.Value reaching the server as a single item,
            // which comes back as an empty string after the user and company.
            Assert.Equal(1, this.app.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP1", "" }, dataOut);
        }

        [Fact]
        public void SalidasAndRmtAreRecorded()
        {
            this.LogIn("ana");
            // The SALIDAS and RMT lists are static on the server and keep lines from other tests,
            // so a unique mark picks out only this test's lines.
            string mark = Guid.NewGuid().ToString();
            this.app.ActualizarSalidas("PROG" + mark);
            Assert.Equal(2, this.app.GenerarRMT(new object[] { "R1" + mark, "R2" + mark }));
            int recsOut;
            object parameters = mark;
            Assert.Equal("PROG" + mark, this.GetRecords("SALIDAS", -1, ref parameters, out recsOut));
            parameters = mark;
            Assert.Equal("R1" + mark + "\nR2" + mark, this.GetRecords("RMT", -1, ref parameters, out recsOut));
        }

        [Fact]
        public void BuscarPathProgramaArregloNamesThePrograms()
        {
            this.LogIn("ana");
            object dataOut;
            this.app.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "-a", "U", "ana", out dataOut);
            // Each program name gets ".exe" plus a space and the parameters.
            Assert.Equal(new object[] { "nomina.exe -a", "ventas.exe -a" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLRunsStatementsAndReportsErrors()
        {
            this.LogIn("ana");
            object dataOut;
            string error;
            // IF NOT EXISTS is needed because every test in the process shares the in-memory
            // database, so the table may already exist.
            Assert.Equal(0, this.app.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS t (id INTEGER, nombre TEXT)" }, out dataOut, out error));
            Assert.Equal(0, this.app.EjecutarSQL(new object[] { "INSERT INTO t VALUES (@p1, @p2)", 42, "cuarenta" }, out dataOut, out error));
            Assert.Equal(0, this.app.EjecutarSQL(new object[] { "SELECT id, nombre FROM t WHERE id = @p1", 42 }, out dataOut, out error));
            Assert.Equal(new object[] { "42|cuarenta" }, dataOut);
            // The server catches the SQLite error and returns 1, no rows and the error message.
            Assert.Equal(1, this.app.EjecutarSQL(new object[] { "SELEC mal" }, out dataOut, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void CallBeforeLoginIsRefused()
        {
            // The server raises a fault when no user is logged in, and the test expects KNmAutod
            // to turn it into a COMException that carries the fault's message.
            COMException exception = Assert.Throws<COMException>(() => this.app.BuscarFechaServidor());
            Assert.Contains("Sesión no iniciada", exception.Message);
        }

        [Fact]
        public void LostChannelReconnectsAndLogsInAgain()
        {
            this.LogIn("ana");
            // Restarting the host ends the session, and the new session has no user. The next call
            // therefore succeeds only if KNmAutod reconnects and logs in again.
            this.host.Close();
            this.host = AppServer.Program.Open(this.port);
            object parameters = "";
            int recsOut;
            this.GetRecords("VACIO", -1, ref parameters, out recsOut);
            Assert.Equal(0, recsOut);
            this.host.Close();
            this.host = AppServer.Program.Open(this.port);
            object dataOut;
            string error;
            Assert.Equal(0, this.app.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "1" }, dataOut);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            this.LogIn("ana");
            // After Dispose, any later call is expected to fail with a COMException.
            this.server.Dispose();
            Assert.Throws<COMException>(() => this.midas.AS_GetProviderNames());
        }
    }
}
