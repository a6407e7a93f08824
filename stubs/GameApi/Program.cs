// Stand-in for the game's web API server, which cannot be had here: answers the two calls that
// DataManager makes (register a user, create a configuration) on 127.0.0.1.
//   dotnet run --project stubs/GameApi -- [port]   (then start the game with --api http://127.0.0.1:<port>/)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("game API stand-in on http://127.0.0.1:" + port + "/");
        int nextUser = 1, nextConfiguration = 1;
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            JsonObject request;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
                try { request = JsonNode.Parse(reader.ReadToEnd()) as JsonObject ?? new JsonObject(); }
                catch (Exception) { request = new JsonObject(); }
            JsonObject response = null;
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "POST" && path == "/api/users/")
            {
                int suffix = nextUser++;
                response = new JsonObject { ["game_username"] = request["game_username"]?.ToString(), ["game_username_suffix"] = suffix, ["token"] = Guid.NewGuid().ToString("N") };
            }
            else if (context.Request.HttpMethod == "POST" && path == "/api/configurations/")
            {
                response = request.DeepClone().AsObject();
                response["id"] = nextConfiguration++;
                response["game_username"] = "";
                response["game_username_suffix"] = "";
            }
            Console.WriteLine(context.Request.HttpMethod + " " + path + " " + request.ToJsonString() + " -> " + (response == null ? 404 : 201));
            context.Response.StatusCode = response == null ? 404 : 201;
            byte[] body = Encoding.UTF8.GetBytes(response == null ? "{}" : response.ToJsonString());
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
