// Stand-in for a NIST daytime server (RFC 867) on loopback, for Virtual.GetNistTime's runs and tests.
// A plain stand-in, no real service: each connection gets one NIST-format line and is closed.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class DaytimeServer : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public int Port { get; }
    // The UTC time served; null = the real current UTC time.
    public DateTime? Time { get; set; }

    public DaytimeServer(DateTime? time = null)
    {
        Time = time;
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static string Line(DateTime t) =>
        $"\n{(int)(t.Date - new DateTime(1858, 11, 17)).TotalDays} {t.ToString("yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)} 00 0 0 500.0 UTC(NIST) * \n";

    void Serve()
    {
        try
        {
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    byte[] b = Encoding.ASCII.GetBytes(Line(Time ?? DateTime.UtcNow));
                    try { client.GetStream().Write(b, 0, b.Length); } catch (Exception) { }
                }
        }
        catch (Exception) { } // listener stopped
    }

    public void Dispose() => listener.Stop();
}
