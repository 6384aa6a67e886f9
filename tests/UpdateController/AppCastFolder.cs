using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using FenleNex.Win.SharedDependencies.UpdateController;
using FenleNex.Win.SharedDependencies.UpdateController.Interfaces;
using NetSparkleUpdater;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace Ixveno.Tests.UpdateController;

/// <summary>
/// App casts and update files written into a temporary folder, read from file URLs or from a
/// loopback HTTP server on a free port. The running version is the test host's, as the controller
/// reads the entry assembly.
/// </summary>
public sealed class AppCastFolder : IDisposable
{
    private static readonly DSA Key = DSA.Create(2048);
    private readonly HttpListener _listener = new();

    public static readonly Version Running = Assembly.GetEntryAssembly().GetName().Version;
    public static readonly Version Older = new(Running.Major - 1, 0, 0, 0);
    public static readonly Version Newer = new(Running.Major + 1, 0, 0, 0);
    public static readonly Version NewerBeta = new(Running.Major + 2, 0, 0, 0);
    public static readonly string PublicKey = Convert.ToBase64String(Key.ExportSubjectPublicKeyInfo());

    public AppCastFolder()
    {
        Directory.CreateDirectory(Folder);
        HttpUrl = $"http://127.0.0.1:{Loopback.FreePort()}/";
        _listener.Prefixes.Add(HttpUrl);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "appcasts-" + Guid.NewGuid());
    public string HttpUrl { get; }
    public string FileUrl(string name) => new Uri(Path.Combine(Folder, name)).AbsoluteUri;

    /// <summary>Writes an update file and returns its signature, or a signature of other bytes.</summary>
    public string WriteUpdateFile(string name, bool goodSignature)
    {
        byte[] content = RandomNumberGenerator.GetBytes(200_000);
        File.WriteAllBytes(Path.Combine(Folder, name), content);
        return Convert.ToBase64String(Key.SignData(goodSignature ? content : content[1..], HashAlgorithmName.SHA256));
    }

    public void WriteAppCast(string name, params (string Title, Version Version, DateTime Date, string Url, string Signature)[] items)
    {
        string entries = string.Concat(items.Select(x => $"""
            <item><title>{x.Title}</title><pubDate>{x.Date:r}</pubDate>
            <sparkle:releaseNotesLink>{HttpUrl}notes.html</sparkle:releaseNotesLink>
            <enclosure url="{x.Url}" sparkle:version="{x.Version}" sparkle:signature="{x.Signature}" type="application/octet-stream" /></item>
            """));
        File.WriteAllText(Path.Combine(Folder, name), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <rss version="2.0" xmlns:sparkle="http://www.andymatuschak.org/xml-namespaces/sparkle"><channel><title>Ixveno</title>{entries}</channel></rss>
            """);
    }

    private async Task Serve()
    {
        try
        {
            while (true)
            {
                HttpListenerContext context = await _listener.GetContextAsync();
                string path = Path.Combine(Folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                context.Response.StatusCode = File.Exists(path) ? 200 : 404;
                if (File.Exists(path)) await context.Response.OutputStream.WriteAsync(await File.ReadAllBytesAsync(path));
                context.Response.Close();
            }
        }
        catch (Exception) when (!_listener.IsListening)
        {
        }
    }

    public void Dispose()
    {
        _listener.Stop();
        Directory.Delete(Folder, true);
    }
}

/// <summary>
/// The update UI as the program's dialog plays it, answering for the user: it asks to install the
/// offered update and, when told to, to run the downloaded file. Outcome tells how the flow ended.
/// </summary>
public sealed class ScriptedUpdateUI : UpdateUIBase, IUpdateUIFactory
{
    private bool _offered;

    public ScriptedUpdateUI(bool installWhenDownloaded) : base("Ixveno")
    {
        InstallWhenDownloaded = installWhenDownloaded;
    }

    public bool InstallWhenDownloaded { get; }
    public TaskCompletionSource<string> Outcome { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    public List<AppCastItem> Offered { get; private set; }

    public IUpdateUI CreateUpdateUIFactory(string windowsWebView2UserDataFolder) => this;
    public Task InvokeOnUIThreadAsync(Func<Task> func) => func();

    public override IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, ISignatureVerifier signatureVerifier, string currentVersion = "", string appName = "the application", bool isUpdateAlreadyDownloaded = false)
    {
        Offered = updates;
        CurrentItem = updates.First();
        _offered = true;
        return this;
    }

    public override void Show()
    {
        if (_offered)
        {
            _offered = false;
            OnUserResponded(NetSparkleUpdater.Enums.UpdateAvailableResult.InstallUpdate);
        }
    }

    public override void FinishedDownloadingFile(bool isDownloadedFileValid)
    {
        if (InstallWhenDownloaded) OnDownloadProcessCompleted(true);
        else Outcome.TrySetResult(isDownloadedFileValid ? "valid download" : "invalid download");
    }

    public override void ShowVersionIsUpToDate() => Outcome.TrySetResult("up to date");
    public override void ShowCannotDownloadAppcast(string appcastUrl) => Outcome.TrySetResult("cannot download appcast");
    public override void ShowDownloadErrorMessage(string message, string appcastUrl) => Outcome.TrySetResult("download error");
    public override void ShowUnknownInstallerFormatMessage(string downloadFileName) => Outcome.TrySetResult("unknown installer " + Path.GetExtension(downloadFileName));
    public override ICheckingForUpdates ShowCheckingForUpdates() => this;
    public override IDownloadProgress CreateProgressWindow(string downloadTitle, string actionButtonTitleAfterDownload) => this;
    public override bool DisplayErrorMessage(string errorMessage) => true;
    public override void OnDownloadProgressChanged(object sender, ItemDownloadProgressEventArgs args) { }
    public override void ShowVersionIsSkippedByUserRequest() { }
    public override void Shutdown() { }
    public override void HideSkipButtonBase() { }
    public override void BringToFront() { }
    public override void ShowToast(Action clickHandler) { }
    public override void SetDownloadAndInstallButtonEnabled(bool shouldBeEnabled) { }
    public override bool CanShowToastMessages() => false;
    public override void Close() { }
    public override void HideReleaseNotesBase() { }
    public override void HideRemindMeLaterButtonBase() { }
}
