/*
 * Drives FirmwareUpdateViewModel against the device environment's driver, wrapped in the app's
 * UsbDriverService and registered in Splat, with a ViewLocatorService built on a contract string
 * that the page also gets. Each test attaches a controller, activates the page, waits until the
 * page lists that device, runs an update, and detaches the controller in finally. The Update
 * helper hands the page a menu item and waits for the info dialog, which closes both a failed and
 * a successful run. The recovery test first puts the controller into DFU mode by a driver command,
 * then lets the page take the file from a registered file service.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Customizer.Interfaces;
using Customizer.Services;
using Customizer.Tests.App.Configurations;
using Customizer.Tests.Devices;
using customizerDriversLib.Entry.Commands;
using Customizer.ViewModels.Home;
using FluentAvalonia.UI.Controls;
using Generated;
using Splat;
using Xunit;

namespace Customizer.Tests.App.Firmware;

/// <summary>
/// The Update page (FirmwareUpdateViewModel) programs the controller stand-in from a .hex file of this folder, through the
/// app's driver service over the device tests' driver.
/// </summary>
[Collection(DeviceEnvironment.Collection)]
public class FirmwareUpdateTests
{
    private readonly DeviceEnvironment _env;
    /// <summary>
    /// A fresh GUID per test instance, so the view locator and the pages of this instance share a
    /// key no other instance uses.
    /// </summary>
    private readonly string _contract = Guid.NewGuid().ToString();

    public FirmwareUpdateTests(DeviceEnvironment env)
    {
        _env = env;
        // Registered again for every test instance; each page built afterwards finds this driver
        // through Splat.
        Locator.CurrentMutable.RegisterConstant<IUsbDriverService>(new UsbDriverService(env.Driver));
        _ = new ViewLocatorService(_contract);
    }

    /// <summary>
    /// CallerFilePath fills in the path of this source file at compile time, so the .hex files are
    /// looked up next to the source, which must be present when the tests run.
    /// </summary>
    private static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path)!;

    private static async Task<bool> Update(FirmwareUpdateViewModel page, int deviceId, string file)
    {
        // The menu item carries the platform, the device id, the file name shown to the user and
        // the full path that is programmed.
        page.UpdateInvoke(new FirmwareUpdateMenuItem(Platform.TgMini, deviceId, Path.GetFileName(file), file));
        // UpdateInfoOpen turns true at the end of a run whether it worked or not; the outcome is
        // read only afterwards from UpdateSucceeded.
        await DeviceEnvironment.Until(() => page.UpdateInfoOpen, "The update did not end.");
        return page.UpdateSucceeded;
    }

    [AvaloniaFact]
    public async Task UpdateProgramsTheControllerWithTheFileOfItsPlatformAndRefusesAnotherPlatformsFile()
    {
        var controller = await _env.Attach("PririLio200", "1.2", "--header-address", "0x08028238");
        try
        {
            var page = new FirmwareUpdateViewModel(_contract);
            // Every alert is answered with the primary button, so no confirmation question holds
            // the update up.
            page.ShowAlert.RegisterHandler(alert => alert.SetOutput(FAContentDialogResult.Primary));
            using var activation = page.Activator.Activate();
            // DeviceCollection can still be null before the page fills it; comparing with true
            // counts null as not listed.
            await DeviceEnvironment.Until(() => page.DeviceCollection?.Any(x => x.Device.DeviceId == controller.DeviceId) == true, "The controller is not listed.");

            // A platform the product data does not know: refused before anything is written.
            Assert.False(await Update(page, controller.DeviceId, Path.Combine(Here(), "OtherPlatform-1.3.0.hex")));
            // Passes when the DFU folder is missing or empty, so neither case counts as a write.
            Assert.False(Directory.Exists(controller.DfuDir) && Directory.EnumerateFiles(controller.DfuDir).Any());

            Assert.True(await Update(page, controller.DeviceId, Path.Combine(Here(), "TgMini", "PririLio200-1.3.0.hex")));
            // The controller restarts with the file's firmware.
            Assert.Equal("1.3.0", await _env.FirmwareVersion(controller));
        }
        finally
        {
            // Detached in finally, so a failed assertion does not leave the controller attached
            // for the next test of the shared collection.
            await _env.Detach(controller);
        }
    }

    [AvaloniaFact]
    public async Task RecoveryUpdateProgramsAControllerInDfuModeFromThePickedFile()
    {
        var controller = await _env.Attach("PririLio200", "1.2", "--header-address", "0x08028238");
        try
        {
            // The controller put into DFU mode; it shows up in the DFU folder.
            await _env.Driver.GetLink(controller.DeviceId, 8646, 8646).ExecuteCommand(new EnterDfuCmd()).WaitAsync(DeviceEnvironment.Timeout);
            // Polls until at least one .dfu file exists in the controller's DFU folder.
            await DeviceEnvironment.Until(() => Directory.Exists(controller.DfuDir) && Directory.EnumerateFiles(controller.DfuDir, "*.dfu").Any(), "The controller did not enter DFU mode.");

            // The page asks the app's file service for the file; the picker answers with the image of the controller's platform.
            var window = new Window();
            window.Show();
            Locator.CurrentMutable.RegisterConstant<IFileService>(new PickedFileService(window, Here()) { SavePath = Path.Combine(Here(), "TgMini", "PririLio200-1.3.0.hex") });
            var page = new FirmwareUpdateViewModel(_contract);
            page.ShowAlert.RegisterHandler(alert => alert.SetOutput(FAContentDialogResult.Primary));
            using var activation = page.Activator.Activate();

            // Subscribing starts the command; its end is not awaited here but seen through
            // UpdateInfoOpen.
            page.UpdateDfuCommand.Execute().Subscribe();
            await DeviceEnvironment.Until(() => page.UpdateInfoOpen, "The recovery did not end.");
            // The page's info message becomes the failure text when the recovery fails.
            Assert.True(page.UpdateSucceeded, page.UpdateInfoMessage);
            Assert.Equal("1.3.0", await _env.FirmwareVersion(controller));
        }
        finally
        {
            await _env.Detach(controller);
        }
    }
}
