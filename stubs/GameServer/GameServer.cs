// Stand-in for the game's server (GetDemoLevels.php), which Analytics asks for a demo build's level count
// and tells of purchases. It listens on this machine's loopback address, answers "Type=Min" and
// "Type=Max" with the counts it was started with, answers anything else "OK" and keeps what it is sent.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

public sealed class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly int minLevels, maxLevels;
    readonly List<string> requests = new List<string>();

    /// <summary>The address to give Analytics.AnalyticURL: queries are appended to it.</summary>
    public string Url { get; }

    public GameServer(int minLevels, int maxLevels)
    {
        this.minLevels = minLevels;
        this.maxLevels = maxLevels;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Url = "http://127.0.0.1:" + port + "/GetDemoLevels.php?";
        listener.BeginGetContext(Answer, null);
    }

    /// <summary>The queries received so far, oldest first.</summary>
    public string[] Requests { get { lock (requests) return requests.ToArray(); } }

    void Answer(IAsyncResult result)
    {
        HttpListenerContext context;
        try { context = listener.EndGetContext(result); }
        catch (Exception) { return; }
        listener.BeginGetContext(Answer, null);
        string query = context.Request.Url.Query.TrimStart('?');
        lock (requests) requests.Add(query);
        string type = context.Request.QueryString["Type"];
        string body = type == "Min" ? minLevels.ToString() : type == "Max" ? maxLevels.ToString() : "OK";
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
