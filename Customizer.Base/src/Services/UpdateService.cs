using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Customizer.Components;
using Customizer.Interfaces;
using Customizer.ViewModels.Update;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.SignatureVerifiers;
using Splat;
using System;
using System.Net;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Customizer.Services;

/// <summary>
/// Wrapper around the <see cref="SparkleUpdater"/> class and provides access to the
/// <see cref="Splat.LogHost"/> to log messages to.
/// </summary>
public class UpdateService : IUpdateService, IEnableLogger
{
    private readonly ReplaySubject<bool> _showUpdateAvailable = new(1);
    private SparkleUpdater _sparkle;

    /// <summary>
    /// A stream of events which indicate there is an update available.
    /// </summary>
    public IObservable<bool> ShowUpdateAvailable => _showUpdateAvailable;

    public UpdateService()
    {
        Bitmap icon = new(AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/logo.ico")));
        var logWriter = new CustomLogWriter(this.Log());

        _sparkle = new(Environment.GetEnvironmentVariable("CUSTOMIZER_APPCAST_URL") ?? "https://software.example/customizer/appcast.xml",
                       new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, "ZdLU1NY6v1CwAkUEXV18rdET0xkh2v0w0urgEd/KL24=", "NetSparkle_Ed25519.pub", false, 25 * 1024 * 1024))
        {
            LogWriter = logWriter,
            ShowsUIOnMainThread = true // Show the UI on the main thread
        };
        _sparkle.UIFactory = new UpdateUIFactory(icon, "", "")
                             { ReleaseNotesGrabberOverride = new CustomReleaseNotesGrabber(_sparkle) };

        _sparkle.AppCastDataDownloader = new CustomWebRequestAppCastDataDownloader(_sparkle.LogWriter);
        _sparkle.UpdateDownloader = new CustomUpdateDownloader(_sparkle.LogWriter);

        _sparkle.SecurityProtocolType =
            SecurityProtocolType.Tls12; // There are problems with SSL/HTTPS without this on Win7.

        _sparkle.UpdateDetected += sparkleOnUpdateDetected();
        _sparkle.UpdateCheckStarted += (sender) =>
                                       {
                                           _showUpdateAvailable.OnNext(false);
                                           this.Log().Info("Update check started");

                                           _sparkle.UpdateDetected -= sparkleOnUpdateDetected();
                                       };

        _sparkle.UpdateCheckFinished += (sender, args) =>
                                        {
                                            _showUpdateAvailable.OnNext(args == UpdateStatus.UpdateAvailable);
                                            this.Log().Info("Update check finished");

                                            _sparkle.UpdateDetected += sparkleOnUpdateDetected();
                                        };

        _sparkle.UserRespondedToUpdate += (sender, args) =>
                                          {
                                              this.Log().Info(
                                                  $"User responded to update: {args.Result}");

                                              var skipped = args.Result == UpdateAvailableResult.SkipUpdate;
                                              var show = !skipped;
                                              if (!skipped)
                                              {
                                                  var accepted = args.Result switch
                                                         {
                                                             UpdateAvailableResult.InstallUpdate or
                                                                 UpdateAvailableResult.RemindMeLater =>
                                                                 true,
                                                             _ => false
                                                         };

                                                  if (accepted)
                                                  {
                                                      // In the case we were skipping this update, clear it out since
                                                      // we've now seen it and chosen to update or not.
                                                      _sparkle.Configuration.SetVersionToSkip(String.Empty);
                                                  }
                                                  else if (!string.IsNullOrWhiteSpace(_sparkle.Configuration
                                                           .LastVersionSkipped))
                                                  {
                                                      show = false;
                                                  }
                                              }

                                              _showUpdateAvailable.OnNext(show);
                                          };

        _sparkle.LoopFinished += (sender, args) =>
                                 {
                                     this.Log().Info("Loop finished");

                                     _showUpdateAvailable.OnNext(args);
                                 };

        _sparkle.StartLoop(true, true); // start our update check loop
    }

    private UpdateDetected sparkleOnUpdateDetected() =>
        (sender, obj) => { obj.NextAction = NextUpdateAction.ProhibitUpdate; };

    /// <summary>
    /// Find the latest release manually.  The UI inside
    /// the app will not change and there will be no update
    /// notification window.
    /// </summary>
    public async Task CheckForUpdates()
    {
        await _sparkle.CheckForUpdatesAtUserRequest(true);
    }

    /// <summary>
    /// Searches to see if there is an update available.
    /// </summary>
    /// <returns>Update information</returns>
    public async Task<UpdateInfo> CheckForUpdatesQuietly() => await _sparkle.CheckForUpdatesQuietly();

    /// <summary>
    /// Shows the user the UI to update the software.
    /// </summary>
    public void ShowUpdate()
    {
        var items = _sparkle.LatestAppCastItems;

        if (items != null)
        {
            _sparkle.ShowUpdateNeededUI(items);
        }
    }
}
