// Stand-in for NetSparkleUpdater.SparkleUpdater (package NetSparkleUpdater, not served): downloads the
// appcast, compares its versions with the installed one, raises the update events, shows the
// UIFactory's windows, and downloads, checks and starts an accepted update.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

public class SparkleUpdater : IDisposable
{
    private readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;
    private readonly CancellationTokenSource _loopCancellation = new();
    private readonly SemaphoreSlim _checking = new(1, 1);
    private ILogger _logWriter = new LogWriter();

    public SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
    {
        AppCastUrl = appcastUrl;
        SignatureVerifier = signatureVerifier;
        AppCastDataDownloader = new WebRequestAppCastDataDownloader(_logWriter);
        UpdateDownloader = new WebClientFileDownloader(_logWriter);
    }

    public string AppCastUrl { get; set; }

    public ISignatureVerifier SignatureVerifier { get; set; }

    public ILogger LogWriter
    {
        get => _logWriter;
        set => _logWriter = value ?? new LogWriter();
    }

    /// <summary>Create and show the UI through the thread that created the updater.</summary>
    public bool ShowsUIOnMainThread { get; set; }

    public IUIFactory? UIFactory { get; set; }

    public IAppCastDataDownloader AppCastDataDownloader { get; set; }

    public IUpdateDownloader UpdateDownloader { get; set; }

    /// <summary>Kept for callers that set it; HttpClient picks the TLS version itself.</summary>
    public SecurityProtocolType SecurityProtocolType { get; set; }

    public Configuration Configuration { get; set; } = new();

    /// <summary>The newer items found by the last check, newest first.</summary>
    public List<AppCastItem>? LatestAppCastItems { get; private set; }

    public TimeSpan CheckFrequency { get; private set; } = TimeSpan.FromHours(24);

    public event UpdateDetected? UpdateDetected;

    public event UpdateCheckStarted? UpdateCheckStarted;

    public event UpdateCheckFinished? UpdateCheckFinished;

    public event UserRespondedToUpdate? UserRespondedToUpdate;

    public event LoopFinishedOperation? LoopFinished;

    /// <summary>
    /// Checks now (when asked and due, or forced) and then every <paramref name="checkFrequency"/>
    /// (24 hours if not given) in the background, until the updater is disposed.
    /// </summary>
    public void StartLoop(bool doInitialCheck, bool forceInitialCheck = false, TimeSpan? checkFrequency = null)
    {
        CheckFrequency = checkFrequency ?? TimeSpan.FromHours(24);
        var token = _loopCancellation.Token;
        _ = Task.Run(async () =>
        {
            var check = doInitialCheck &&
                        (forceInitialCheck || DateTime.Now - Configuration.LastCheckTime >= CheckFrequency);
            while (!token.IsCancellationRequested)
            {
                if (check)
                {
                    var info = await CheckForUpdates(false, false, token);
                    LoopFinished?.Invoke(this, info.Status == UpdateStatus.UpdateAvailable);
                }
                check = true;
                try
                {
                    await Task.Delay(CheckFrequency, token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }, token);
    }

    /// <summary>Checks without any UI.</summary>
    public Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersion = false) =>
        CheckForUpdates(ignoreSkippedVersion, false, CancellationToken.None);

    /// <summary>
    /// Checks with the "checking" window; a found update is offered (UpdateDetected handlers may
    /// prohibit it), else the user is told why there is none.
    /// </summary>
    public async Task<UpdateInfo> CheckForUpdatesAtUserRequest(bool ignoreSkippedVersion = false)
    {
        var checkingWindow = UIFactory == null ? null : await OnUi(() => UIFactory.CreateCheckingForUpdatesWindow());
        if (checkingWindow != null)
            await OnUi(() => { checkingWindow.Show(); return true; });

        var info = await CheckForUpdates(ignoreSkippedVersion, checkingWindow != null, CancellationToken.None);

        if (checkingWindow != null)
            await OnUi(() => { checkingWindow.Close(); return true; });

        switch (info.Status)
        {
            case UpdateStatus.UpdateAvailable:
                break;
            case UpdateStatus.UpdateNotAvailable:
                await OnUi(() => { UIFactory?.ShowVersionIsUpToDate(); return true; });
                break;
            case UpdateStatus.UserSkipped:
                await OnUi(() => { UIFactory?.ShowVersionIsSkippedByUserRequest(); return true; });
                break;
            default:
                await OnUi(() => { UIFactory?.ShowCannotDownloadAppcast(AppCastUrl); return true; });
                break;
        }
        return info;
    }

    /// <summary>Shows the window that offers <paramref name="updates"/> and acts on the answer.</summary>
    public void ShowUpdateNeededUI(List<AppCastItem> updates)
    {
        if (UIFactory == null || updates.Count == 0)
            return;
        _ = OnUi(() =>
        {
            var window = UIFactory.CreateUpdateAvailableWindow(updates, Configuration.InstalledVersion);
            window.UserResponded += OnUserResponded;
            window.Show();
            return true;
        });
    }

    private async void OnUserResponded(object sender, UpdateResponseEventArgs e)
    {
        if (sender is IUpdateAvailable window)
        {
            window.UserResponded -= OnUserResponded;
            window.Close();
        }
        LogWriter.PrintMessage("User responded {0} to version {1}", e.Result, e.UpdateItem?.Version ?? "");

        if (e.Result == UpdateAvailableResult.SkipUpdate && e.UpdateItem != null)
            Configuration.SetVersionToSkip(e.UpdateItem.Version);

        UserRespondedToUpdate?.Invoke(this, e);

        if (e.Result == UpdateAvailableResult.InstallUpdate && e.UpdateItem != null)
            await InstallUpdate(e.UpdateItem);
    }

    /// <summary>Downloads the item, checks its signature and starts it.</summary>
    private async Task InstallUpdate(AppCastItem item)
    {
        if (string.IsNullOrWhiteSpace(item.DownloadLink))
            return;
        var fileName = Path.GetFileName(new Uri(item.DownloadLink).LocalPath);
        var path = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(fileName) ? "update-" + item.Version : fileName);
        try
        {
            await UpdateDownloader.DownloadFileAsync(item.DownloadLink, path);
            var result = SignatureVerifier.VerifySignatureOfFile(item.DownloadSignature, path);
            if (result == ValidationResult.Invalid)
            {
                File.Delete(path);
                throw new InvalidOperationException("The downloaded update has no valid signature.");
            }
            LogWriter.PrintMessage("Starting update {0}", path);
            // This stub starts the downloaded file through the shell and leaves the app running;
            // the library instead runs the installer after raising its close-application events.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            LogWriter.PrintMessage("Update {0} failed: {1}", item.Version, ex.Message);
            await OnUi(() => { UIFactory?.ShowDownloadErrorMessage(ex.Message, AppCastUrl); return true; });
        }
    }

    /// <summary>
    /// Offers the update: with UpdateDetected handlers, unless one prohibits it; without any, only to a
    /// user who asked (and still waits in the checking window).
    /// </summary>
    private async Task OnUpdateDetected(List<AppCastItem> updates, bool userRequest)
    {
        var show = userRequest;
        if (UpdateDetected != null)
        {
            var args = new UpdateDetectedEventArgs(NextUpdateAction.ShowStandardUserInterface, updates[0], updates);
            UpdateDetected.Invoke(this, args);
            // Any action but ShowStandardUserInterface only skips the window in this stub; the
            // library installs without UI on PerformUpdateUnattended.
            show = args.NextAction == NextUpdateAction.ShowStandardUserInterface;
        }
        if (show)
            await OnUi(() => { ShowUpdateNeededUI(updates); return true; });
    }

    /// <summary>Started, the appcast read, a found update offered, then Finished; one check at a time.</summary>
    private async Task<UpdateInfo> CheckForUpdates(bool ignoreSkippedVersion, bool userRequest, CancellationToken token)
    {
        await _checking.WaitAsync(token);
        try
        {
            return await CheckForUpdatesNow(ignoreSkippedVersion, userRequest, token);
        }
        finally
        {
            _checking.Release();
        }
    }

    private async Task<UpdateInfo> CheckForUpdatesNow(bool ignoreSkippedVersion, bool userRequest, CancellationToken token)
    {
        UpdateCheckStarted?.Invoke(this);
        var info = await GetUpdateStatus(ignoreSkippedVersion, token);
        LatestAppCastItems = info.Status == UpdateStatus.UpdateAvailable ? info.Updates : LatestAppCastItems;
        if (info.Status != UpdateStatus.CouldNotDetermine)
            Configuration.TouchCheckTime();
        LogWriter.PrintMessage("Update check{0} finished: {1}", userRequest ? " (user request)" : "", info.Status);
        if (info.Status == UpdateStatus.UpdateAvailable)
            await OnUpdateDetected(info.Updates, userRequest);
        UpdateCheckFinished?.Invoke(this, info.Status);
        return info;
    }

    /// <summary>Downloads and reads the appcast; newer items for this OS, newest first.</summary>
    private async Task<UpdateInfo> GetUpdateStatus(bool ignoreSkippedVersion, CancellationToken token)
    {
        List<AppCastItem> items;
        try
        {
            var appcast = await AppCastDataDownloader.DownloadAndGetAppCastDataAsync(AppCastUrl, token);
            if (SignatureVerifier.SecurityMode == SecurityMode.Strict)
            {
                var signature = await AppCastDataDownloader.DownloadAndGetAppCastDataAsync(AppCastUrl + ".signature", token);
                if (SignatureVerifier.VerifySignature(signature, Encoding.UTF8.GetBytes(appcast)) != ValidationResult.Valid)
                {
                    LogWriter.PrintMessage("The appcast signature is not valid");
                    return new UpdateInfo(UpdateStatus.CouldNotDetermine);
                }
            }
            items = AppCastItem.Parse(appcast);
        }
        catch (Exception e)
        {
            LogWriter.PrintMessage("Cannot read the appcast {0}: {1}", AppCastUrl, e.Message);
            return new UpdateInfo(UpdateStatus.CouldNotDetermine);
        }

        var installed = Configuration.InstalledVersion;
        var newer = items.Where(i => i.IsForThisOperatingSystem() && AppCastItem.CompareVersions(i.Version, installed) > 0)
                         .OrderByDescending(i => i, Comparer<AppCastItem>.Create((a, b) => AppCastItem.CompareVersions(a.Version, b.Version)))
                         .ToList();
        if (newer.Count == 0)
            return new UpdateInfo(UpdateStatus.UpdateNotAvailable);
        if (!ignoreSkippedVersion && !string.IsNullOrEmpty(Configuration.LastVersionSkipped) &&
            AppCastItem.CompareVersions(newer[0].Version, Configuration.LastVersionSkipped) <= 0)
            return new UpdateInfo(UpdateStatus.UserSkipped, newer);
        return new UpdateInfo(UpdateStatus.UpdateAvailable, newer);
    }

    /// <summary>Runs <paramref name="action"/> on the creating thread when ShowsUIOnMainThread asks for it.</summary>
    private Task<T> OnUi<T>(Func<T> action)
    {
        if (!ShowsUIOnMainThread || _uiContext == null || SynchronizationContext.Current == _uiContext)
            return Task.FromResult(action());
        var done = new TaskCompletionSource<T>();
        _uiContext.Post(_ =>
        {
            try
            {
                done.SetResult(action());
            }
            catch (Exception e)
            {
                done.SetException(e);
            }
        }, null);
        return done.Task;
    }

    public void Dispose()
    {
        _loopCancellation.Cancel();
        _loopCancellation.Dispose();
        GC.SuppressFinalize(this);
    }
}
