/*
 * PriretoStub: a small local stand-in for the three servers HighscoreAPI.dll and the game talk to,
 * which can't be reached here: the highscore API, the sign-in page and the avatar file server.
 * Written from the library's calls only; scores live in memory and are gone when it stops.
 *
 *   dotnet run --project stubs/PriretoStub [port]        (port defaults to 8089)
 *   PRIRETO_HIGHSCORE_URL=http://127.0.0.1:8089/highscores
 *   PRIRETO_LOGIN_URL=http://127.0.0.1:8089/anmeldung.php
 *   PRIRETO_AVATAR_URL=http://127.0.0.1:8089/avatare/
 *
 * Users come from users.txt next to the executable (id;email;password;name;colour;avatar), their
 * pictures from avatars/. The checksum secret is PRIRETO_GAME_SECRET, by default the string
 * HighscoreAccess passes.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Web;

int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
string secret = Environment.GetEnvironmentVariable("PRIRETO_GAME_SECRET") ?? "GAME_SECRET_PLACEHOLDER";
string baseDir = AppContext.BaseDirectory;

var users = new List<User>();
foreach (string line in File.ReadAllLines(Path.Combine(baseDir, "users.txt")))
{
    if (line.Trim() == "" || line.StartsWith("#")) continue;
    string[] f = line.Split(';');
    users.Add(new User(int.Parse(f[0]), f[1], f[2], f[3], f[4], f[5]));
}

var scores = new Dictionary<int, List<Entry>>(); // per game
int nextId = 1;

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"PriretoStub listening on http://127.0.0.1:{port}/ ({users.Count} users)");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    try
    {
        string path = ctx.Request.Url.AbsolutePath;
        if (path == "/highscores") Highscores(ctx);
        else if (path == "/anmeldung.php") Login(ctx);
        else if (path.StartsWith("/avatare/")) Avatar(ctx, path.Substring("/avatare/".Length));
        else Send(ctx, 404, "text/plain", "not found");
    }
    catch (Exception e)
    {
        Console.WriteLine(e);
        try { Send(ctx, 500, "text/plain", "error"); } catch { }
    }
}

// Routed by the mode value, not the method: the library sends its requests with method "get".
void Highscores(HttpListenerContext ctx)
{
    var q = ctx.Request.QueryString;
    int.TryParse(q["game"], out int game);
    if (!scores.ContainsKey(game)) scores[game] = new List<Entry>();

    if (q["mode"] == "get")
    {
        var list = new Dictionary<int, Entry>();
        foreach (Entry e in scores[game])
        {
            User u = users.Find(x => x.Id == e.highscore_member);
            e.user_id = u?.Id ?? e.highscore_member;
            e.username = u?.Name ?? "";
            e.user_colour = u?.Colour ?? "";
            e.user_avatar_mini = u?.Avatar ?? "";
            list[list.Count + 1] = e;
        }
        Send(ctx, 200, "application/json", JsonSerializer.Serialize(new { list, status = true }));
    }
    else if (q["mode"] == "post"
        && Checksum(secret + q["score"] + q["log_ip"] + q["log_time"]) == q["checksum"]
        && int.TryParse(q["member"], out int member)
        && int.TryParse(q["score"], out int score)
        && int.TryParse(q["log_time"], out int time))
    {
        scores[game].Add(new Entry
        {
            highscore_id = nextId++,
            highscore_game = game,
            highscore_member = member,
            highscore_guestname = q["guestname"] ?? "",
            highscore_score = score,
            highscore_log_ip = q["log_ip"] ?? "",
            highscore_log_time = time,
            highscore_log_checksum = q["checksum"],
            highscore_data = q["data"] ?? "",
        });
        Send(ctx, 200, "application/json", "{\"status\":true}");
    }
    else Send(ctx, 200, "application/json", "{\"status\":false}");
}

// Like the library's calc_checksum: md5 in lowercase hex, first 16 digits.
static string Checksum(string key) =>
    Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(key))).Substring(0, 16);

// A right e-mail and password set the cookie user_id=<id>, which the library reads back.
void Login(HttpListenerContext ctx)
{
    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
    var form = HttpUtility.ParseQueryString(body);
    User u = users.Find(x => x.Email.Equals(form["email"], StringComparison.OrdinalIgnoreCase) && x.Password == form["passwort"]);
    if (form["do"] == "login" && u != null)
    {
        ctx.Response.AppendHeader("Set-Cookie", $"user_id={u.Id}; path=/");
        Send(ctx, 200, "text/html", $"<html><body>Angemeldet als {u.Name}.</body></html>");
    }
    else Send(ctx, 200, "text/html", "<html><body>Anmeldung fehlgeschlagen.</body></html>");
}

void Avatar(HttpListenerContext ctx, string name)
{
    string file = Path.Combine(baseDir, "avatars", Path.GetFileName(name));
    if (name != "" && name == Path.GetFileName(name) && File.Exists(file))
        Send(ctx, 200, "image/png", File.ReadAllBytes(file));
    else Send(ctx, 404, "text/plain", "not found");
}

static void Send(HttpListenerContext ctx, int status, string type, object body)
{
    byte[] bytes = body as byte[] ?? Encoding.UTF8.GetBytes((string)body);
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = type;
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes);
    ctx.Response.Close();
}

record User(int Id, string Email, string Password, string Name, string Colour, string Avatar);

// Named like the fields of HighscoreReader.HighscoreEntry, so the JSON matches it.
class Entry
{
    public int highscore_id { get; set; }
    public int highscore_game { get; set; }
    public int highscore_member { get; set; }
    public string highscore_guestname { get; set; }
    public int highscore_score { get; set; }
    public string highscore_log_ip { get; set; }
    public int highscore_log_time { get; set; }
    public string highscore_log_checksum { get; set; }
    public int user_id { get; set; }
    public string username { get; set; }
    public string user_colour { get; set; }
    public string user_avatar_mini { get; set; }
    public string highscore_data { get; set; }
}
