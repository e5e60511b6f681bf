// Stand-in for the application server, which is not part of this project and can't be had here:
// a plain in-memory implementation of IKEd3pcoeWCF that lets the library's code run. It has no
// database; every answer is computed from what it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KEd3pcoeBD.ServiceReference;

namespace AppServer
{
    // Mono's host sends a FaultException's own message only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKEd3pcoeWCF
    {
        /// <summary>One store for the whole server: provider name to its rows.</summary>
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        /// <summary>Started processes: number to percent done.</summary>
        static readonly Dictionary<int, int> processes = new Dictionary<int, int>();
        static int lastProcess;

        string user;
        string company;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKEd3pcoeWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/IKEd3pcoeWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            Open(port);
            Console.WriteLine("Listening on net.tcp://127.0.0.1:" + port + "/IKEd3pcoeWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static string Show(object value)
        {
            if (value is object[] items)
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            if (value is byte[] packet)
                return "packet(" + Text(packet).Replace("\n", " | ") + ")";
            return Convert.ToString(value);
        }

        static string Text(object value)
        {
            return value is byte[] packet ? Encoding.UTF8.GetString(packet) : Convert.ToString(value);
        }

        static byte[] Packet(IEnumerable<string> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows));
        }

        /// <summary>Logs the call and refuses it while the session has no login.</summary>
        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " user=" + user + " company=" + company + ": " + string.Join(", ", args.Select(Show)));
            if (user == null)
                throw new FaultException("No login in this session");
        }

        static List<string> Rows(string provider)
        {
            List<string> rows;
            if (!providers.TryGetValue(provider ?? "", out rows))
                throw new FaultException("Unknown provider " + provider);
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin: " + Show(pDataIN));
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "A user is required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor user=" + user);
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<string>();
                providers[ProviderName].AddRange(Text(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            lock (providers)
            {
                var rows = Rows(ProviderName).Where(r => r.Contains(CommandText ?? "")).ToList();
                if (Count != -1)
                    rows = rows.Take(Count).ToList();
                RecsOut = rows.Count;
                return Packet(rows);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            lock (providers)
                return Packet(Rows(ProviderName).Where(r => r == Text(Row)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params);
            lock (providers)
                Rows(ProviderName).RemoveAll(r => r.Contains(CommandText ?? ""));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(pStTipUsua + "/" + pStCodUsua + "/" + code + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "No SQL text";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar", pDataIn);
            lock (processes)
            {
                processes[++lastProcess] = 0;
                pDataOut = new object[] { lastProcess };
            }
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso", pDataIn);
            int number = Convert.ToInt32(pDataIn[0]);
            pDataOut = null;
            pStError = "";
            lock (processes)
            {
                if (!processes.ContainsKey(number))
                {
                    pStError = "Unknown process " + number;
                    return 1;
                }
                processes[number] = Math.Min(100, processes[number] + 25);
                pDataOut = new object[] { number, processes[number] };
            }
            return 0;
        }
    }
}
