// Stands for the part of the desktop program that loads KEd3pcoe: it connects, logs in, asks for
// the server's date and, through Midas.IAppServer, for the provider names, then closes the channel.
// Usage: Host.exe <host> <port> <user>
using System;
using KEd3pcoeBD;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            var server = new KEd3pcoe();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = server.ProgramLogin(new object[] { args.Length > 2 ? args[2] : "" }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result != 0)
                return 1;
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: " + ((Midas.IAppServer)server).AS_GetProviderNames());
            server.Dispose();
            return 0;
        }
    }
}
