// Stand-in for the application server behind IKNmAutodWCF, which is a whole server program and is
// not rebuilt here. It keeps records as text lines in memory and runs SQL on an in-memory SQLite
// database, so that every KNmAutod operation can be used end to end.
namespace AppServer
{
    using KNmAutodBD.ServiceReference;
    using Mono.Data.Sqlite;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Threading;
    using System.Xml;

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Open(port);
            Console.WriteLine("AppServer listening on net.tcp://127.0.0.1:" + port + "/IKNmAutodWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            ServiceHost host = new ServiceHost(typeof(KNmAutodService));
            host.AddServiceEndpoint(typeof(IKNmAutodWCF), binding, "net.tcp://127.0.0.1:" + port + "/IKNmAutodWCF");
            host.Open();
            return host;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmAutodService : IKNmAutodWCF
    {
        private static readonly Dictionary<string, List<string>> Records = new Dictionary<string, List<string>>();
        private static readonly SqliteConnection Database = OpenDatabase();
        private string user;
        private string company;

        private static SqliteConnection OpenDatabase()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            return connection;
        }

        /// <summary>Returns the provider's lines, created empty on first use, after checking the login.</summary>
        private List<string> Lines(string providerName)
        {
            this.CheckLogin();
            List<string> lines;
            if (!Records.TryGetValue(providerName, out lines))
            {
                lines = new List<string>();
                Records[providerName] = lines;
            }
            return lines;
        }

        private void CheckLogin()
        {
            if (this.user == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static byte[] Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (name == "")
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            this.user = name;
            pDataOUT = new object[] { name };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Records)
            {
                this.Lines(ProviderName).AddRange(Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filter = Convert.ToString(Params[0]);
            List<string> found;
            lock (Records)
            {
                found = this.Lines(ProviderName).Where(line => line.Contains(filter)).Take(Count >= 0 ? Count : int.MaxValue).ToList();
            }
            RecsOut = found.Count;
            return Bytes(string.Join("\n", found));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            this.CheckLogin();
            lock (Records)
            {
                return string.Join(",", Records.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Records)
            {
                return this.Lines(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string start = Encoding.UTF8.GetString((byte[])Row);
            lock (Records)
            {
                string line = this.Lines(ProviderName).FirstOrDefault(l => l.StartsWith(start));
                return line == null ? null : Bytes(line);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Records)
            {
                OwnerData = this.Lines(ProviderName).RemoveAll(line => line.Contains(CommandText));
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.CheckLogin();
            pDataOUT = new object[] { this.user, this.company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (Records)
            {
                this.Lines("SALIDAS").Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.CheckLogin();
            string suffix = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe" + suffix)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            lock (Records)
            {
                this.Lines("RMT").AddRange(pDataIN.Select(item => Convert.ToString(item)));
            }
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.CheckLogin();
            this.company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.CheckLogin();
            List<object> rows = new List<object>();
            try
            {
                lock (Database)
                {
                    using (SqliteCommand command = new SqliteCommand(Convert.ToString(pDataIN[0]), Database))
                    {
                        for (int i = 1; i < pDataIN.Length; i++)
                        {
                            command.Parameters.AddWithValue("@p" + i, pDataIN[i]);
                        }
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                object[] columns = new object[reader.FieldCount];
                                reader.GetValues(columns);
                                rows.Add(string.Join("|", columns));
                            }
                        }
                    }
                }
            }
            catch (SqliteException exception)
            {
                pDataOUT = new object[0];
                pStError = exception.Message;
                return 1;
            }
            pDataOUT = rows.ToArray();
            pStError = "";
            return 0;
        }
    }
}
