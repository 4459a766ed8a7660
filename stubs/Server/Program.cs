// Stand-in for the app's backend: starts it where the app's URI points and runs it until stopped (Ctrl+C).
using R = TorsaNor.InnovativeResource.InnovativeResource;

var backend = await TorsaNor.Server.Backend.StartAsync(R.URI);
Console.WriteLine("Backend stand-in listening on " + R.URI + " (Ctrl+C stops it).");
await backend.WaitForShutdownAsync();
await backend.StopAsync();
Console.WriteLine("Backend stand-in stopped.");
