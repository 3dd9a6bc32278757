// Stand-in for the application server, a whole host program that can't be had here. It serves the
// IKNmPcateWCF contract on net.tcp so the library can run: each answer is built from what the call
// received, and each call writes one line naming the operation and its arguments.
using System;
using System.IO;
using System.ServiceModel;
using KNmPcateBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKNmPcateWCF
    {
        private readonly string[] providers;
        private readonly TextWriter log;

        public AppServerStandIn(string[] providers, TextWriter log)
        {
            this.providers = providers;
            this.log = log;
        }

        /// <summary>
        /// Starts serving at net.tcp://localhost:port/name.
        /// </summary>
        public ServiceHost Open(int port, string name)
        {
            ServiceHost host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IKNmPcateWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + name);
            host.Open();
            return host;
        }

        /// <summary>
        /// Usage: AppServer PORT NAME PROVIDER... ; runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            string[] names = new string[args.Length - 2];
            Array.Copy(args, 2, names, 0, names.Length);
            new AppServerStandIn(names, Console.Out).Open(int.Parse(args[0]), args[1]);
            Console.WriteLine("Serving net.tcp://localhost:" + args[0] + "/" + args[1] + "; stop with Ctrl+C");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private void Write(string operation, params object[] arguments)
        {
            log.WriteLine(operation + "(" + Join(arguments) + ")");
        }

        /// <summary>
        /// Hands the items back; returns 1 with the failure text when the first item is empty.
        /// </summary>
        private static int Answer(object[] items, string failure, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = items;
            pStError = items.Length == 0 || string.IsNullOrEmpty(Convert.ToString(items[0])) ? failure : "";
            return pStError == "" ? 0 : 1;
        }

        private static string Join(object[] items)
        {
            return items == null ? "" : string.Join(",", Array.ConvertAll(items, i => i is object[] ? "{" + Join((object[])i) + "}" : Convert.ToString(i)));
        }

        private void Serve(string providerName)
        {
            if (Array.IndexOf(providers, providerName) < 0)
                throw new FaultException("Proveedor desconocido: " + providerName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Write("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Serve(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Write("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Serve(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + ":" + CommandText + ":" + Join(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Write("AS_DataRequest", ProviderName, Data);
            Serve(ProviderName);
            return ProviderName + ":" + Join(Data);
        }

        public object AS_GetProviderNames()
        {
            Write("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Write("AS_GetParams", ProviderName, OwnerData);
            Serve(ProviderName);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Write("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Serve(ProviderName);
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Write("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Serve(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Write("ProgramLogin", pDataIN);
            return Answer(pDataIN, "Usuario vacío", out pDataOUT, out pStError);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Write("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Write("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Write("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Write("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Write("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Write("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Write("EjecutarSQL", pDataIN);
            return Answer(pDataIN, "Sentencia vacía", out pDataOUT, out pStError);
        }
    }
}
