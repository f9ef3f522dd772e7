using Microsoft.AspNetCore.Builder;

namespace Game.Tests;

/// <summary>The server stand-in in this process on a free loopback port; Url is its base address.</summary>
public sealed class ServerFixture : IDisposable
{
    readonly WebApplication app = ServerStandIn.Build(new[] { "--urls", "http://127.0.0.1:0" });
    public readonly string Url;

    public ServerFixture()
    {
        app.StartAsync().GetAwaiter().GetResult();
        Url = app.Urls.First();
    }

    public void Dispose() => app.DisposeAsync().AsTask().GetAwaiter().GetResult();
}
