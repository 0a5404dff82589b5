// Stand-ins, not the real servers: one program that starts the SQL Server stand-in (SqlServer.cs)
// and the SMS web service stand-in (SmsServis.cs). With a command after its own arguments it runs
// that command once both listen, then stops with the command's exit code; without, it runs until stopped.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using StandIns;

var sql = new SqlServer();
foreach (var script in new[] { "Erp.sql", "SadakatKarti.sql" })
    sql.RunScript(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, script)));
var tds = new TcpListener(IPAddress.Loopback, 14330);
tds.Start();
new Thread(() =>
{
    while (true)
    {
        var client = tds.AcceptTcpClient();
        new Thread(() => sql.Serve(client)) { IsBackground = true }.Start();
    }
}) { IsBackground = true }.Start();
new SmsServis().Start("http://127.0.0.1:18080/");
Console.WriteLine("SQL Server stand-in on 127.0.0.1:14330, SMS service stand-in on http://127.0.0.1:18080/");
if (args.Length == 0)
    Thread.Sleep(Timeout.Infinite);
var command = Process.Start(args[0], args[1..]);
command.WaitForExit();
return command.ExitCode;
