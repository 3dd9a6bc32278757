/*
 * Runs every KNmPcate operation once, in a fixed order, against the server named on the command
 * line, and prints each result. The arguments are host:port, service name, user and provider.
 * Set_Appserver and ProgramLogin come first, the same order the tests use before any other call.
 * The ref values param and owner are shared across calls, so a later call receives whatever an
 * earlier one left in them.
 */
using System;
using KNmPcateBD;

namespace Example
{
    /// <summary>
    /// Plays the COM caller: Example HOST:PORT SERVICE USER PROVIDER
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // This runs before the try, so with fewer than four arguments the
            // IndexOutOfRangeException is not caught and printed.
            string user = args[2], provider = args[3];
            try
            {
                using (KNmPcate k = new KNmPcate())
                {
                    // owner starts as null, and param starts as the user for AS_GetRecords.
                    object data, owner = null, param = user;
                    string error;
                    int errors, recs;
                    k.Set_Appserver(args[0], args[1]);
                    Console.WriteLine("ProgramLogin: " + k.ProgramLogin(new object[] { user }, out data, out error) + " " + error);
                    Console.WriteLine("Generic: " + k.Generic(new object[] { user, provider }, out data) + " " + Show(data));
                    Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
                    k.ActualizarSalidas(user);
                    Console.WriteLine("ActualizarSalidas: done");
                    k.BuscarPathProgramaArreglo(new object[] { provider }, user, "U", user, out data);
                    Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
                    Console.WriteLine("GenerarRMT: " + k.GenerarRMT(new object[] { user, provider }));
                    k.AsignaEmpresa(new object[] { provider });
                    Console.WriteLine("AsignaEmpresa: done");
                    Console.WriteLine("EjecutarSQL: " + k.EjecutarSQL(new object[] { "SELECT " + user }, out data, out error) + " " + Show(data) + " " + error);
                    Console.WriteLine("AS_GetProviderNames: " + k.AS_GetProviderNames());
                    Console.WriteLine("AS_GetRecords: " + k.AS_GetRecords(provider, -1, out recs, 0, "SELECT " + user, ref param, ref owner) + " (" + recs + ")");
                    Console.WriteLine("AS_ApplyUpdates: " + k.AS_ApplyUpdates(provider, user, 0, out errors, ref owner) + " (" + errors + ")");
                    Console.WriteLine("AS_DataRequest: " + k.AS_DataRequest(provider, new object[] { user }));
                    Console.WriteLine("AS_GetParams: " + k.AS_GetParams(provider, ref owner));
                    Console.WriteLine("AS_RowRequest: " + k.AS_RowRequest(provider, user, 1, ref owner));
                    // param reaches AS_Execute as an empty string, not the user. The tests show
                    // that AS_GetRecords hands Params back as "".
                    k.AS_Execute(provider, "UPDATE " + user, ref param, ref owner);
                    Console.WriteLine("AS_Execute: done");
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed. The tests show that server faults and lost sessions
                // arrive here as a COMException.
                Console.WriteLine(ex.Message);
            }
        }

        private static string Show(object data)
        {
            // Arrays print as {a,b}, and a null element prints as empty. Convert.ToString turns a
            // null value into "". A nested array prints as its type name, because string.Join uses
            // ToString.
            return data is object[] ? "{" + string.Join(",", (object[])data) + "}" : Convert.ToString(data);
        }
    }
}
