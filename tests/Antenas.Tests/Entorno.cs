/*
 * Shared setup for the tests: one API server per test process, new temporary data folders, hosts
 * started on them, a fixed-answer HTTP server, container lookup and polling. Parallel test runs
 * are off because the environment variables and the single API instance belong to the whole
 * process.
 */
using System.Net;
using Antenas.Host;
using AntenasApi;
using Microsoft.AspNetCore.Builder;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Antenas.Tests;

// The API replacement on a free loopback port, ANTENAS_API pointing at it, and the app started as the host starts it.
static class Entorno
{
    static readonly WebApplication Api = IniciarApi();

    public static string Url => Api.Urls.First();

    static WebApplication IniciarApi()
    {
        // Port 0 lets the system choose a port, and after StartAsync Urls.First() holds the bound
        // address that ANTENAS_API receives.
        var api = AntenasApiServer.Build(["--urls", "http://127.0.0.1:0"]);
        api.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("ANTENAS_API", api.Urls.First());
        return api;
    }

    public static string NuevaCarpeta(bool introVista = false)
    {
        var dir = Directory.CreateTempSubdirectory("antenas").FullName;
        if (introVista)
        {
            File.WriteAllText(Path.Combine(dir, "preferences.json"), """{"":{"IntroShown":"True"}}""");
        }
        return dir;
    }

    public static AntenasHost Iniciar(string? dir = null, string? gps = null, bool introVista = false)
    {
        // Reading Api forces the static initializer, so the server is running and ANTENAS_API is
        // set before the host starts.
        _ = Api;
        // A null value deletes the variable, so a GPS set by an earlier test does not carry over.
        Environment.SetEnvironmentVariable("ANTENAS_GPS", gps);
        return AntenasHost.Start(dir ?? NuevaCarpeta(introVista));
    }

    // A server on a free loopback port that answers every request with the same bytes.
    public static HttpListener Responder(byte[] cuerpo)
    {
        var servidor = new HttpListener();
        servidor.Prefixes.Add($"http://127.0.0.1:{Random.Shared.Next(20000, 60000)}/");
        servidor.Start();
        _ = Task.Run(async () =>
        {
            while (servidor.IsListening)
            {
                var c = await servidor.GetContextAsync();
                c.Response.OutputStream.Write(cuerpo);
                c.Response.Close();
            }
        });
        return servidor;
    }

    public static string Direccion(this HttpListener servidor) => servidor.Prefixes.First().TrimEnd('/');

    public static T Servicio<T>(this AntenasHost host) where T : notnull =>
        (T)host.App.Services.GetService(typeof(T))!;

    // Polls the condition on the UI thread.
    public static async Task Esperar(this AntenasHost host, Func<bool> condicion, int ms = 20000)
    {
        // With the default 20000 ms, it throws at the failed check where t is 20050, after 401
        // pauses of 50 ms plus the time the checks themselves take.
        for (var t = 0; !await host.RunAsync(condicion); t += 50)
        {
            if (t > ms) throw new TimeoutException();
            await Task.Delay(50);
        }
    }
}
