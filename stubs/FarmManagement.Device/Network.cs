// Stands in for the phone's internet connection: a tiny local HTTP listener answering the app's
// connectivity check (NetworkState reads its address from FARMMANAGEMENT_CONNECTIVITY_URL).
// While it is off, the check fails and the app is offline.
using System.Net;
using System.Net.Sockets;

namespace FarmManagement.Device;

public sealed class Network
{
    public const string UrlSetting = "FARMMANAGEMENT_CONNECTIVITY_URL";
    HttpListener listener;
    readonly string url;

    public Network()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        Environment.SetEnvironmentVariable(UrlSetting, url);
    }

    public bool Online => listener != null;

    public void SetOnline(bool online)
    {
        if (online == Online) return;
        if (!online)
        {
            listener.Close();
            listener = null;
            return;
        }
        listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        _ = Serve(listener);
    }

    static async Task Serve(HttpListener listener)
    {
        try
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
        catch (Exception) when (!listener.IsListening) { }
    }
}
