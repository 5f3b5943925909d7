// Plays the Android host for the net10.0 build: `dotnet run --project examples/Host -- --data DIR` starts the app
// with its data in DIR and runs until stopped (Ctrl+C or SIGTERM).
using System.Runtime.InteropServices;
using Antenas.Host;

var i = Array.IndexOf(args, "--data");
using var host = AntenasHost.Start(i >= 0 ? args[i + 1] : "antenas-data");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.TrySetResult(); };
using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
await stop.Task;
