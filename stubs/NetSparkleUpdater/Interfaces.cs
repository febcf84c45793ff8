// Stand-in for NetSparkleUpdater.Interfaces (package NetSparkleUpdater, not served): the parts a
// host application supplies (log, UI, downloaders, signature check).

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;

namespace NetSparkleUpdater.Interfaces;

public interface ILogger
{
    void PrintMessage(string message, params object[] arguments);
}

/// <summary>Downloads the appcast (and its signature) as text.</summary>
public interface IAppCastDataDownloader
{
    Task<string> DownloadAndGetAppCastDataAsync(string url, CancellationToken cancellationToken = default);
}

/// <summary>Downloads an update file.</summary>
public interface IUpdateDownloader
{
    Task DownloadFileAsync(string url, string downloadFilePath, CancellationToken cancellationToken = default);
}

/// <summary>Checks Ed25519 (or other) signatures of downloaded data.</summary>
public interface ISignatureVerifier
{
    SecurityMode SecurityMode { get; set; }

    bool HasValidKeyInformation();

    ValidationResult VerifySignature(string? signature, byte[] dataToVerify);

    ValidationResult VerifySignatureOfFile(string? signature, string binaryPath);
}

/// <summary>The "checking for updates" window.</summary>
public interface ICheckingForUpdates
{
    event EventHandler UpdatesUIClosing;

    void Show();

    void Close();
}

/// <summary>The window that offers an update and reports the user's answer.</summary>
public interface IUpdateAvailable
{
    event UserRespondedToUpdate UserResponded;

    void Show();

    void Close();
}

/// <summary>Creates the updater's windows and messages.</summary>
public interface IUIFactory
{
    ICheckingForUpdates CreateCheckingForUpdatesWindow();

    IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, string currentVersion);

    void ShowVersionIsUpToDate();

    void ShowVersionIsSkippedByUserRequest();

    void ShowCannotDownloadAppcast(string? appcastUrl);

    void ShowDownloadErrorMessage(string message, string? appcastUrl);
}
