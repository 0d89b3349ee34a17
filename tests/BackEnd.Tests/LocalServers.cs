/*
 * Starts local servers for the tests and tells when they accept connections. Each server takes a
 * port from FreePort in a property initializer, which runs before its constructor, so the port is
 * known when the server process or listener starts. The process-backed servers then poll with
 * WaitFor until a TCP connect to that port succeeds. Tests read what the servers received (mails
 * from the maildir, lines from the log file, or request bodies kept in memory), and Dispose stops
 * each server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BackEnd.Tests
{
    /// <summary>Servers on 127.0.0.1 that the tests talk to.</summary>
    internal static class LocalServers
    {
        /// <summary>
        /// Binding port 0 lets the operating system pick an unused loopback port; stopping the
        /// listener releases it so the server started next can bind it.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls the condition every 20 ms and returns true as soon as it holds, at once if it
        /// already does. It returns false only when a check fails after more than the given
        /// seconds, so the default of 20 gives about a thousand checks.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed.TotalSeconds > seconds) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>Debian's aiosmtpd, a real SMTP server, keeping each mail in a maildir.</summary>
    internal sealed class SmtpTestServer : IDisposable
    {
        private readonly Process _process;
        public int Port { get; } = LocalServers.FreePort();
        /// <summary>
        /// A new Guid per instance keeps each server's mail apart from every other server's.
        /// </summary>
        public string Maildir { get; } = Path.Combine(Path.GetTempPath(), "maildir-" + Guid.NewGuid());

        public SmtpTestServer()
        {
            // aiosmtpd's Mailbox handler stores each message in a maildir at the given path, and a
            // maildir puts newly delivered mail in its new subfolder, which Mails reads.
            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m aiosmtpd -n -l 127.0.0.1:{Port} -c aiosmtpd.handlers.Mailbox {Maildir}") { UseShellExecute = false });
            // A connect that succeeds means aiosmtpd is accepting; until then the attempt throws
            // SocketException and the poll tries again.
            LocalServers.WaitFor(() =>
            {
                try { using (new TcpClient("127.0.0.1", Port)) return true; }
                catch (SocketException) { return false; }
            });
        }

        /// <summary>
        /// Returns the full text of each delivered mail; before the first delivery the folder may
        /// not exist, and the list is then empty.
        /// </summary>
        public List<string> Mails()
        {
            var folder = Path.Combine(Maildir, "new");
            var mails = new List<string>();
            if (Directory.Exists(folder))
                foreach (var file in Directory.GetFiles(folder)) mails.Add(File.ReadAllText(file));
            return mails;
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // is ignored here.
            try { _process.Kill(); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>A stand-in server of stubs/ (a Python script given a port and a log file).</summary>
    internal sealed class StandInServer : IDisposable
    {
        private readonly Process _process;
        public int Port { get; } = LocalServers.FreePort();
        /// <summary>
        /// GetTempFileName creates the file empty, so Lines returns an empty list rather than
        /// failing before the script writes anything.
        /// </summary>
        public string Log { get; } = Path.GetTempFileName();
        public string Url => $"http://127.0.0.1:{Port}";

        public StandInServer(string script, params string[] arguments)
        {
            // The repository root is taken as five folders above TestDatabase.Folder, and the
            // script is looked up in its stubs folder.
            var root = Path.GetFullPath(Path.Combine(TestDatabase.Folder, "..", "..", "..", "..", ".."));
            // The script gets the port and the log path first, then the extra arguments joined by
            // spaces, so an argument holding a space reaches it as two.
            _process = Process.Start(new ProcessStartInfo("python3",
                $"{Path.Combine(root, "stubs", script)} {Port} {Log} {string.Join(" ", arguments)}") { UseShellExecute = false });
            LocalServers.WaitFor(() =>
            {
                try { using (new TcpClient("127.0.0.1", Port)) return true; }
                catch (SocketException) { return false; }
            });
        }

        /// <summary>
        /// Reads the whole log at the time of the call; lines written later need another call.
        /// </summary>
        public List<string> Lines() => new List<string>(File.ReadAllLines(Log));

        public void Dispose()
        {
            try { _process.Kill(); } catch (InvalidOperationException) { }
        }
    }

    /// <summary>An HTTP listener that keeps each request body and answers with the given reply.</summary>
    internal sealed class HttpTestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public int Port { get; } = LocalServers.FreePort();
        /// <summary>
        /// Filled on the serving thread under a lock on the list itself.
        /// </summary>
        public List<string> Bodies { get; } = new List<string>();
        /// <summary>
        /// Called on the serving thread with each request body. It may be replaced after the server
        /// starts, and by default every request gets an empty body.
        /// </summary>
        public Func<string, string> Reply { get; set; } = body => "";

        public HttpTestServer()
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            // A background thread serves requests so the constructor returns at once and the
            // thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>
        /// Handles one request at a time: it reads the body, records it, writes the reply and
        /// closes the response. After Dispose closes the listener, GetContext throws, the exception
        /// is swallowed, and IsListening, now false, ends the loop.
        /// </summary>
        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    var context = _listener.GetContext();
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (Bodies) Bodies.Add(body);
                    var reply = System.Text.Encoding.UTF8.GetBytes(Reply(body));
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
                catch (Exception) { }
            }
        }

        public void Dispose() => _listener.Close();
    }
}
