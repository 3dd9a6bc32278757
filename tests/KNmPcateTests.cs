using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmPcateBD;
using Xunit;

/// <summary>
/// Calls the library as a COM caller does, against the stand-in application server hosted on a
/// loopback port of this process.
/// </summary>
public class KNmPcateTests : IDisposable
{
    /// <summary>
    /// The tests expect this text at the end of the COMException message when a call that does not
    /// retry finds its session gone.
    /// </summary>
    private const string Lost = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// The log holds one line per server operation. A call that never reached the server leaves no
    /// line, which is what the DoesNotContain checks rely on.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly AppServerStandIn server;
    private readonly int port;
    /// <summary>
    /// Not readonly, because LoseConnection replaces it.
    /// </summary>
    private ServiceHost host;
    private readonly KNmPcate k = new KNmPcate();
    /// <summary>
    /// owner is never set except in AS_GetParams_SendsOwnerData, so the logs print OwnerData as an
    /// empty last field, as in "AS_ApplyUpdates(P,delta,0,)".
    /// </summary>
    private object data, owner;
    private string error;
    private int count;

    public KNmPcateTests()
    {
        // Port 0 makes the system pick a free port. The listener is stopped so the host can bind
        // that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // Any provider other than P or Q makes the server throw a FaultException.
        server = new AppServerStandIn(new[] { "P", "Q" }, log);
        host = server.Open(port, "KNmPcateWCF");
    }

    public void Dispose()
    {
        host.Close();
    }

    private int Login(string user)
    {
        // Set_Appserver is repeated on every Login, so a test may log in more than once.
        k.Set_Appserver("localhost:" + port, "KNmPcateWCF");
        // The server answers 0 when the first item is a non-empty user and 1 when it is empty. It
        // echoes the items back, password "clave" included.
        return k.ProgramLogin(new object[] { user, "clave" }, out data, out error);
    }

    /// <summary>
    /// Drops the session: the host is closed and opened again on the same port.
    /// </summary>
    private void LoseConnection()
    {
        // The same server object is opened again, so the log keeps its earlier lines across the
        // restart.
        host.Close();
        host = server.Open(port, "KNmPcateWCF");
    }

    private int Logins()
    {
        // Splitting gives one more piece than there are matches: a log with two ProgramLogin lines
        // splits into three pieces, so the result is 2.
        return log.ToString().Split(new[] { "ProgramLogin(" }, StringSplitOptions.None).Length - 1;
    }

    [Fact]
    public void ProgramLogin_ReturnsTheServersResult()
    {
        Assert.Equal(0, Login("usuario"));
        Assert.Equal(new object[] { "usuario", "clave" }, data);
        // An empty user gives 1 with the server's failure text in error.
        Assert.Equal(1, Login(""));
        Assert.Equal("Usuario vacío", error);
    }

    [Fact]
    public void Generic_SendsTheItems()
    {
        Login("usuario");
        Assert.Equal(2, k.Generic(new object[] { "a", 7 }, out data));
        Assert.Equal(new object[] { "a", 7 }, data);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServersClock()
    {
        Login("usuario");
        // The server runs in this process, so its clock matches the test's clock within the
        // one-minute window.
        Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_ReachesTheServer()
    {
        Login("usuario");
        k.ActualizarSalidas("PRG01");
        Assert.Contains("ActualizarSalidas(PRG01)", log.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsTheServersArray()
    {
        Login("usuario");
        k.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "x=1", "A", "usuario", out data);
        Assert.Equal(new object[] { "A/usuario/PRG01?x=1", "A/usuario/PRG02?x=1" }, data);
    }

    [Fact]
    public void GenerarRMT_ReturnsTheServersResult()
    {
        Login("usuario");
        Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresa_ReachesTheServer()
    {
        Login("usuario");
        k.AsignaEmpresa(new object[] { "EMP1" });
        Assert.Contains("AsignaEmpresa(EMP1)", log.ToString());
    }

    [Fact]
    public void EjecutarSQL_ReturnsTheServersResult()
    {
        Login("usuario");
        Assert.Equal(0, k.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "SELECT 1" }, data);
    }

    [Fact]
    public void AS_GetRecords_SendsTheParamsAndClearsThem()
    {
        Login("usuario");
        object parameters = new object[] { "a", "b" };
        // count is the server's Params.Length, here 2. The library then hands parameters back as
        // "", even though the server does not change them.
        Assert.Equal("P:SELECT:a,b", k.AS_GetRecords("P", -1, out count, 0, "SELECT", ref parameters, ref owner));
        Assert.Equal(2, count);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_ApplyUpdates_NullReplyIsDBNull()
    {
        Login("usuario");
        // The server returns null, and the library turns it into DBNull.Value.
        Assert.Same(DBNull.Value, k.AS_ApplyUpdates("P", "delta", 0, out count, ref owner));
        Assert.Equal(0, count);
        Assert.Contains("AS_ApplyUpdates(P,delta,0,)", log.ToString());
    }

    [Fact]
    public void AS_DataRequest_ReturnsTheServersValue()
    {
        Login("usuario");
        Assert.Equal("Q:a,b", k.AS_DataRequest("Q", new object[] { "a", "b" }));
    }

    [Fact]
    public void AS_GetProviderNames_ReturnsTheServersProviders()
    {
        Login("usuario");
        Assert.Equal("P,Q", k.AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams_SendsOwnerData()
    {
        Login("usuario");
        owner = "dueño";
        Assert.Equal("P:dueño", k.AS_GetParams("P", ref owner));
    }

    [Fact]
    public void AS_RowRequest_SendsTheRow()
    {
        Login("usuario");
        Assert.Equal("P:fila:2", k.AS_RowRequest("P", "fila", 2, ref owner));
    }

    [Fact]
    public void AS_Execute_ReachesTheServer()
    {
        Login("usuario");
        object parameters = "a";
        k.AS_Execute("P", "UPDATE", ref parameters, ref owner);
        Assert.Contains("AS_Execute(P,UPDATE,a,)", log.ToString());
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        Login("usuario");
        k.Dispose();
        // After Dispose the call throws before reaching the server, so nothing is logged.
        Assert.Throws<COMException>(() => k.GenerarRMT(new object[] { 1 }));
        Assert.DoesNotContain("GenerarRMT", log.ToString());
    }

    [Fact]
    public void DBNullAndSingleValues_AreSentAsArrays()
    {
        Login("usuario");
        // DBNull is sent as a one-item array holding "", so Generic returns length 1 and echoes
        // {""}.
        Assert.Equal(1, k.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
        Assert.Equal("P:", k.AS_DataRequest("P", DBNull.Value));
        object parameters = 5;
        // The null CommandText shows as the empty field in "P::5", and the single value 5 is sent
        // wrapped as {5}, so count is 1.
        Assert.Equal("P::5", k.AS_GetRecords("P", -1, out count, 0, null, ref parameters, ref owner));
        Assert.Equal(1, count);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_DataRequest_OtherThanArrayOrDBNull_FailsTheCast()
    {
        // There is no Login here: the cast fails in the library before any server is contacted.
        Assert.Throws<InvalidCastException>(() => k.AS_DataRequest("P", "no es arreglo"));
    }

    [Fact]
    public void Fault_ArrivesAsCOMException()
    {
        Login("usuario");
        // The server's FaultException message comes through unchanged as the COMException message.
        COMException ex = Assert.Throws<COMException>(() => k.AS_GetParams("X", ref owner));
        Assert.Equal("Proveedor desconocido: X", ex.Message);
    }

    [Fact]
    public void LostConnection_RetryingCallsReconnectAndReplayTheLogin()
    {
        Login("usuario");
        LoseConnection();
        // EjecutarSQL and AS_GetRecords reconnect and replay the stored login once per lost
        // session, so the login count goes from 1 to 2 to 3.
        Assert.Equal(0, k.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "SELECT 1" }, data);
        Assert.Equal(2, Logins());
        LoseConnection();
        object parameters = "a";
        Assert.Equal("P:SELECT:a", k.AS_GetRecords("P", -1, out count, 0, "SELECT", ref parameters, ref owner));
        Assert.Equal(3, Logins());
    }

    [Fact]
    public void LostConnection_OtherCallsRaiseCOMException()
    {
        Login("usuario");
        LoseConnection();
        // Generic and AS_Execute do not replay the login. They throw, the login count stays at 1,
        // and Generic never reaches the server.
        Assert.EndsWith(Lost, Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out data)).Message);
        LoseConnection();
        object parameters = "a";
        Assert.Throws<COMException>(() => k.AS_Execute("P", "UPDATE", ref parameters, ref owner));
        Assert.Equal(1, Logins());
        Assert.DoesNotContain("Generic", log.ToString());
    }

    [Fact]
    public void LostConnection_ReplayedLoginThatFails_RaisesItsError()
    {
        Login("");
        LoseConnection();
        // The stored login was made with an empty user. The replay fails, and its error text
        // becomes the exception message instead of a return code.
        Assert.Equal("Usuario vacío", Assert.Throws<COMException>(() => k.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error)).Message);
    }

    [Fact]
    public void LostConnection_ProgramLoginReturnsZeroWithTheMessage()
    {
        Login("usuario");
        LoseConnection();
        // Even after the session is lost, ProgramLogin returns 0 and sets data to 0 with a
        // non-empty message rather than throwing.
        Assert.Equal(0, k.ProgramLogin(new object[] { "usuario" }, out data, out error));
        Assert.Equal(0, data);
        Assert.NotEmpty(error);
    }
}
