/*
 * Checks the data layer against the API replacement that Entorno starts. It compares the REST
 * client's answers with the in-memory AntenasData, then tests the antenna list service,
 * DataService's offline, online, cache and logo paths, and the JSON readers on null or absent
 * fields. Each test starts its own host, and the cache entries written through Barrel.Current are
 * the ones DataService reads.
 */
using System.Text.Json;
using Antenas.Forms.Interfaces;
using Antenas.Forms.Services;
using Antenas.Maui.ApiClient.Models;
using AntenasData = AntenasApi.AntenasData;
using Azure;
using Azure.Core;
using Azure.Core.Pipeline;
using Antenas.Maui.ApiClient;
using MonkeyCache.FileStore;
using Prism.Navigation;

namespace Antenas.Tests;

public class DatosTests
{
    [Fact]
    public async Task ElClienteDevuelveLoQueCalculaElServidor()
    {
        using var host = Entorno.Iniciar();
        var cliente = host.Servicio<IAntenasApiRestClient>();

        Assert.Equal("CL", (await cliente.GeocodeAsync(-33.45, -70.66)).Value.CountryCode);
        // Assert.Equal on two sequences compares them item by item, so the countries must also
        // come back in the order of AntenasData.Paises.
        Assert.Equal(AntenasData.Paises.Select(p => p.CountryCode), (await cliente.PaisesAsync()).Value.Select(p => p.CountryCode));
        Assert.Equal(AntenasData.MccMncs.Where(m => m.CountryCode == "AR").Select(m => m.Id), (await cliente.MccmncAsync("AR")).Value.Select(m => m.Id!.Value));

        // The expected box runs from latitude -33.47 to -33.43 and longitude -70.68 to -70.64,
        // bounds included. The call passes it as east longitude and north latitude, then west
        // longitude and south latitude.
        var dentro = AntenasData.Antenas.Where(a => a.Latitud is >= -33.47 and <= -33.43 && a.Longitud is >= -70.68 and <= -70.64).Select(a => a.Id);
        Assert.Equal(dentro, (await cliente.AntenasCercanasAsync(-70.64, -33.43, -70.68, -33.47)).Value.Select(a => a.Id!.Value));

        // Area plus cell of the eighth record must pick out exactly that record; Assert.Single
        // fails if another antenna shares the pair.
        var una = AntenasData.Antenas[7];
        Assert.Equal(una.Id, Assert.Single((await cliente.ListaAntenasAsync(area: una.Area, cell: una.Cell)).Value).Id);
        // Every antenna returned for the 3000 argument must report a distance from 0 to 3000
        // inclusive.
        var cercanas = (await cliente.AntenasDistanciaAsync(-33.45, -70.66, 3000, 1)).Value;
        Assert.All(cercanas, a => Assert.InRange(a.Distancia!.Value, 0, 3000));

        // The point 0,0 geocodes to nothing, and the client turns the server's 404 into a
        // RequestFailedException carrying that status.
        var error = await Assert.ThrowsAsync<RequestFailedException>(() => cliente.GeocodeAsync(0, 0));
        Assert.Equal(404, error.Status);
    }

    [Fact]
    public async Task ListarAntenasTestLlenaCadaCampoYOrdenaPorDistancia()
    {
        using var host = Entorno.Iniciar();
        var lista = await host.Servicio<IAntena>().ListarAntenasTest("CL", 0, -33.45, -70.66);
        // A list equal to its own Order() is already ascending by distance; reflection then checks
        // that no public property of any entry is null.
        Assert.Equal(150, lista.Count);
        Assert.Equal(lista.Select(a => a.Distancia), lista.Select(a => a.Distancia).Order());
        Assert.All(lista, a => Assert.DoesNotContain(a.GetType().GetProperties(), p => p.GetValue(a) is null));
    }

    [Fact]
    public async Task DatosOfflineServidorCacheYLogos()
    {
        using var host = Entorno.Iniciar();
        var datos = host.Servicio<IDataService>();
        await datos.InicializarOffline();
        Assert.Equal(4, datos.GetPaises().Count);
        Assert.Equal("Entel", datos.GetMccMnc("730", "01").Brand);

        var progreso = new List<float>();
        // The online load reports progress twice, 0.5 then 1, and a second call right after adds
        // no report.
        await datos.Inicializar(progreso.Add, false);
        Assert.Equal([0.5f, 1f], progreso);
        await datos.Inicializar(progreso.Add, false);
        Assert.Equal(2, progreso.Count);

        // Initialize on a second instance reads the cache the first one filled. The AR and CL
        // counts adding up to all MCC/MNC records means the test data holds no other country.
        var otro = new DataService(host.Servicio<IAntenasApiRestClient>());
        otro.Initialize(new NavigationParameters());
        Assert.Equal(AntenasData.MccMncs.Length, otro.GetMccMnc("CL").Count() + otro.GetMccMnc("AR").Count());

        progreso.Clear();
        await datos.DescargarLogos(progreso.Add, false);
        Assert.Equal(1f, progreso[^1]);
        var logos = Path.Combine(FileSystem.CacheDirectory, DataService.LOGOS_DIR);
        Assert.Equal(AntenasData.LogoPng, File.ReadAllBytes(Path.Combine(logos, "entel.png")));

        // One logo is deleted and the countries entry is replaced by an empty list still valid for
        // a day. Refrescar(true) must bring both back, so true reloads even an unexpired entry.
        File.Delete(Path.Combine(logos, "wom.png"));
        Barrel.Current.Add<IReadOnlyList<Pais>>("paises", new List<Pais>(), TimeSpan.FromDays(1), DataServiceSourceGenerationContext.Default.IReadOnlyListPais);
        await datos.Refrescar(true);
        Assert.True(File.Exists(Path.Combine(logos, "wom.png")));
        Assert.Equal(4, Barrel.Current.Get("paises", DataServiceSourceGenerationContext.Default.IReadOnlyListPais)!.Count);
    }

    [Fact]
    public async Task CacheVencidaYFormatoViejo()
    {
        using var host = Entorno.Iniciar();
        var json = DataServiceSourceGenerationContext.Default.IReadOnlyListPais;
        // A cached country with a null code makes Initialize drop the whole cached list, so
        // GetPaises stays null.
        Barrel.Current.Add("paises", [new Pais(null, "Chile", 0, 0)], TimeSpan.FromDays(1), json);
        var viejo = new DataService(host.Servicio<IAntenasApiRestClient>());
        viejo.Initialize(new NavigationParameters());
        Assert.Null(viejo.GetPaises());

        // A negative lifetime stores an already expired entry, so Inicializar must load the four
        // countries from the server and store them with a fresh expiry.
        Barrel.Current.Add("paises", [new Pais("XX", "X", 0, 0)], TimeSpan.FromSeconds(-1), json);
        Assert.True(Barrel.Current.IsExpired("paises"));
        await viejo.Inicializar(null, false);
        Assert.Equal(4, viejo.GetPaises().Count);
        Assert.False(Barrel.Current.IsExpired("paises"));

        // A failed online load leaves the expired cache as it is, so the next start asks again.
        Barrel.Current.Add("paises", [new Pais("XX", "X", 0, 0)], TimeSpan.FromSeconds(-1), json);
        // Three raw bytes are not valid JSON, so every load through this server fails.
        using var servidor = Entorno.Responder([1, 2, 3]);
        var sinDatos = new DataService(new AntenasApiRestClient(new ClientDiagnostics(new DataService.MyClientOptions()), new HttpPipeline(new HttpClientTransport()), new Uri(servidor.Direccion())));
        await sinDatos.Inicializar(null, false);
        Assert.True(Barrel.Current.IsExpired("paises"));
    }

    [Fact]
    public void CamposNulosOAusentesQuedanNulos()
    {
        // 4294967296 is 2^32, past both int and uint, so Cell must hold it as a long. The unknown
        // "otro" is skipped, and the absent latitud reads as null like the explicit nulls.
        var antena = Antena.DeserializeAntena(JsonDocument.Parse("""{"id":null,"titulo":null,"cell":4294967296,"otro":1}""").RootElement);
        Assert.Null(antena.Id);
        Assert.Null(antena.Titulo);
        Assert.Null(antena.Latitud);
        Assert.Equal(4294967296L, antena.Cell);

        const string distancia = """[{"id":3,"origen":7,"latitud":null,"distancia":12,"brand":"Entel"}]""";
        // The same JSON goes through the source-generated System.Text.Json context and through the
        // model's own reader. Both must agree, with origen 7 wrapped as AntenaDistanciaOrigen(7)
        // and the absent operator as null.
        var stj = JsonSerializer.Deserialize(distancia, AntenasDistanciaSourceGenerationContext.Default.ListAntenaDistancia)![0];
        var propia = AntenaDistancia.DeserializeAntenaDistancia(JsonDocument.Parse(distancia).RootElement[0]);
        foreach (var a in new[] { stj, propia })
        {
            Assert.Equal((3, new AntenaDistanciaOrigen(7), null, 12, "Entel", null), (a.Id, a.Origen, a.Latitud, a.Distancia, a.Brand, a.Operator));
        }
        Assert.Null(MccMnc.DeserializeMccMnc(JsonDocument.Parse("""{"type":null,"mcc":"730"}""").RootElement).Type);
    }

    [Fact]
    public async Task UnLogoFueraDeLaCarpetaNoSeEscribe()
    {
        using var servidor = Entorno.Responder([1, 2, 3]);

        using var host = Entorno.Iniciar();
        Barrel.Current.Add("mccmnc", [new MccMnc { CountryCode = "CL", Logo = "../fuera.png" }, new MccMnc { CountryCode = "CL", Logo = "dentro.png" }],
            TimeSpan.FromDays(1), DataServiceSourceGenerationContext.Default.IReadOnlyListMccMnc);
        var datos = new DataService(host.Servicio<IAntenasApiRestClient>());
        datos.Initialize(new NavigationParameters());
        // ANTENAS_API is switched only around the download and restored in finally, since later
        // tests expect the API replacement's address that Entorno set.
        Environment.SetEnvironmentVariable("ANTENAS_API", servidor.Direccion());
        try
        {
            await datos.DescargarLogos(null, false);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ANTENAS_API", Entorno.Url);
        }
        Assert.True(File.Exists(Path.Combine(FileSystem.CacheDirectory, "logos", "dentro.png")));
        // The escaping name would land in the cache folder, the parent of logos; nothing may
        // appear there, while the name that stays inside is written.
        Assert.False(File.Exists(Path.Combine(FileSystem.CacheDirectory, "fuera.png")));
    }
}
