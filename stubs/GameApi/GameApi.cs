// Stand-in for the game's backend server (not available here): listens on 127.0.0.1:7070, keeps the
// last {data, user_id} posted to each /api/<endpoint> per user_id, and answers
// GET /api/get_player_data/<uuid> with the last player_online profile (404 when there is none).
// Requests may come through it as a proxy, with the full URL in the request line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class GameApi
{
    public static readonly Dictionary<string, Dictionary<string, string>> posts = new Dictionary<string, Dictionary<string, string>>();
    static TcpListener listener;

    public static void Main()
    {
        Start();
        Console.WriteLine("Game API stand-in listening on http://127.0.0.1:7070");
        Thread.Sleep(Timeout.Infinite);
    }

    public static int Start(int port = 7070)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(() => Accept(listener));
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Stop()
    {
        listener?.Stop();
        listener = null;
        lock (posts)
        {
            posts.Clear();
        }
    }

    static async Task Accept(TcpListener own)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await own.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            string[] request = ReadLine(stream).Split(' ');
            int length = 0;
            for (string header = ReadLine(stream); header.Length > 0; header = ReadLine(stream))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(header.Substring(15).Trim());
                }
            }
            byte[] body = new byte[length];
            stream.ReadExactly(body);
            int api = request.Length > 1 ? request[1].IndexOf("/api/") : -1;
            string endpoint = api < 0 ? "" : request[1].Substring(api + 5);
            (int status, string answer) = Answer(request[0], endpoint, Encoding.UTF8.GetString(body));
            Console.WriteLine(request[0] + " /api/" + endpoint + " " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request")
                + "\r\nContent-Type: application/json\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head);
            stream.Write(bytes);
        }
    }

    static (int, string) Answer(string method, string endpoint, string body)
    {
        lock (posts)
        {
            if (method == "GET" && endpoint.StartsWith("get_player_data/"))
            {
                string uuid = endpoint.Substring(16);
                return posts.TryGetValue(uuid, out Dictionary<string, string> user) && user.TryGetValue("player_online", out string profile)
                    ? (200, profile) : (404, "{\"error\":\"no player " + uuid + "\"}");
            }
            if (method != "POST")
            {
                return (404, "{\"error\":\"not found\"}");
            }
            try
            {
                JsonElement post = JsonDocument.Parse(body).RootElement;
                string user_id = post.GetProperty("user_id").GetString();
                if (!posts.ContainsKey(user_id))
                {
                    posts[user_id] = new Dictionary<string, string>();
                }
                posts[user_id][endpoint] = post.GetProperty("data").GetString();
                return (200, "{\"status\":\"ok\"}");
            }
            catch (Exception e)
            {
                return (400, "{\"error\":\"" + e.GetType().Name + "\"}");
            }
        }
    }

    static string ReadLine(Stream stream)
    {
        StringBuilder line = new StringBuilder();
        for (int c = stream.ReadByte(); c >= 0 && c != '\n'; c = stream.ReadByte())
        {
            if (c != '\r')
            {
                line.Append((char)c);
            }
        }
        return line.ToString();
    }
}
