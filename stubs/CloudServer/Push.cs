// Stand-in for the meeting cloud's push server, whiteboard channel and content source.
// Push: /websocket/message?securityKey=..&deviceType=.. ; a second connection of the same account
// makes the server refuse the earlier one (E_LOGIN_FROM_OTHER_DEVICE) and close it; "callMsg"
// signalling is relayed to the other connected clients. The notices that other parties (a meeting's
// host, the web portal, an administrator) push are sent by the test-only POST /test/push?id=<account
// id>, whose body is the message.
// Whiteboard: /whiteboard/{id}?securityKey=.. ; "line" goes to the other members of that whiteboard,
// stamped with its sender's id ("id@DESK", "id@BRUCE" for deviceType 7), "clear" to every member.
// Content source: the last image posted to upload, its size and sequence through query/querySize.
// Every message is {"type":"...","content":...}.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

public static class Push
{
    private const int E_INVALIDATE_SECURITY_KEY = 1;
    private const int E_LOGIN_FROM_OTHER_DEVICE = 2;

    private class Client
    {
        public WebSocket Socket;
        public string Account = "";
        public SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    private static readonly List<Client> pushClients = new List<Client>();
    private static readonly Dictionary<string, List<Client>> boards = new Dictionary<string, List<Client>>();
    private static readonly object contentLock = new object();
    private static byte[] contentImage;
    private static long contentSeq;

    public static void Map(WebApplication app, CloudState state)
    {
        app.Map("/websocket/message", async (HttpContext ctx) =>
        {
            Client client = await Accept(ctx, state);
            if (client == null)
            {
                return;
            }
            List<Client> earlier;
            lock (pushClients)
            {
                earlier = pushClients.Where(c => c.Account == client.Account).ToList();
                pushClients.RemoveAll(c => c.Account == client.Account);
                pushClients.Add(client);
            }
            foreach (Client old in earlier)
            {
                await Refuse(old, E_LOGIN_FROM_OTHER_DEVICE);
            }
            await Receive(client, async (text, message) =>
            {
                if ((string)message["type"] == "callMsg")
                {
                    List<Client> others;
                    lock (pushClients)
                    {
                        others = pushClients.Where(c => c != client).ToList();
                    }
                    foreach (Client other in others)
                    {
                        await Send(other, text);
                    }
                }
            });
            lock (pushClients)
            {
                pushClients.Remove(client);
            }
        });

        app.Map("/whiteboard/{id}", async (HttpContext ctx, string id) =>
        {
            Client client = await Accept(ctx, state);
            if (client == null)
            {
                return;
            }
            string sender = client.Account + (ctx.Request.Query["deviceType"] == "7" ? "@BRUCE" : "@DESK");
            lock (boards)
            {
                if (!boards.ContainsKey(id))
                {
                    boards[id] = new List<Client>();
                }
                boards[id].Add(client);
            }
            await Receive(client, async (text, message) =>
            {
                string type = (string)message["type"];
                if (type == "line" && message["content"] is JsonObject line)
                {
                    line["id"] = sender;
                    text = message.ToJsonString();
                }
                else if (type != "clear")
                {
                    return;
                }
                List<Client> recipients;
                lock (boards)
                {
                    recipients = boards[id].Where(c => c != client || type == "clear").ToList();
                }
                foreach (Client recipient in recipients)
                {
                    await Send(recipient, text);
                }
            });
            lock (boards)
            {
                boards[id].Remove(client);
            }
        });

        app.MapPost("/test/push", async (HttpRequest request) =>
        {
            string text = await new StreamReader(request.Body).ReadToEndAsync();
            List<Client> clients;
            lock (pushClients)
            {
                clients = pushClients.Where(c => c.Account == request.Query["id"]).ToList();
            }
            foreach (Client client in clients)
            {
                await Send(client, text);
            }
            return Results.Text(clients.Count.ToString());
        });

        app.MapPost("/contentsource/rest/v1/upload", async (HttpRequest request) =>
        {
            MemoryStream body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            lock (contentLock)
            {
                contentImage = body.ToArray();
                contentSeq++;
            }
            return Results.Ok();
        });

        app.MapGet("/contentsource/rest/v1/querySize", () =>
        {
            lock (contentLock)
            {
                return Results.Json(new { size = contentImage == null ? 0 : contentImage.Length, seq = contentSeq });
            }
        });

        app.MapGet("/contentsource/rest/v1/query", () =>
        {
            lock (contentLock)
            {
                return contentImage == null ? Results.NotFound() : Results.Bytes(contentImage, "image/png");
            }
        });
    }

    /// <summary>
    /// Opens the websocket; a key the cloud does not know is refused and closed (null).
    /// </summary>
    private static async Task<Client> Accept(HttpContext ctx, CloudState state)
    {
        if (!ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = 400;
            return null;
        }
        Client client = new Client();
        client.Socket = await ctx.WebSockets.AcceptWebSocketAsync();
        string account = state.UserOfKey(ctx.Request.Query["securityKey"].ToString());
        if (account == null)
        {
            await Refuse(client, E_INVALIDATE_SECURITY_KEY);
            return null;
        }
        client.Account = account;
        return client;
    }

    private static async Task Refuse(Client client, int error)
    {
        await Send(client, "{\"type\":\"refused\",\"content\":" + error + "}");
        try
        {
            await client.Socket.CloseOutputAsync(WebSocketCloseStatus.PolicyViolation, "refused", CancellationToken.None);
        }
        catch (Exception)
        {
        }
    }

    private static async Task Send(Client client, string text)
    {
        await client.SendLock.WaitAsync();
        try
        {
            await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception)
        {
        }
        finally
        {
            client.SendLock.Release();
        }
    }

    /// <summary>
    /// Hands each text message to handle until the client closes or is gone.
    /// </summary>
    private static async Task Receive(Client client, Func<string, JsonObject, Task> handle)
    {
        byte[] buffer = new byte[64 * 1024];
        StringBuilder text = new StringBuilder();
        try
        {
            while (true)
            {
                WebSocketReceiveResult result = await client.Socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
                text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                if (result.EndOfMessage)
                {
                    string message = text.ToString();
                    text.Clear();
                    if (JsonNode.Parse(message) is JsonObject json)
                    {
                        await handle(message, json);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        if (client.Socket.State == WebSocketState.Open || client.Socket.State == WebSocketState.CloseReceived)
        {
            try
            {
                await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
            catch (Exception)
            {
            }
        }
    }
}
