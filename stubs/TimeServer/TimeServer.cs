// Stands in for the game's time server (NetworkManager's TIME_SERVER_URL): a GET of /sgs/getUnixTime, sent straight or
// through it as an HTTP proxy (HTTP_PROXY=http://127.0.0.1:PORT), answers {"server_time":SECONDS} from this machine's
// clock; any other path answers 404. It listens on 127.0.0.1 only. Start: dotnet run --project stubs/TimeServer [PORT]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class TimeServer
{
    public static void Main(string[] args)
    {
        TcpListener listener = Start(args.Length > 0 ? int.Parse(args[0]) : 8642);
        Console.WriteLine("time server on http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on the loopback port (0 picks a free one) until the listener is stopped.</summary>
    public static TcpListener Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                        Answer(client.GetStream());
            }
            catch (SocketException) { } // stopped
            catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(Stream stream)
    {
        var reader = new StreamReader(stream);
        string[] request = (reader.ReadLine() ?? "").Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine())) { } // headers
        bool time = request.Length > 1 && request[1].EndsWith("/sgs/getUnixTime");
        string body = time ? "{\"server_time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}" : "not found";
        byte[] reply = Encoding.ASCII.GetBytes((time ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
            "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
        stream.Write(reply, 0, reply.Length);
    }
}
