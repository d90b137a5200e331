// Stand-in for SQL Server: serves db/MyTday.sql over TDS on localhost (see TdsServer.cs).
// Options: --port N (1433), --schema FILE (db/MyTday.sql), --data FILE (a SQLite file; in memory when not given).
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 1433;
            string schema = Path.Combine("db", "MyTday.sql");
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--schema") schema = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
                else throw new ArgumentException("unknown option " + args[i]);
            }
            TdsServer server = new TdsServer(schema, data);
            server.Start(port);
            Console.WriteLine("SQL Server stand-in listening on localhost:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
