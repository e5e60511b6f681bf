/*
 * Exercises KEd3pcoe over net.tcp against AppServerService, whose answers are computed from its
 * input, so each expected value can be traced through that service's code. xUnit builds a new
 * instance of this class for every test, so each test gets its own host on a fresh port, which is
 * aborted afterwards. The provider store and process counter are static, so they outlast a host
 * restart within the process. Connect gives a client with no login, which the service refuses for
 * most calls. Login also sends ProgramLogin.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KEd3pcoeBD;
using Xunit;

namespace KEd3pcoeBD.Tests
{
    /// <summary>
    /// Goes through KEd3pcoe as the desktop program does, against the stand-in server opened in
    /// this process on a free port. The stand-in's store is shared, so each test uses its own providers.
    /// </summary>
    public class KEd3pcoeTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public KEd3pcoeTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped before the host
            // opens, so that port is free for it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port);
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for client sessions to close as Close
            // would.
            host.Abort();
        }

        /// <summary>
        /// The server keeps the user per session, so calls from this client fault until
        /// ProgramLogin succeeds in its session.
        /// </summary>
        KEd3pcoe Connect()
        {
            var server = new KEd3pcoe();
            server.Set_Appserver("127.0.0.1", port.ToString());
            return server;
        }

        /// <summary>
        /// The name "ana" is not empty, so the server returns 0 and stores it as this session's
        /// user.
        /// </summary>
        KEd3pcoe Login()
        {
            var server = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return server;
        }

        /// <summary>
        /// The server's packets are UTF-8 bytes of the rows joined with "\n", so this gives back
        /// that joined text.
        /// </summary>
        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLogin_GivesUserData_OrOneWithError()
        {
            var server = Connect();
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // A second Connect is a separate session; an empty name makes the server return 1 with
            // its message.
            Assert.Equal(1, Connect().ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("A user is required", error);
        }

        [Fact]
        public void ProviderData_WrittenIsReadBackAndExecuteRemovesRows()
        {
            Midas.IAppServer server = Login();
            object owner = null, parameters = new object[0];
            int errors, recs;
            // The server returns null here, and the test expects the caller to receive
            // DBNull.Value instead.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Orders", Encoding.UTF8.GetBytes("a1\na2\nb1"), 0, out errors, ref owner));
            Assert.Equal(0, errors);

            // Of the rows a1, a2 and b1, only those containing "a" are kept, and Count -1 means no
            // limit, so the result is "a1\na2" with 2 records.
            Assert.Equal("a1\na2", Text(server.AS_GetRecords("Orders", -1, out recs, 0, "a", ref parameters, ref owner)));
            Assert.Equal(2, recs);
            Assert.Contains("Orders", ((string)server.AS_GetProviderNames()).Split(','));
            // AS_GetParams answers with the provider's row count: a1, a2, b1 gives 3.
            Assert.Equal(3, server.AS_GetParams("Orders", ref owner));
            Assert.Equal("b1", Text(server.AS_RowRequest("Orders", "b1", 0, ref owner)));

            // Every row containing "a" is removed, leaving only b1, so the count drops to 1.
            server.AS_Execute("Orders", "a", ref parameters, ref owner);
            Assert.Equal(1, server.AS_GetParams("Orders", ref owner));
        }

        [Fact]
        public void VariantInput_IsNormalisedBeforeTheCall()
        {
            Midas.IAppServer server = Login();
            object owner = null;
            int errors, recs;
            server.AS_ApplyUpdates("Items", Encoding.UTF8.GetBytes("x1"), 0, out errors, ref owner);

            object parameters = DBNull.Value;
            // A null CommandText matches every row, because the server treats it as "". The test
            // also expects a DBNull Params to come back as "".
            Assert.Equal("x1", Text(server.AS_GetRecords("Items", -1, out recs, 0, null, ref parameters, ref owner)));
            Assert.Equal("", parameters);
            parameters = 7;
            server.AS_GetRecords("Items", -1, out recs, 0, null, ref parameters, ref owner);
            Assert.Equal(1, recs);

            // The test expects DBNull Data to reach the server as an empty join and a plain string
            // to fail with InvalidCastException.
            Assert.Equal("", server.AS_DataRequest("Items", DBNull.Value));
            Assert.Equal("p,q", server.AS_DataRequest("Items", new object[] { "p", "q" }));
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("Items", "p"));
        }

        [Fact]
        public void SessionCalls_ReachTheServer()
        {
            var server = Login();
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
            // The test expects DBNull to arrive as the one-element array [""], which the server
            // echoes with its length 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);

            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("P01");
            server.AsignaEmpresa(new object[] { "E1" });
            server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "x", "A", "ana", out dataOut);
            // Each program code becomes type/user/code?params, for example "A/ana/P01?x".
            Assert.Equal(new object[] { "A/ana/P01?x", "A/ana/P02?x" }, (object[])dataOut);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_AnswersOrGivesError()
        {
            var server = Login();
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("No SQL text", error);
        }

        [Fact]
        public void Procesar_ThenProgresoReportsThatProcess()
        {
            var server = Login();
            object dataOut;
            string error;
            Assert.Equal(0, server.Procesar(new object[] { "job" }, out dataOut, out error));
            // Process numbers come from a counter shared by all sessions, so the number is read
            // back rather than assumed.
            object number = ((object[])dataOut)[0];
            Assert.Equal(0, server.Progreso(new object[] { number }, out dataOut, out error));
            // Each Progreso call adds 25, capped at 100, so the first call after Procesar gives
            // 25.
            Assert.Equal(new object[] { number, 25 }, (object[])dataOut);
        }

        [Fact]
        public void ServiceFaults_ReachTheCallerAsCOMException()
        {
            object dataOut, owner = null, parameters = DBNull.Value;
            int recs;
            // The server's fault messages are expected to reach the caller unchanged inside a
            // COMException.
            Assert.Equal("No login in this session", Assert.Throws<COMException>(() => Connect().Generic(DBNull.Value, out dataOut)).Message);
            Assert.Equal("Unknown provider Nobody", Assert.Throws<COMException>(() => Login().AS_GetRecords("Nobody", -1, out recs, 0, "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void LostSession_IsRebuiltWithTheLoginReplayed_ExceptForAS_Execute()
        {
            var reader = Login();
            var sql = Login();
            var executor = Login();
            object owner = null, parameters = DBNull.Value, dataOut;
            int errors, recs;
            string error;
            reader.AS_ApplyUpdates("Lost", Encoding.UTF8.GetBytes("r1"), 0, out errors, ref owner);

            // Reopening the host on the same port drops every session, while the static store
            // still holds "r1". The test expects the reader and SQL calls to succeed, but
            // AS_Execute to fail.
            host.Close();
            host = AppServerService.Open(port);

            Assert.Equal("r1", Text(reader.AS_GetRecords("Lost", -1, out recs, 0, "", ref parameters, ref owner)));
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Throws<COMException>(() => executor.AS_Execute("Lost", "r", ref parameters, ref owner));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var server = Login();
            server.Dispose();
            object dataOut;
            // Once disposed, the client is expected to fail every call with COMException.
            Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut));
        }
    }
}
