// Stand-in for the app's backend: the small public API tests use to start it in-process with fresh
// state from seed.json, read what it would have mailed, play a device reporting a fix, and stop it.
using System.Text;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Server;

public sealed class Backend
{
    readonly WebApplication app;
    readonly Store store;
    bool stopped;

    Backend(WebApplication app, Store store)
    {
        this.app = app;
        this.store = store;
    }

    /// <summary>
    /// Starts a backend with fresh state from seed.json (next to the assembly). It listens on the
    /// scheme, host and port of <paramref name="url"/> (default: the app's URI,
    /// http://localhost:5080/v1.3); the routes always sit under the path of the app's URI ("/v1.3").
    /// </summary>
    public static async Task<Backend> StartAsync(string url = null)
    {
        var listen = new Uri(url ?? R.URI).GetLeftPart(UriPartial.Authority);
        var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"), DateTime.Now);

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = Array.Empty<string>(),
            ContentRootPath = AppContext.BaseDirectory,
            ApplicationName = typeof(Backend).Assembly.GetName().Name,
        });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(listen);

        var app = builder.Build();
        app.Use(async (http, next) =>
        {
            try
            {
                await next(http);
            }
            catch (Exception ex) when (!http.Response.HasStarted)
            {
                Console.WriteLine("[error] " + ex);
                http.Response.Clear();
                http.Response.StatusCode = 500;
                await http.Response.WriteAsync("The server could not handle this request.");
            }
            Console.WriteLine($"{http.Request.Method} {http.Request.Path} -> {http.Response.StatusCode}");
        });
        // Refusals that the routing makes itself (unknown address, wrong verb) also get a sentence.
        app.UseStatusCodePages(async context =>
        {
            var response = context.HttpContext.Response;
            response.ContentType = "text/plain; charset=utf-8";
            var sentence = response.StatusCode switch
            {
                404 => "This address is not known to the server.",
                405 => "This address does not take that kind of request.",
                _ => "The server refused this request.",
            };
            await response.WriteAsync(sentence, Encoding.UTF8);
        });
        Api.Map(app, store, new Uri(R.URI).AbsolutePath.TrimEnd('/'));

        await app.StartAsync();
        return new Backend(app, store);
    }

    /// <summary>Every mail and text message sent so far, oldest first.</summary>
    public IReadOnlyList<Mail> Outbox
    {
        get { lock (store) return store.Outbox.ToList(); }
    }

    /// <summary>
    /// The device reports a fix of its own, now, at the given place, as a device with a battery does
    /// between commands. The backend commands no device, so a test plays the device.
    /// </summary>
    public void DeviceReports(int deviceId, double latitude, double longitude)
    {
        lock (store)
        {
            var device = store.Devices.First(d => d.Id == deviceId);
            var now = DateTime.Now;
            device.ReceivedAt = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Kind);
            (device.Latitude, device.Longitude) = (latitude, longitude);
        }
    }

    /// <summary>Stops listening and releases the port.</summary>
    public async Task StopAsync()
    {
        if (stopped) return;
        stopped = true;
        await app.StopAsync();
        await app.DisposeAsync();
    }

    internal Task WaitForShutdownAsync() => app.WaitForShutdownAsync();
}
