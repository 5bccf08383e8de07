// Stand-in for the game's servers: hosts the Nakama game server and the Wordnik word-definition API stand-ins.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class StandInServers
{
    /// <summary>
    /// Every request path and query parameter is ignored here.
    /// </summary>
    public static WebApplication Start(int gamePort = 7350, int definitionsPort = 7351)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls($"http://127.0.0.1:{gamePort}", $"http://127.0.0.1:{definitionsPort}");
        var app = builder.Build();
        new GameServer().Map(app.MapGroup("").RequireHost($"*:{gamePort}"));
        WordDefinitions.Map(app.MapGroup("").RequireHost($"*:{definitionsPort}"));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    public static void Main()
    {
        var app = Start();
        System.Console.WriteLine("Game server on http://127.0.0.1:7350, word definitions on http://127.0.0.1:7351");
        app.WaitForShutdown();
    }
}
