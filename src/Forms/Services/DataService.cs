/*
 * Keeps two reference lists in memory, countries and mobile network codes, and answers lookups
 * from them. Initialize fills the lists from the MonkeyCache barrel. InicializarOffline reads them
 * from zip files packaged with the app. Inicializar fetches them from the API client under a retry
 * policy and caches any non-empty result. DescargarLogos saves each network's logo image into a
 * cache folder, and Refrescar runs Inicializar and then DescargarLogos, logging failures of each.
 * Until a list is loaded, the lookup methods return null.
 */
using System.IO.Compression;
using System.Net.Http;
using Antenas.Forms.Extensions;
using Antenas.Forms.Interfaces;
using Microsoft.Maui.Storage;
using MonkeyCache.FileStore;
using Polly;
using System.Text.Json;
using System.Text.Json.Serialization;
using Antenas.Maui.ApiClient.Models;
using Antenas.Maui.ApiClient;
using Antenas.Maui;

namespace Antenas.Forms.Services;

public class DataService: IDataService, Prism.Navigation.IInitialize
{
    /// <summary>
    /// Null until one of the loading methods assigns it. Each load replaces the whole list instead
    /// of changing it.
    /// </summary>
    private IReadOnlyList<Pais>? _paises;

    private IReadOnlyList<MccMnc>? _mccMnc;
    private readonly Polly.Retry.AsyncRetryPolicy retryPolicy;
    private readonly IAntenasApiRestClient _client;
    
    private const string KEY_PAIS = "paises";
    private const string KEY_MCCMNC = "mccmnc";
    public const string LOGOS_DIR = "logos";

    /// <summary>
    /// Both InicializarOffline and Inicializar use this flag, so a call to either returns at once
    /// while one of them is running. Each resets it in its finally block.
    /// </summary>
    private volatile bool _inicializando;
    /// <summary>
    /// Stops a second DescargarLogos from starting while one is still downloading.
    /// </summary>
    private bool _descargandoLogos;

    public DataService(IAntenasApiRestClient client)
    {
        // Set here so it is in place before any Barrel.Current call in this class.
        Barrel.ApplicationId = "Antenas";

        _client = client;

        // Create a policy that retries an async operation,
        // pausing for increasing intervals as additional retries are attempted.
        retryPolicy = Policy.Handle<Azure.RequestFailedException>()
            .Or<HttpRequestException>()
            .WaitAndRetryAsync(5,
                retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
    }

    public async Task InicializarOffline()
    {
        // Returns when a load is already running or when both lists already hold items. If only
        // one list is loaded, both are read again from the package.
        if (_inicializando || (_paises?.Count > 0 && _mccMnc?.Count > 0))
        {
            return;
        }
        
        try
        {
            _inicializando = true;
            
            // Each package zip must contain the named JSON array entry. If the entry is missing,
            // GetEntry returns null and Open throws, so the error reaches the catch below.
            await using var stream = await FileSystem.OpenAppPackageFileAsync("paises.zip");
            using var arch = new ZipArchive(stream);
            using var d = await JsonDocument.ParseAsync(arch.GetEntry("paises.json")!.Open()).ConfigureAwait(false);
            List<Pais> l = new List<Pais>();
            foreach (var j in d.RootElement.EnumerateArray())
            {
                l.Add(Pais.DeserializePais(j));
            }
            // Countries are assigned before the network file is read, so a failure in the second
            // file still leaves countries loaded.
            _paises = l;
            
            await using var streamMccMnc = await FileSystem.OpenAppPackageFileAsync("mccmnc.zip");
            using var archMccMnc = new ZipArchive(streamMccMnc);
            using var dMccMnc = await JsonDocument.ParseAsync(archMccMnc.GetEntry("mccmnc.json")!.Open()).ConfigureAwait(false);
            List<MccMnc> lMccMnc = new List<MccMnc>();
            foreach (var j in dMccMnc.RootElement.EnumerateArray())
            {
                lMccMnc.Add(MccMnc.DeserializeMccMnc(j));
            }
            _mccMnc = lMccMnc;
        }
        catch (Exception e)
        {
            // The error is recorded and rethrown to the caller. Refrescar does not rethrow.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            throw;
        }
        finally
        {
            _inicializando = false;
        }
    }
    
    /// <summary>
    /// Each list is fetched only when ignorarCache is true or its cache entry has expired. progreso
    /// gets 0.5 after countries and 1 after networks, and only for sections that actually ran.
    /// </summary>
    public async Task Inicializar(Action<float>? progreso, bool ignorarCache)
    {
        if (_inicializando)
        {
            return;
        }

        try
        {
            _inicializando = true;

            if (ignorarCache || Barrel.Current.IsExpired(key: KEY_PAIS))
            {
                try
                {
                    // Only RequestFailedException and HttpRequestException are retried. Up to 5
                    // retries wait 2, 4, 8, 16 and 32 s, about 62 s in all before the last error
                    // reaches the catch below. Only a loaded list is cached; after a failed or empty
                    // load the cache keeps its expiry, so the next start asks again.
                    var response = await retryPolicy.ExecuteAsync(() => _client.PaisesAsync());

                    IReadOnlyList<Pais>? paises = response.Value;

                    if (paises != null && paises.Count > 0)
                    {
                        _paises = paises;
                        Barrel.Current.Add(KEY_PAIS, _paises, Constantes.DURACION_CACHE, DataServiceSourceGenerationContext.Default.IReadOnlyListPais);
                    }
                }
                catch (Exception)
                {
                    // si no se puede cargar online, se utiliza la cache existente
                    // si no existe cache, no es posible operar.
                }

                // Progress is reported even when the fetch failed, so a progress bar still moves.
                progreso?.Invoke(0.5f);
            }

            if (ignorarCache || Barrel.Current.IsExpired(key: KEY_MCCMNC))
            {
                try
                {
                    var response = await retryPolicy.ExecuteAsync(() => _client.MccmncAsync(null));

                    IReadOnlyList<MccMnc>? mccMnc = response.Value;

                    if (mccMnc != null && mccMnc.Count > 0)
                    {
                        _mccMnc = mccMnc;
                        Barrel.Current.Add(KEY_MCCMNC, _mccMnc, Constantes.DURACION_CACHE, DataServiceSourceGenerationContext.Default.IReadOnlyListMccMnc);
                    }
                }
                catch (Exception)
                {
                    // si no se puede cargar online, se utiliza la cache existente
                    // si no existe cache, no es posible operar.
                }

                progreso?.Invoke(1f);
            }
        }
        catch(Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            throw;
        }
        finally
        {
            _inicializando = false;
        }
    }
    
    /// <summary>
    /// Returns the first entry whose MCC and MNC strings match exactly. Returns null when nothing
    /// matches or the list is not loaded.
    /// </summary>
    public MccMnc? GetMccMnc(string mcc, string mnc)
    {
        return _mccMnc?.Where(m => m.Mcc == mcc && m.Mnc == mnc).FirstOrDefault();
    }
    
    public MccMnc? GetMccMnc(int id)
    {
        return _mccMnc?.Where(m => m.Id == id).FirstOrDefault();
    }

    public IEnumerable<MccMnc>? GetMccMnc(string countryCode)
    {
        // Ordering compares the codes as strings, not as numbers.
        return _mccMnc?.Where(m => m.CountryCode == countryCode).OrderBy(m=>m.Mcc).ThenBy(m=>m.Mnc);
    }
    
    public IEnumerable<MccMnc>? GetMccMncByBrand(string countryCode, string brand)
    {
        // The search ignores case because the term and both fields are upper-cased. It matches
        // substrings of Operator or Brand, and an entry with a null field never matches on that
        // field.
        brand = brand.ToUpper();
        return _mccMnc?.Where(m => m.CountryCode == countryCode && (m.Operator?.ToUpper().Contains(brand) == true || m.Brand?.ToUpper().Contains(brand) == true))
            .OrderBy(m=>m.Operator).ThenBy(m=>m.Brand);
    }
    
    public IReadOnlyList<Pais>? GetPaises()
    {
        return _paises;
    }
    
    public Pais? GetPais(string countryCode)
    {
        return _paises?.Where(p => p.CountryCode == countryCode).FirstOrDefault();
    }

    public async Task DescargarLogos(Action<float>? progreso, bool ignorarCache)
    {
        // Requires the network list, so Inicializar or InicializarOffline must run first.
        if (_mccMnc == null || _descargandoLogos)
        {
            return;
        }

        try
        {
            _descargandoLogos = true;

            using var client = new HttpClient();

            var cacheDir = Path.Combine(FileSystem.CacheDirectory, LOGOS_DIR);

            if (!Directory.Exists(cacheDir))
            {
                Directory.CreateDirectory(cacheDir);
            }

            // The trailing separator makes the prefix check below reject sibling folders such as
            // "logos2" as well as paths that leave the folder.
            var cacheRoot = Path.GetFullPath(cacheDir);
            if (!cacheRoot.EndsWith(Path.DirectorySeparatorChar))
            {
                cacheRoot += Path.DirectorySeparatorChar;
            }

            // total counts only entries that have a logo, the same entries that increment cnt, so
            // progress ends at 1. When total is zero, progreso is never called, so there is no
            // division by zero.
            var total = _mccMnc.Where(m=>!string.IsNullOrEmpty(m.Logo)).Count();
            var cnt = 0;

            if (ignorarCache)
            {
                // Only files directly in the folder are deleted, which forces every logo to
                // download again.
                foreach (var file in Directory.EnumerateFiles(cacheDir))
                {
                    File.Delete(file);
                }
            }
            
            foreach (var mm in _mccMnc)
            {
                if (!string.IsNullOrEmpty(mm.Logo))
                {
                    try
                    {
                        // cnt is incremented before the skip checks, so skipped or failed logos
                        // still advance progress.
                        cnt++;

                        var url = Constantes.Servidor("https://antenas-api.example") + "/Images/Logos/" + mm.Logo;
                        var outFile = Path.GetFullPath(Path.Combine(cacheDir, mm.Logo));

                        // A logo name such as "../x.png" resolves outside the cache folder and is
                        // skipped.
                        if (!outFile.StartsWith(cacheRoot, StringComparison.Ordinal))
                        {
                            continue;
                        }

                        // An existing file is kept without checking it. Only ignorarCache empties
                        // the folder first.
                        if (File.Exists(outFile)) // ya se descargó anteriormente?
                        {
                            continue;
                        }

                        var b = await client.GetByteArrayAsync(url);

                        if (b != null)
                        {
                            File.WriteAllBytes(outFile, b);
                        }
                    }
                    catch (Exception)
                    {
                        // en caso de fallo, continúa con los siguientes logos
                    }
                    finally
                    {
                        // For example, with 12 logos, after the third one progreso receives 3 / 12
                        // = 0.25.
                        progreso?.Invoke((float)cnt / total);
                    }
                }
            }   
        }
        catch (Exception e)
        {
            // Errors outside the per-logo loop, such as failing to create the folder, are recorded
            // but not rethrown.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            return;
        }
        finally
        {
            _descargandoLogos = false;
        }
    }
    
    /// <summary>
    /// Refresca países, MccMnc y logos
    /// </summary>
    /// <param name="ignorarCache">Si es true, ignora la caché y vuelve a descargar todo.</param>
    public async Task Refrescar(bool ignorarCache = false)
    {
        try
        {
            // The error is caught here so the logo download still runs with whatever network list
            // is already loaded.
            await Inicializar(null, ignorarCache);
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
        
        try
        {
            // descarga logos
            await DescargarLogos(null, ignorarCache);
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }
    
    public class MyClientOptions: Azure.Core.ClientOptions
    {
    }


    /// <summary>
    /// Each list is read in its own try block, so a failed read of one list does not prevent
    /// reading the other.
    /// </summary>
    public void Initialize(Prism.Navigation.INavigationParameters parameters)
    {
        try
        {
            _paises = Barrel.Current.Get<IReadOnlyList<Pais>?>(KEY_PAIS, DataServiceSourceGenerationContext.Default.IReadOnlyListPais);
            
            // A cached list in which no entry has a country code is dropped. All is true for an
            // empty list, so an empty cached list is dropped too.
            if (_paises?.All(p => p.CountryCode == null) == true)
            {
                _paises = null; // elimina la lista vieja
            }
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
        
        try
        {
            _mccMnc = Barrel.Current.Get<IReadOnlyList<MccMnc>?>(KEY_MCCMNC, DataServiceSourceGenerationContext.Default.IReadOnlyListMccMnc);
            
            if (_mccMnc?.All(p => p.CountryCode == null) == true)
            {
                _mccMnc = null; // elimina la lista vieja
            }
        }
        catch (Exception e)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
        }
    }
}
