// Stand-in for the game's web servers (www.api.example, www.stats.example, media.example, games.example).
// Clients reach it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT), so each request keeps its own host:
// a GET serves content/<host>/<path>, and a POST is recorded and answered "0" (saved).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

public static class GameServer
{
    public static readonly List<string> posts = new List<string>();

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        Start(port);
        Console.WriteLine("Game server stand-in on port " + port + "; Ctrl+C stops it.");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }

    public static void Start(int port)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        new System.Threading.Thread(() => Serve(listener, Path.Combine(AppContext.BaseDirectory, "content"))) { IsBackground = true }.Start();
    }

    private static void Serve(HttpListener listener, string content)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            string place = request.Url.Host + request.Url.LocalPath;
            byte[] answer = Encoding.UTF8.GetBytes("0");
            if (request.HttpMethod == "POST")
            {
                string line = "POST " + place + " " + WebUtility.UrlDecode(new StreamReader(request.InputStream).ReadToEnd());
                lock (posts) { posts.Add(line); }
                Console.WriteLine(line);
            }
            else
            {
                string file = Path.Combine(content, request.Url.Host, request.Url.LocalPath.TrimStart('/'));
                bool found = File.Exists(file);
                answer = found ? File.ReadAllBytes(file) : new byte[0];
                context.Response.StatusCode = found ? 200 : 404;
                Console.WriteLine("GET " + place + " " + context.Response.StatusCode);
            }
            context.Response.OutputStream.Write(answer);
            context.Response.Close();
        }
    }
}
