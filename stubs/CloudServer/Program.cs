// Stands in for the meeting cloud, which can't be had here: answers the REST paths the client's
// RestUris builds and the web pages its server config points at, from the in-memory CloudState.
// Push.Map adds the push and whiteboard channels.
// Run: dotnet CloudServer.dll --urls https://127.0.0.1:18443 (certificate from the
// ASPNETCORE_Kestrel__Certificates__Default__Path/KeyPath environment variables).
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var state = new CloudState(Path.Combine(AppContext.BaseDirectory, "seed.json"));
app.UseWebSockets();

const string P = "/api/rest/v3/en/";

// Runs a handler under the state lock; a CloudError becomes {errorCode, userMessage} with its status.
IResult Run(Func<object> handler)
{
    lock (state)
    {
        try
        {
            object result = handler();
            return result as IResult ?? Results.Json(result);
        }
        catch (CloudError e)
        {
            return Results.Json(new { errorCode = e.Code, userMessage = e.Message }, statusCode: e.Status);
        }
    }
}

async Task<JsonObject> Body(HttpRequest request)
{
    string text = await new StreamReader(request.Body).ReadToEndAsync();
    return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text).AsObject();
}

string Str(JsonObject o, string name) => o[name]?.ToString() ?? "";
int Port(HttpRequest request) => request.Host.Port ?? request.HttpContext.Connection.LocalPort;
// This cloud's own https address, as the client reaches it.
string Https(HttpRequest request) => "https://localhost:" + Port(request);

object LoginReply(Account a, string key) => new
{
    id = a.Id,
    userProfile = new { id = a.Id, displayName = a.DisplayName, cellPhone = a.Login, email = a.Email, profilePicture = "", roundPicture = "", validate = false },
    userDevice = new { id = a.DeviceId, displayName = a.DeviceName },
    securityKey = key,
    resolution = state.Media["resolution"]?.ToString(),
    frameRate = (int)state.Media["frameRate"],
    rxResolution = state.Media["rxResolution"]?.ToString(),
    rxFrameRate = (int)state.Media["rxFrameRate"],
    nemoNumber = a.Number,
    userInEnterprise = true
};

object UserLogin(JsonObject body)
{
    var account = state.CheckPassword(Str(body, "account"), Str(body, "password"));
    return LoginReply(account, state.IssueKey("user", account.Id));
}

app.MapGet("/", () => "meeting cloud stand-in");

// ---- login and logout
app.MapPost(P + "login", async (HttpRequest r) => { var b = await Body(r); return Run(() => UserLogin(b)); });
app.MapPost("/api/rest/v3/bruce/loginv2", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        if (Str(b, "account") != "")
        {
            return UserLogin(b);
        }
        var device = state.RoomDevices.FirstOrDefault(d => d.Sn == Str(b, "deviceSn") && string.Equals(d.Model, Str(b, "model"), StringComparison.OrdinalIgnoreCase))
            ?? throw new CloudError(400, CloudState.USER_NO_EXIST, "unknown device");
        string key = state.IssueKey("device", device.Id);
        return new { securityKey = key, sn = device.Sn, number = device.Number, id = device.Id, name = device.DisplayName };
    });
});
app.MapPost(P + "anonymous/login", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        string name = Str(b, "deviceDisplayName");
        if (name == "")
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "display name missing");
        }
        long id = state.NewId();
        string key = state.IssueKey("guest", id);
        return new
        {
            id,
            userProfile = new { id, displayName = name, cellPhone = "", email = "", profilePicture = "", roundPicture = "", validate = false },
            userDevice = new { id, displayName = name },
            securityKey = key,
            userInEnterprise = false
        };
    });
});
IResult Logout(HttpRequest r, long uid) => Run(() =>
{
    var session = state.Auth(r);
    if (session.Id != uid)
    {
        throw new CloudError(403, CloudState.PERMISSION_DENIED, "not your session");
    }
    state.Sessions.Remove(r.Query["securityKey"]);
    return new { };
});
app.MapPost(P + "{uid:long}/logout", (HttpRequest r, long uid) => Logout(r, uid));
app.MapPost(P + "sdk/{uid:long}/logout", (HttpRequest r, long uid) => Logout(r, uid));

// ---- what a login fetches
app.MapGet(P + "getServerConfig", (HttpRequest r) => Run(() =>
{
    state.Auth(r);
    int port = Port(r);
    string https = Https(r), page = https + "/page/";
    return new
    {
        accessServer = "wss://localhost:" + port, logServer = https, contentSourceServer = https, vodUpload = https, aiUpload = https,
        albumServerClearPrefix = https + "/album/", vodBrokerHost = https, semanticServer = https,
        conferenceControlUrl = page + "control", shareCenterUrl = page + "share", pcclientLiveEntryUrl = page + "live/",
        pcScheduledMeetingUrl = page + "schedule?", pcEditScheduledMeetingUrl = page + "schedule/edit?", pcJoinMeetingUrl = page + "join?",
        pcInviteMeetingUrl = page + "invite?", pcHostMeetingUrl = page + "host?", pcEditLiveUrl = page + "live/edit?",
        pcCalendarUrl = page + "calendar?", pcMeetingDetailUrl = page + "meeting?",
        netTestServer = new { ip = "127.0.0.1", port }
    };
}));
Account OwnAccount(HttpRequest r, long uid)
{
    var account = state.AccountOf(state.Auth(r));
    return account.Id == uid ? account : throw new CloudError(403, CloudState.PERMISSION_DENIED, "not your account");
}
app.MapGet(P + "user/{uid:long}/nemos", (HttpRequest r, long uid) => Run(() =>
{
    var a = OwnAccount(r, uid);
    return new[] { new { id = a.DeviceId, displayName = a.DeviceName } };
}));
app.MapGet(P + "user/{uid:long}/cloudMeetingRooms", (HttpRequest r, long uid) => Run(() =>
    state.Rooms.Where(room => room.OwnerId == OwnAccount(r, uid).Id).Select(room => new
    {
        id = room.Id, meetingNumber = room.Number, password = room.Password, displayName = room.DisplayName,
        meetingControlPassword = room.MeetingControlPassword, autoMute = room.AutoMute
    }).ToList()));
app.MapGet(P + "device/{did:long}/nemo_number", (HttpRequest r, long did) => Run(() =>
{
    state.Auth(r);
    return (object)state.Accounts.FirstOrDefault(a => a.DeviceId == did)?.Number
        ?? state.RoomDevices.FirstOrDefault(d => d.Id == did)?.Number
        ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown device");
}));
void CheckDevice(HttpRequest r, long did)
{
    var session = state.Auth(r);
    long own = session.Kind == "user" ? state.AccountOf(session).DeviceId : session.Id;
    if (own != did)
    {
        throw new CloudError(403, CloudState.PERMISSION_DENIED, "not your device");
    }
}
app.MapGet(P + "device/{did:long}/configs", (HttpRequest r, long did) => Run(() => { CheckDevice(r, did); return state.DeviceConfig(did); }));
app.MapPut(P + "device/{did:long}/configs", async (HttpRequest r, long did) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        CheckDevice(r, did);
        var config = state.DeviceConfig(did)["config"].AsObject();
        var values = b["config"] as JsonObject ?? b;
        foreach (var (name, value) in values.ToList())
        {
            config[name] = value?.DeepClone();
        }
        return new { };
    });
});
app.MapGet(P + "clientcustomization", (HttpRequest r) => Run(() =>
    state.CustomConfigs.TryGetValue(r.Query["customizedkey"].ToString(), out var config) ? config
        : throw new CloudError(404, CloudState.NOT_FOUND, "unknown customer key")));

// ---- before a call
app.MapGet(P + "callUrlInfoV2", (HttpRequest r) => Run(() => { state.Auth(r); return state.CallUrlInfo(r.Query["number"]); }));
app.MapGet(P + "sdk/callUrlInfo", (HttpRequest r) => Run(() => { state.Auth(r); return state.CallUrlInfo(r.Query["number"]); }));
app.MapGet(P + "meetingrooms/{code}/callUrlInfo", (HttpRequest r, string code) => Run(() =>
{
    state.Auth(r);
    return state.ShareCodes.TryGetValue(code, out var number) ? state.CallUrlInfo(number)
        : throw new CloudError(404, CloudState.NOT_FOUND, "unknown share code");
}));
app.MapPost(P + "cloudmeeting/validation", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        state.Auth(r);
        var room = state.FindRoom(Str(b, "meetingNumber")) ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown meeting");
        if (room.Password != "" && room.Password != Str(b, "password"))
        {
            throw new CloudError(400, CloudState.PASSWORD_WRONG, "wrong meeting password");
        }
        return new { };
    });
});

// ---- account
app.MapPut(P + "password/", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        string login = Str(b, "account"), code = Str(b, "verificationCode");
        Account account;
        if (code != "")
        {
            account = state.FindAccount(login) ?? throw new CloudError(400, CloudState.USER_NO_EXIST, "no such user");
            state.CheckCode("resetpwd", login, code);
        }
        else
        {
            account = state.CheckPassword(login, Str(b, "password"));
        }
        if (Str(b, "newPassword") == "")
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "new password missing");
        }
        account.Password = Str(b, "newPassword");
        return new { };
    });
});
app.MapPost(P + "verificationCode", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        string phone = Str(b, "phone"), action = r.Query["action"];
        if (phone == "")
        {
            throw new CloudError(400, CloudState.PHONE_EMPTY, "phone missing");
        }
        bool known = state.FindAccount(phone) != null;
        if (action == "register" && known)
        {
            throw new CloudError(400, CloudState.ALREADY_EXISTS, "already registered");
        }
        if (action == "resetpwd" && !known)
        {
            throw new CloudError(400, CloudState.NOT_REGISTERED, "not registered");
        }
        state.IssueCode(action, phone);
        return new { };
    });
});
app.MapGet(P + "verificationCode", (HttpRequest r) => Run(() =>
{
    state.CheckCode(r.Query["action"], r.Query["phone"], r.Query["verificationCode"]);
    return new { };
}));
app.MapPost(P + "register", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        string phone = Str(b, "loginIdentifier"), name = b["user"] is JsonObject u ? Str(u, "displayName") : "";
        if (phone == "" || name == "" || Str(b, "password") == "")
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "missing field");
        }
        if (state.FindAccount(phone) != null)
        {
            throw new CloudError(400, CloudState.ALREADY_EXISTS, "already registered");
        }
        state.CheckCode("register", phone, Str(b, "verificationCode"));
        long id = state.NewId();
        var room = new Room { Id = state.NewId().ToString(), Number = "91" + id.ToString("D5"), DisplayName = name + "'s room", OwnerId = id };
        state.Rooms.Add(room);
        state.Accounts.Add(new Account
        {
            Id = id, Login = CloudState.Phone(phone), Password = Str(b, "password"), DisplayName = name, Number = "81" + id.ToString("D5"),
            DeviceId = state.NewId(), DeviceName = name, Email = Str(b, "email")
        });
        return new { };
    });
});
app.MapPost(P + "email/bind", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        var account = state.AccountOf(state.Auth(r));
        string mail = Str(b, "mail");
        if (!mail.Contains('@'))
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "not an email");
        }
        if (state.Accounts.Any(a => a != account && a.Email == mail))
        {
            throw new CloudError(400, CloudState.EMAIL_EXISTS, "email in use");
        }
        account.Email = mail;
        return new { };
    });
});
app.MapGet(P + "account/info/validate", (HttpRequest r) => Run(() =>
{
    // type 0: a Base64 email (a "+" may arrive as a space); type 1: a phone number.
    string type = r.Query["type"], value = r.Query["validate"].ToString().Replace(' ', '+');
    if (type == "0")
    {
        string mail;
        try { mail = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
        catch (FormatException) { throw new CloudError(400, CloudState.BAD_PARAMETER, "not Base64"); }
        if (!System.Text.RegularExpressions.Regex.IsMatch(mail, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "not an email");
        }
        // No key comes with it: the signed-in caller, whose own address is no conflict, is the one
        // whose key was last used from this address.
        string key = state.LastKeys.GetValueOrDefault(r.HttpContext.Connection.RemoteIpAddress.ToString(), "");
        long own = state.Sessions.TryGetValue(key, out var caller) && caller.Kind == "user" ? caller.Id : 0;
        return state.Accounts.Any(a => a.Id != own && a.Email == mail) ? throw new CloudError(400, CloudState.EMAIL_EXISTS, "email in use") : new { };
    }
    if (type == "1")
    {
        return state.FindAccount(value) != null ? throw new CloudError(400, CloudState.ALREADY_EXISTS, "phone in use") : new { };
    }
    throw new CloudError(400, CloudState.BAD_PARAMETER, "unknown type");
}));
app.MapPut(P + "userDevice", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        var account = state.AccountOf(state.Auth(r));
        if (Str(b, "displayName") == "")
        {
            throw new CloudError(400, CloudState.BAD_PARAMETER, "display name missing");
        }
        account.DeviceName = Str(b, "displayName");
        return new { };
    });
});
app.MapPut(P + "cloudMeetingRooms/{id}", async (HttpRequest r, string id) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        var account = state.AccountOf(state.Auth(r));
        var room = state.Rooms.FirstOrDefault(x => x.Id == id) ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown room");
        if (room.OwnerId != account.Id)
        {
            throw new CloudError(403, CloudState.PERMISSION_DENIED, "not your room");
        }
        room.Password = Str(b, "password");
        room.DisplayName = Str(b, "displayName") == "" ? room.DisplayName : Str(b, "displayName");
        room.MeetingControlPassword = Str(b, "meetingControlPassword");
        room.AutoMute = (int?)b["autoMute"] ?? room.AutoMute;
        return new { };
    });
});

// ---- data
app.MapPost(P + "buffet/contacts3", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        state.AccountOf(state.Auth(r));
        return new
        {
            enterprises = new[]
            {
                new
                {
                    id = state.Enterprise["id"]?.ToString(), vs = state.Accounts.Count, syncType = 0,
                    admin = new { phone = state.Enterprise["adminPhone"]?.ToString(), name = state.Enterprise["adminName"]?.ToString() },
                    add = new
                    {
                        users = state.Accounts.Select(a => new { id = a.Id.ToString(), uId = a.Id.ToString(), pic = "", cCode = a.Login.Split('-')[0], phone = a.Login.Split('-')[1], name = a.DisplayName, nameCode = a.DisplayName.ToLowerInvariant() }),
                        nemos = state.RoomDevices.Select(d => new { id = d.Id.ToString(), systemId = d.Sn, number = d.Number, adminName = "", avatar = "", name = d.DisplayName, nameCode = d.DisplayName.ToLowerInvariant(), type = 7, callUri = d.Number + "@HARD" }),
                        groups = Array.Empty<object>(),
                        h323s = Array.Empty<object>()
                    },
                    remove = new { nemos = Array.Empty<string>(), users = Array.Empty<string>(), groups = Array.Empty<string>() }
                }
            }
        };
    });
});
app.MapGet("/api/rest/crtt2", () => Run(() => new { time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + state.ClockOffsetMs }));
app.MapGet("/api/rest/version", (HttpRequest r) => Run(() =>
{
    var version = state.Versions.TryGetValue(r.Query["platform"].ToString(), out var v) ? v.DeepClone().AsObject()
        : throw new CloudError(404, CloudState.NOT_FOUND, "unknown platform");
    version["appUrl"] = Https(r) + version["appUrl"];
    return version;
}));
app.MapGet("/download/{file}", (string file) => Run(() =>
    state.Versions.Values.Any(v => v["appUrl"]?.ToString() == "/download/" + file)
        ? Results.Bytes(System.Text.Encoding.UTF8.GetBytes("installer placeholder"), "application/octet-stream", file)
        : throw new CloudError(404, CloudState.NOT_FOUND, "no such file")));

// ---- in a meeting
IResult Hand(HttpRequest r, string hand) => Run(() =>
{
    state.Auth(r);
    string meeting = r.Query["meetingId"];
    if (state.FindRoom(meeting) == null)
    {
        throw new CloudError(404, CloudState.NOT_FOUND, "unknown meeting");
    }
    state.Hands[meeting + "/" + r.Query["di"]] = hand;
    return new { };
});
app.MapPost("/api/rest/v2/page/handup", (HttpRequest r) => Hand(r, "up"));
app.MapPost("/api/rest/v2/page/handdown", (HttpRequest r) => Hand(r, "down"));
app.MapPost("/api/rest/v2/page/mute", (HttpRequest r) => Hand(r, "muted"));
app.MapGet(P + "recording/authorization", (HttpRequest r) => Run(() =>
{
    var account = state.AccountOf(state.Auth(r));
    string number = r.Query["confNumber"];
    var room = state.FindRoom(number) ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown meeting");
    return new { authorize = room.OwnerId == account.Id, recordingUrl = Https(r) + "/recordings/" + number };
}));
app.MapGet(P + "charge/storage", (HttpRequest r) => Run(() =>
{
    var account = state.AccountOf(state.Auth(r));
    string url = r.Query["recordingUrl"];
    if (!url.StartsWith(Https(r) + "/recordings/"))
    {
        throw new CloudError(400, CloudState.BAD_PARAMETER, "not a recording of this cloud");
    }
    return new { available = account.StorageUsed < state.StorageTotal, total = state.StorageTotal, used = account.StorageUsed };
}));

// ---- app SDK
SdkApp App(HttpRequest r) => state.SdkApps.FirstOrDefault(a => a.ExtId == r.Query["extId"])
    ?? throw new CloudError(403, CloudState.PERMISSION_DENIED, "unknown extId");
app.MapPost(P + "sdk/login", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        var user = App(r).Users.FirstOrDefault(u => u.UserName == Str(b, "account")) ?? throw new CloudError(400, CloudState.USER_NO_EXIST, "no such user");
        if (user.Password != Str(b, "password"))
        {
            throw new CloudError(400, CloudState.PASSWORD_WRONG, "wrong password");
        }
        string key = state.IssueKey("sdk", user.Id);
        return new
        {
            id = user.Id,
            userProfile = new { id = user.Id, displayName = user.DisplayName, cellPhone = "", email = "", profilePicture = "", roundPicture = "", validate = false },
            userDevice = new { id = user.Id, displayName = user.DisplayName },
            securityKey = key,
            userInEnterprise = false
        };
    });
});
app.MapGet(P + "sdk/user", (HttpRequest r) => Run(() =>
{
    var sdkApp = App(r);
    string name = r.Query["displayName"], ext = r.Query["externalUserId"].ToString();
    var user = sdkApp.Users.FirstOrDefault(u => ext != "" ? u.ExternalUserId == ext : u.DisplayName == name);
    if (user == null)
    {
        long id = state.NewId();
        user = new SdkUser { Id = id, UserName = "sdk" + id, Password = Guid.NewGuid().ToString("N")[..8], DisplayName = name, ExternalUserId = ext };
        sdkApp.Users.Add(user);
    }
    return new { userIdentifierId = user.Id, userProfileId = user.Id, userName = user.UserName, password = user.Password };
}));
app.MapPost(P + "sdk/conference", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() =>
    {
        App(r);
        long id = state.NewId();
        var room = new Room
        {
            Id = id.ToString(), Number = "92" + id.ToString("D5"), DisplayName = Str(b, "meetingName"),
            Password = (bool?)b["requirePassword"] == true ? Random.Shared.Next(1000, 10000).ToString() : ""
        };
        state.Rooms.Add(room);
        return new { meetingNumber = room.Number, password = room.Password, shareUrl = Https(r) + "/share/" + room.Number };
    });
});

// ---- logs and reports
app.MapPost(P + "debugLogUpload", async (HttpRequest r) =>
{
    var zip = new MemoryStream();
    await r.Body.CopyToAsync(zip);
    return Run(() =>
    {
        state.Auth(r);
        byte[] data = zip.ToArray();
        return data.Length > 4 && data[0] == 'P' && data[1] == 'K' ? new { } : throw new CloudError(400, CloudState.BAD_PARAMETER, "not a zip");
    });
});
app.MapPost(P + "eventReport", async (HttpRequest r) =>
{
    var b = await Body(r);
    return Run(() => b.Count > 0 ? new { } : throw new CloudError(400, CloudState.BAD_PARAMETER, "empty report"));
});

// ---- web pages: what the server config's /page/... addresses show, each with the links that its
// window in the program intercepts.
string Html(string text) => System.Net.WebUtility.HtmlEncode(text);
string Link(string href, string text) => "<p><a href=\"" + Html(href) + "\">" + Html(text) + "</a></p>";
string NumberForm(string action, string label, string options = "") =>
    "<form action=\"" + action + "\"><input name=\"number\"> " + options + "<input type=\"submit\" value=\"" + label + "\"></form>";
IResult Page(string title, string body) => Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Html(title)
    + "</title></head><body><h1>" + Html(title) + "</h1>" + body + "</body></html>", "text/html");
IEnumerable<Room> OwnRooms(HttpRequest r)
{
    long id = state.AccountOf(state.Auth(r)).Id;
    return state.Rooms.Where(room => room.OwnerId == id).ToList();
}
// A link that opens the room's meeting page in the program's player window or the browser.
string Play(HttpRequest r, string link, Room room) => link + "?url=" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
    Https(r) + "/page/meeting?number=" + room.Number));
// A live is held in one of the account's meeting rooms, under the room's id.
Room Live(HttpRequest r) => state.Rooms.FirstOrDefault(room => room.Id == r.Query["liveId"]) ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown live");
app.MapGet("/page/join", () => Page("Join a meeting", NumberForm("torrera://call", "Join",
        "<label><input type=\"checkbox\" name=\"autoMute\" value=\"true\">mute</label> <label><input type=\"checkbox\" name=\"closeCamera\" value=\"true\">camera off</label> ")
    + NumberForm("torrera://sharecontent", "Share content")));
app.MapGet("/page/host", (HttpRequest r) => Run(() => Page("Host a meeting",
    string.Concat(OwnRooms(r).Select(room => Link("torrera://hostmeeting?number=" + room.Number, room.DisplayName))))));
app.MapGet("/page/invite", (HttpRequest r) => Run(() => Page("Start a meeting",
    string.Concat(OwnRooms(r).Select(room => Link("torrera://call?number=" + room.Number, room.DisplayName))))));
app.MapGet("/page/schedule", (HttpRequest r) => Run(() => Page("Scheduled meetings",
    Link("schedule/edit?openDialog=true", "Schedule a meeting") + string.Concat(OwnRooms(r).Select(room =>
        Link("obnerex-call://join?nemoNumber=" + room.Number + "&scheduledMeetingId=" + room.Id + "&password=" + room.Password, "Join " + room.DisplayName)
        + Link("obnerex-controlmeeting://control?conferenceRoomNumber=" + room.Number + "&scheduledMeetingId=" + room.Id + "&title=" + Uri.EscapeDataString(room.DisplayName),
            "Control " + room.DisplayName))))));
app.MapGet("/page/schedule/edit", () => Page("Schedule a meeting", Link("?closeDialog=true", "Done")));
app.MapGet("/page/calendar", (HttpRequest r) => Run(() => Page("My meetings",
    string.Concat(OwnRooms(r).Select(room => Link(Play(r, "obnerex-open://play", room), room.DisplayName))))));
app.MapGet("/page/share", (HttpRequest r) => Run(() => Page("Share centre", string.Concat(OwnRooms(r).Select(room =>
    Link(Play(r, "obnerex-open://play", room), room.DisplayName) + Link(Play(r, "torrera://openbrowser", room), room.DisplayName + " in the browser"))))));
app.MapGet("/page/meeting", (HttpRequest r) => Run(() =>
{
    var room = state.FindRoom(r.Query["number"]) ?? throw new CloudError(404, CloudState.NOT_FOUND, "unknown meeting");
    return Page(room.DisplayName, "<p>Meeting number " + Html(room.Number) + "</p>");
}));
app.MapGet("/page/control", (HttpRequest r) => Page("Meeting control", "<p>Meeting number " + Html(r.Query["conferenceNo"]) + "</p>"));
app.MapGet("/page/live/list", (HttpRequest r) => Run(() => Page("Lives", string.Concat(state.Rooms.Where(room => room.OwnerId.ToString() == r.Query["uid"])
    .Select(room => Link("/live/liveVideo/pcclient/manage?liveId=" + room.Id, room.DisplayName))))));
app.MapGet("/page/live/manage", (HttpRequest r) => Run(() =>
{
    var room = Live(r);
    return Page(room.DisplayName, Link("torrera://startlive?liveId=" + room.Id + "&number=" + room.Number, "Start the live")
        + Link("/live/liveVideo/pcclient/control?liveId=" + room.Id, "Live control"));
}));
app.MapGet("/page/live/control", (HttpRequest r) => Run(() => Page("Live control", "<p>" + Html(Live(r).DisplayName) + "</p>")));

// ---- test-only views into the state
app.MapGet("/test/lastcode", (HttpRequest r) => Run(() => Results.Text(state.LastCode.GetValueOrDefault(CloudState.Phone(r.Query["phone"]), ""))));
app.MapGet("/test/hand", (HttpRequest r) => Run(() => Results.Text(state.Hands.GetValueOrDefault(r.Query["meetingId"] + "/" + r.Query["di"], ""))));
app.MapPost("/test/clock", (HttpRequest r) => Run(() => { state.ClockOffsetMs = long.Parse(r.Query["offsetMinutes"]) * 60000; return new { }; }));

Push.Map(app, state);
app.Run();
