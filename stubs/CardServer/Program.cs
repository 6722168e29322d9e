/*
 * Stand-in for the game's card server (api.cardserver.example), which can't be had here.
 * It serves the four GET endpoints that src/HTTPClient.cs calls, as JSON {code, msg, data}:
 *   /config/ts                      the server's current time in Unix seconds
 *   /play/challenge?date=yyyy-MM-dd the daily challenge: a 52-card deal seeded by the date
 *   /theme/lists                    the theme list from themes.json
 *   /theme/hide/lists?name=FLAG     a flag's hidden themes from themes.json
 * Errors come back with HTTP 200 and a non-zero code, since the game reads only the JSON.
 *
 * Start it (listens on 127.0.0.1 only; default port 5080):
 *   dotnet run --project stubs/CardServer -- --urls http://127.0.0.1:5080
 * Point the game at it with http_proxy=http://127.0.0.1:5080. Requests then arrive in proxy
 * (absolute) form, e.g. "GET http://api.cardserver.example/config/ts", which Kestrel routes by
 * path just like a plain "GET /config/ts".
 */
using System.Globalization;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
// Use --urls if given, else loopback; either way this overrides ASPNETCORE_HTTP_PORTS (all interfaces).
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
var app = builder.Build();

var themeFile = JsonSerializer.Deserialize<ThemeFile>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "themes.json")))!;

app.MapGet("/config/ts", () => Ok(new { ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));

app.MapGet("/play/challenge", (string? date) => {
    if (string.IsNullOrEmpty(date)) {
        return Error("missing date, expected date=yyyy-MM-dd");
    }
    if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var day)) {
        return Error($"bad date '{date}', expected a real date as yyyy-MM-dd");
    }
    int id = day.Year * 10000 + day.Month * 100 + day.Day;
    return Ok(new { id, deck = Deal(id), ranks = Array.Empty<object>() });
});

app.MapGet("/theme/lists", () => Ok(new { themes = themeFile.themes }));

app.MapGet("/theme/hide/lists", (string? name) => {
    if (string.IsNullOrEmpty(name)) {
        return Error("missing name, expected name=FLAG");
    }
    if (!themeFile.flags.TryGetValue(name, out var themes)) {
        return Error($"unknown flag '{name}'");
    }
    return Ok(new { id = name, themes });
});

app.Run();

static IResult Ok(object data) {
    return Results.Json(new { code = 0, msg = "", data });
}

static IResult Error(string msg) {
    return Results.Json(new { code = 1, msg, data = (object?)null });
}

// 52 cards, each a rank char (1 = ace, T = 10, J, Q, K) then a suit digit 1-4, shuffled with
// Fisher-Yates. System.Random(int) is deterministic, so one seed always gives the same deal.
static string Deal(int seed) {
    var cards = new List<string>();
    foreach (char rank in "123456789TJQK") {
        foreach (char suit in "1234") {
            cards.Add($"{rank}{suit}");
        }
    }
    var random = new Random(seed);
    for (int i = cards.Count - 1; i > 0; i--) {
        int j = random.Next(i + 1);
        (cards[i], cards[j]) = (cards[j], cards[i]);
    }
    return string.Concat(cards);
}

record ThemeFile(Theme[] themes, Dictionary<string, FlagTheme[]> flags);

record Theme(string id, string thumbnail, string link);

record FlagTheme(string id, string background);
