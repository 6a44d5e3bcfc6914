// Stand-in for the game's time server littlegametime.php: answers the current Unix time as
// base64 of AdInfo's JSON, as HttpRequestManager decodes it (base64, UTF-8, JsonUtility).
// Plain HTTP/1.1 on 127.0.0.1 only, one request a connection; any other path gets 404.
// Settings (environment variables, read at each answer): GAME_TIME_SERVER_SHOW_INTERS ("false"
// answers showInters false; default true), GAME_TIME_SERVER_CHINA_VIEW and
// GAME_TIME_SERVER_MOREGAME (chinaView and moregame; default empty).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class TimeServer
{
    static TcpListener m_Listener;

    public static int Start(int port)
    {
        m_Listener = new TcpListener(IPAddress.Loopback, port);
        m_Listener.Start();
        var listener = m_Listener;
        new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        if (m_Listener != null)
        {
            m_Listener.Stop();
            m_Listener = null;
        }
    }

    static void Serve(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(client));
        }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] parts = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }

                string path = parts.Length > 1 ? parts[1].Split('?')[0] : string.Empty;
                bool found = parts[0] == "GET" && path == "/littlegametime.php";
                string body = found
                    ? Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(new
                    {
                        time = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                        showInters = !"false".Equals(Environment.GetEnvironmentVariable("GAME_TIME_SERVER_SHOW_INTERS"), StringComparison.OrdinalIgnoreCase),
                        chinaView = Environment.GetEnvironmentVariable("GAME_TIME_SERVER_CHINA_VIEW") ?? "",
                        moregame = Environment.GetEnvironmentVariable("GAME_TIME_SERVER_MOREGAME") ?? "",
                    }))
                    : "Not Found";
                byte[] bytes = Encoding.ASCII.GetBytes(body);
                string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: "
                    + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(bytes);
            }
            catch (IOException) { }
        }
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_TIME_SERVER_PORT");
        int port = TimeServer.Start(string.IsNullOrEmpty(arg) ? 8080 : int.Parse(arg));
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }
}
