// Stands in for the meeting cloud's data: accounts, devices, meeting rooms, sessions and codes,
// kept in memory and seeded from seed.json. Every handler works on it under lock(state).
using System.Text.Json;
using System.Text.Json.Nodes;

public class Room
{
    public string Id { get; set; }
    public string Number { get; set; }
    public string Password { get; set; } = "";
    public string DisplayName { get; set; }
    public string MeetingControlPassword { get; set; } = "";
    public int AutoMute { get; set; }
    public long OwnerId { get; set; }
}

public class Account
{
    public long Id { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public string DisplayName { get; set; }
    public string Number { get; set; }
    public long DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string Email { get; set; } = "";
    public long StorageUsed { get; set; }
}

public class RoomDevice
{
    public long Id { get; set; }
    public string Sn { get; set; }
    public string Model { get; set; }
    public string Number { get; set; }
    public string DisplayName { get; set; }
}

public class SdkUser
{
    public long Id { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public string DisplayName { get; set; }
    public string ExternalUserId { get; set; } = "";
}

public class SdkApp
{
    public string ExtId { get; set; }
    public List<SdkUser> Users { get; set; } = new();
}

/// <summary>Who a security key belongs to: an account, a room device, a guest or an SDK user.</summary>
public class Session
{
    public string Kind { get; set; }
    public long Id { get; set; }
}

/// <summary>A failed request: HTTP status and the errorCode the client maps.</summary>
public class CloudError : Exception
{
    public int Status { get; }
    public int Code { get; }
    public CloudError(int status, int code, string message) : base(message) { Status = status; Code = code; }
}

public class CloudState
{
    // errorCode values the client maps (RestAPI.ERROR_CODES).
    public const int PASSWORD_WRONG = 2001, USER_NO_EXIST = 2002, INVALID_KEY = 2008, PERMISSION_DENIED = 2018,
        BAD_PARAMETER = 2031, PHONE_EMPTY = 2101, ALREADY_EXISTS = 2102, NOT_REGISTERED = 2104,
        MAX_TIMES = 2105, CODE_WRONG = 2106, EMAIL_EXISTS = 2110, NOT_FOUND = 4040;
    public const int MAX_CODES_PER_PHONE = 5;

    private class Seed
    {
        public List<SeedAccount> Accounts { get; set; }
        public List<RoomDevice> RoomDevices { get; set; }
        public List<SdkApp> SdkApps { get; set; }
        public Dictionary<string, string> ShareCodes { get; set; }
        public Dictionary<string, JsonObject> Versions { get; set; }
        public Dictionary<string, JsonObject> CustomConfigs { get; set; }
        public JsonObject Enterprise { get; set; }
        public JsonObject Media { get; set; }
        public long StorageTotal { get; set; }
    }

    private class SeedAccount
    {
        public long Id { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string Number { get; set; }
        public long DeviceId { get; set; }
        public string Email { get; set; }
        public long StorageUsed { get; set; }
        public Room Room { get; set; }
    }

    public List<Account> Accounts { get; } = new();
    public List<Room> Rooms { get; } = new();
    public List<RoomDevice> RoomDevices { get; }
    public List<SdkApp> SdkApps { get; }
    public Dictionary<string, string> ShareCodes { get; }
    public Dictionary<string, JsonObject> Versions { get; }
    public Dictionary<string, JsonObject> CustomConfigs { get; }
    public JsonObject Enterprise { get; }
    public JsonObject Media { get; }
    public long StorageTotal { get; }
    public Dictionary<string, Session> Sessions { get; } = new();
    /// <summary>The key last used from each client address (account/info/validate carries none).</summary>
    public Dictionary<string, string> LastKeys { get; } = new();
    /// <summary>Device configs by device id, created with defaults on first read.</summary>
    public Dictionary<long, JsonObject> DeviceConfigs { get; } = new();
    /// <summary>Verification codes by "action:phone", and how many were sent per phone.</summary>
    public Dictionary<string, string> Codes { get; } = new();
    public Dictionary<string, string> LastCode { get; } = new();
    public Dictionary<string, int> CodesSent { get; } = new();
    /// <summary>Hand state ("up", "down", "muted") by "meetingId/di".</summary>
    public Dictionary<string, string> Hands { get; } = new();
    /// <summary>Added to the time crtt2 reports; tests move the server clock with it.</summary>
    public long ClockOffsetMs { get; set; }
    private long mNextId = 10001;

    public CloudState(string seedPath)
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        foreach (var a in seed.Accounts)
        {
            a.Room.OwnerId = a.Id;
            Rooms.Add(a.Room);
            Accounts.Add(new Account
            {
                Id = a.Id, Login = Phone(a.Account), Password = a.Password, DisplayName = a.DisplayName, Number = a.Number,
                DeviceId = a.DeviceId, DeviceName = a.DisplayName, Email = a.Email ?? "", StorageUsed = a.StorageUsed
            });
        }
        RoomDevices = seed.RoomDevices;
        SdkApps = seed.SdkApps;
        ShareCodes = seed.ShareCodes;
        Versions = seed.Versions;
        CustomConfigs = seed.CustomConfigs;
        Enterprise = seed.Enterprise;
        Media = seed.Media;
        StorageTotal = seed.StorageTotal;
    }

    public long NewId() => mNextId++;

    /// <summary>The id of whoever holds a valid key (account, device, guest or SDK user), else null.</summary>
    public string UserOfKey(string securityKey)
    {
        lock (this)
        {
            return securityKey != null && Sessions.TryGetValue(securityKey, out var s) ? s.Id.ToString() : null;
        }
    }

    public string IssueKey(string kind, long id)
    {
        string key = Guid.NewGuid().ToString("N");
        Sessions[key] = new Session { Kind = kind, Id = id };
        return key;
    }

    /// <summary>The session of the request's securityKey; 401 without a valid one.</summary>
    public Session Auth(HttpRequest request)
    {
        string key = request.Query["securityKey"];
        if (key == null || !Sessions.TryGetValue(key, out var session))
        {
            throw new CloudError(401, INVALID_KEY, "invalid security key");
        }
        LastKeys[request.HttpContext.Connection.RemoteIpAddress.ToString()] = key;
        return session;
    }

    public Account AccountOf(Session session)
    {
        var account = session.Kind == "user" ? Accounts.FirstOrDefault(a => a.Id == session.Id) : null;
        return account ?? throw new CloudError(403, PERMISSION_DENIED, "not an account session");
    }

    /// <summary>
    /// One form of a phone, "86-138…", for "138…", "+86-138…" and " 86-138…" (the "+" of an
    /// unescaped query read as a space). Accounts keep their login in this form.
    /// </summary>
    public static string Phone(string phone)
    {
        phone = phone.Trim().TrimStart('+');
        return phone.Contains('-') ? phone : "86-" + phone;
    }

    public Account FindAccount(string login) => Accounts.FirstOrDefault(a => a.Login == Phone(login));

    public Account CheckPassword(string login, string password)
    {
        var account = FindAccount(login) ?? throw new CloudError(400, USER_NO_EXIST, "no such user");
        if (account.Password != password)
        {
            throw new CloudError(400, PASSWORD_WRONG, "wrong password");
        }
        return account;
    }

    public Room FindRoom(string number) => Rooms.FirstOrDefault(r => r.Number == number);

    /// <summary>What a number dials: a meeting room, an account's own number or phone, or a room device.</summary>
    public object CallUrlInfo(string number)
    {
        var room = FindRoom(number);
        if (room != null)
        {
            return new { callUrl = number + "@CONFNO", number, numberType = "CONFERENCE", displayName = room.DisplayName, avatar = "", deviceId = 0L, enablePwd = room.Password != "" };
        }
        var account = Accounts.FirstOrDefault(a => a.Number == number) ?? FindAccount(number);
        if (account != null)
        {
            return new { callUrl = account.Number + "@SOFT", number = account.Number, numberType = "APP", displayName = account.DisplayName, avatar = "", deviceId = account.DeviceId, enablePwd = false };
        }
        var device = RoomDevices.FirstOrDefault(d => d.Number == number);
        if (device != null)
        {
            return new { callUrl = number + "@HARD", number, numberType = "NEMO", displayName = device.DisplayName, avatar = "", deviceId = device.Id, enablePwd = false };
        }
        throw new CloudError(404, NOT_FOUND, "unknown number " + number);
    }

    public JsonObject DeviceConfig(long deviceId)
    {
        if (!DeviceConfigs.TryGetValue(deviceId, out var config))
        {
            config = new JsonObject
            {
                ["deviceId"] = deviceId.ToString(),
                ["config"] = new JsonObject
                {
                    ["mediaConfig"] = "", ["RemoteSDKConfig"] = "", ["audio_bestmicselect"] = false, ["audio_spkpos"] = "",
                    ["autoAnswer"] = "", ["enableFecc"] = true, ["noDisturbIncall"] = false
                }
            };
            DeviceConfigs[deviceId] = config;
        }
        return config;
    }

    /// <summary>Issues a new six-digit code for the phone and action.</summary>
    public string IssueCode(string action, string phone)
    {
        phone = Phone(phone);
        int sent = CodesSent.GetValueOrDefault(phone);
        if (sent >= MAX_CODES_PER_PHONE)
        {
            throw new CloudError(400, MAX_TIMES, "too many codes");
        }
        CodesSent[phone] = sent + 1;
        string code = Random.Shared.Next(100000, 1000000).ToString();
        Codes[action + ":" + phone] = code;
        LastCode[phone] = code;
        return code;
    }

    public void CheckCode(string action, string phone, string code)
    {
        if (string.IsNullOrEmpty(code) || Codes.GetValueOrDefault(action + ":" + Phone(phone)) != code)
        {
            throw new CloudError(400, CODE_WRONG, "wrong verification code");
        }
    }
}
