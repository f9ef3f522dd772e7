// Stand-in for the game's server: ASP.NET Core on 127.0.0.1, state in memory.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// In-process (tests): var app = ServerStandIn.Build(args); await app.StartAsync(); ServerStandIn.MarkPaid(token);
using System.Collections.Concurrent;

public static class ServerStandIn
{
    static readonly ConcurrentDictionary<string, bool> paid = new();

    /// <summary>The billing side: marks a purchase receipt token paid (no HTTP route does this).
    /// A paid token is accepted once by POST purchase/item/&lt;id&gt;.</summary>
    public static void MarkPaid(string token) => paid[token] = true;

    internal static bool TakePaid(string token) => token != null && paid.TryRemove(token, out _);

    /// <summary>Builds the app with its routes. Puzzles and the language sheet are read from
    /// dataDir, else SERVER_DATA_DIR, else the first src/Data found walking up from
    /// AppContext.BaseDirectory.</summary>
    public static WebApplication Build(string[] args, string dataDir = null)
    {
        var b = WebApplication.CreateBuilder(args ?? Array.Empty<string>());
        b.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = b.Build();
        var api = new Api(dataDir ?? FindDataDir());
        ((IApplicationBuilder)app).Run(api.Handle);
        return app;
    }

    static string FindDataDir()
    {
        var env = Environment.GetEnvironmentVariable("SERVER_DATA_DIR");
        if (!string.IsNullOrEmpty(env)) return env;
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            var p = Path.Combine(d.FullName, "src", "Data");
            if (Directory.Exists(Path.Combine(p, "Valvirex"))) return p;
        }
        throw new DirectoryNotFoundException("src/Data not found; set SERVER_DATA_DIR");
    }

    public static void Main(string[] args) => Build(args).Run();
}
