// Plays the Android host for the net10.0 build: the platform services MAUI's net10.0 build lacks.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace Antenas.Host;

// Android's SharedPreferences: one JSON file, values kept as invariant text, written on every change.
sealed class JsonPreferences(string file) : IPreferences
{
    /// <summary>
    /// One store per shared-preferences name, each mapping keys to text. A null name and an empty
    /// name share the same store. The file is read once, when the object is built; without a file
    /// the stores start empty, and text that is not valid JSON makes construction throw.
    /// </summary>
    readonly Dictionary<string, Dictionary<string, string>> _all = File.Exists(file)
        ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file)) : new();

    /// <summary>
    /// Returns the named store, adding an empty one when absent, so even a read such as ContainsKey
    /// or Get adds an entry that the next Save writes out. Every caller holds the lock on _all,
    /// because Dictionary is not thread-safe.
    /// </summary>
    Dictionary<string, string> Shared(string? name)
    {
        if (!_all.TryGetValue(name ?? "", out var d)) _all[name ?? ""] = d = new();
        return d;
    }

    void Save() => File.WriteAllText(file, JsonSerializer.Serialize(_all, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

    /// <summary>
    /// Runs under the lock, like every access to _all.
    /// </summary>
    public bool ContainsKey(string key, string? sharedName) { lock (_all) return Shared(sharedName).ContainsKey(key); }

    public void Remove(string key, string? sharedName) { lock (_all) { Shared(sharedName).Remove(key); Save(); } }

    /// <summary>
    /// Drops the whole named store. The next access to that name recreates it empty.
    /// </summary>
    public void Clear(string? sharedName) { lock (_all) { _all.Remove(sharedName ?? ""); Save(); } }

    public void Set<T>(string key, T value, string? sharedName)
    {
        // A null value removes the key instead of storing it, so a later Get returns the caller's
        // default.
        if (value is null) { Remove(key, sharedName); return; }
        // Picks the text form that Get parses back. DateTime becomes its ToBinary number, which
        // keeps its Kind. DateTimeOffset becomes round-trip "O" text. Other IFormattable values
        // use the invariant culture, so 1.5 is stored as "1.5" and never as "1,5". Everything
        // else, such as strings and bools, uses ToString, so true becomes "True".
        var text = value switch
        {
            DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
            DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString()
        };
        lock (_all) { Shared(sharedName)[key] = text; Save(); }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName)
    {
        string text;
        // The lock covers only the lookup; parsing happens outside it. A missing key returns
        // defaultValue unchanged.
        lock (_all) if (!Shared(sharedName).TryGetValue(key, out text)) return defaultValue;
        // A Nullable<T> is parsed as its underlying type, so int? reads its text as int.
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        // Reverses Set's forms: DateTime from the ToBinary number, DateTimeOffset from "O" text
        // with RoundtripKind, and anything else through Convert.ChangeType with the invariant
        // culture. For example, "True" gives bool true and "1.5" gives 1.5. Text that does not
        // parse as the requested type throws to the caller.
        object value = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return (T)value;
    }
}

sealed class HostFileSystem(string dataDir) : IFileSystem
{
    /// <summary>
    /// CreateDirectory creates the folder if needed and returns it, so both folders exist as soon
    /// as the instance is built. Each path is absolute.
    /// </summary>
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(dataDir, "appdata")).FullName;
    /// <summary>
    /// Package files are read from a Raw folder beside the host's binaries.
    /// </summary>
    static string Package(string name) => Path.Combine(AppContext.BaseDirectory, "Raw", name);
    /// <summary>
    /// File.OpenRead runs before the task is made, so a missing file throws from this call itself
    /// rather than in the returned task.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Package(filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Package(filename)));
}

/// <summary>
/// Fixed values that describe an Android 14 phone emulator; nothing is read from the machine.
/// </summary>
sealed class AndroidDeviceInfo : IDeviceInfo
{
    public string Model => "sdk_gphone64_x86_64";
    public string Manufacturer => "Google";
    public string Name => "Android Emulator";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

sealed class HostAppInfo(Version version) : IAppInfo
{
    public string PackageName => "com.antenas";
    public string Name => "Antenas";
    public string VersionString => version.ToString(3);
    public Version Version => version;
    /// <summary>
    /// The fourth part of the version, for example 4 for 1.2.3.4.
    /// </summary>
    public string BuildString => version.Revision.ToString();
    /// <summary>
    /// Prints a line instead of opening any settings screen.
    /// </summary>
    public void ShowSettingsUI() => Console.WriteLine("Ajustes de la aplicación");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

sealed class PrintingLauncher : ILauncher
{
    /// <summary>
    /// Reports every URI as openable.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    /// <summary>
    /// Prints the target and reports success without opening anything.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri) { Console.WriteLine($"Launcher: {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { Console.WriteLine($"Launcher: {request.File.FullPath}"); return Task.FromResult(true); }
    /// <summary>
    /// Same as OpenAsync, so it also always succeeds.
    /// </summary>
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

// Android's named font sizes (sp), which XAML sizes such as Size="Header" ask for.
sealed class AndroidFontSizes : IFontNamedSizeService
{
    /// <summary>
    /// Ignores the element type and useOldSizes. Any size not listed, NamedSize.Default among them,
    /// gets 14.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24, _ => 14
    };
}

// Android's application handler: elements find the app's MauiContext through it (animations need it).
sealed class AppHandler : ElementHandler<IApplication, object>
{
    /// <summary>
    /// Gives the handler the app's MauiContext at construction, before any element asks for it.
    /// </summary>
    public AppHandler(IMauiContext context) : base(ElementMapper) => SetMauiContext(context);
    /// <summary>
    /// The platform element is a bare object; nothing is rendered.
    /// </summary>
    protected override object CreatePlatformElement() => new();
}

// Android's main looper: one thread running a queue of actions, with a SynchronizationContext so awaits come back to it.
sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread;

    public UiThread()
    {
        // IsBackground lets the process exit while this thread is still running.
        _thread = new Thread(() =>
        {
            // Installs this context on the thread, so an await inside a dispatched action resumes
            // on this same thread.
            SetSynchronizationContext(this);
            // Blocks until an action is queued. After Stop, the loop drains what is already queued
            // and then ends. A throwing action is printed and the loop carries on, so one failure
            // does not stop the thread.
            foreach (var action in _queue.GetConsumingEnumerable())
                try { action(); }
                catch (Exception e) { Console.WriteLine($"Excepción en el hilo de UI: {e}"); }
        }) { Name = "UI", IsBackground = true };
        _thread.Start();
    }

    public bool IsCurrent => Thread.CurrentThread == _thread;
    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));
    /// <summary>
    /// Returns the same instance, so every captured copy posts into the one queue.
    /// </summary>
    public override SynchronizationContext CreateCopy() => this;

    public bool Dispatch(Action action)
    {
        // After Stop, Add throws InvalidOperationException; the action is dropped and false is
        // returned.
        try { _queue.Add(action); return true; }
        catch (InvalidOperationException) { return false; }
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        // Waits on the thread pool, then queues the action. It returns true at once, even when the
        // later Dispatch fails because Stop has run.
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiTimer(this);
    public bool IsDispatchRequired => !IsCurrent;
    public IDispatcher GetForCurrentThread() => this;

    public void Stop()
    {
        _queue.CompleteAdding();
        // Stops intake and waits for the queued actions to finish. Called on the UI thread itself,
        // Join would wait on its own thread forever, so it is skipped there.
        if (!IsCurrent) _thread.Join();
    }
}

sealed class UiTimer(UiThread ui) : IDispatcherTimer
{
    Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => _timer != null;
    public event EventHandler? Tick;

    public void Start()
    {
        // Start restarts the timer, so a new Interval only takes effect on the next Start.
        Stop();
        // Clamps the period to at least one millisecond; an Interval of zero gives 1 ms.
        var period = TimeSpan.FromTicks(Math.Max(Interval.Ticks, TimeSpan.TicksPerMillisecond));
        // The timer fires on the thread pool and queues OnTick on the UI thread. A non-repeating
        // timer gets an infinite period, so it fires once.
        _timer = new Timer(_ => ui.Dispatch(OnTick), null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
    }

    void OnTick()
    {
        // A tick queued before Stop can still arrive afterwards; this check drops it.
        if (!IsRunning) return;
        // A one-shot timer stops before raising Tick, so a Tick handler can call Start again.
        if (!IsRepeating) Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }

    public void Stop()
    {
        _timer?.Dispose();
        _timer = null;
    }
}
