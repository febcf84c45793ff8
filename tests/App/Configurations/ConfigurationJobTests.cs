/*
 * Exercises the configuration editor: creating a configuration from the Start page, the editors
 * each menu page builds, the rules that tie parameter values together, typed dropdown input,
 * firmware version changes, saving and reopening, search, and the recent and pinned file lists.
 * Some tests drive the whole MainWindow through ConfigurationEnvironment's Find, WaitFor and
 * WaitUntil, which run the UI dispatcher's queue while polling. Others build EditConfigViewModel
 * directly and reach editors through Page and Editor. NewCp500 gives each test the same starting
 * product. The file tests swap IFileService in the locator for either PickedFileService or the
 * app's FileService with HOME pointed at a temporary folder.
 */
using System.Reactive.Linq;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Avalonia.Headless.XUnit;
using BeldaVan;
using BeldaVan.Models;
using Customizer.Interfaces;
using Customizer.Models;
using Customizer.Services;
using Customizer.ViewModels.Home;
using Customizer.ViewModels.Parameter;
using Customizer.Views;
using Customizer.Views.Home;
using Customizer.Views.Parameter;
using FluentAvalonia.UI.Controls;
using Generated;
using Splat;
using Xunit;
using static Customizer.Tests.App.Configurations.ConfigurationEnvironment;

namespace Customizer.Tests.App.Configurations;

public class ConfigurationJobTests
{
    private static Product NewCp500()
    {
        var product = Platform.TgMini.CreateProductInstance(ProductId.Cp500);
        // The version must be accepted: the version-change test expects 1.3 as its starting point.
        Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse("1.3")));
        // Defaults are loaded after the version is set, so they belong to the version in use.
        product.LoadDefaults();
        return product;
    }

    [AvaloniaFact]
    public void NewOpensAnEditorForTheChosenProductWithItsDefaults()
    {
        var window = ShowMainWindow();
        var start = WaitFor(() => Find<StartView>(window))!.ViewModel!;
        // RouteCommand is null until the Start view model has set it up, so the test waits before
        // using it.
        WaitUntil(() => start.RouteCommand != null);

        // ReactiveCommand.Execute is cold and does nothing until subscribed, so Subscribe is what
        // runs the New route.
        start.RouteCommand!.Execute(start.RouteOptions.First(x => x.Route == RouteOption.New)).Subscribe();
        var create = WaitFor(() => Find<CreateConfigView>(window));
        // The product cards are found by the Name of their ProductSelectionModel data context, and
        // raising the expander's Click picks that product, as a user's click would.
        var card = WaitFor(() => Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(create).OfType<FASettingsExpander>()
            .FirstOrDefault(x => (x.DataContext as ProductSelectionModel)?.Name == "Cp500"));
        card.RaiseEvent(new RoutedEventArgs(FASettingsExpander.ClickEvent));

        var edit = WaitFor(() => Find<EditConfigView>(window));
        var vm = edit.ViewModel!;
        Assert.Equal(ProductId.Cp500, vm.Product.Id);
        Assert.Equal(FirmwareVersion.Parse("1.3"), vm.Product.CurrentVersion);
        // Idle speed shows the default of 900, proving defaults were loaded for the new
        // configuration.
        Assert.Equal(900d, (double)vm.Product.GetParameter("NV_RPM_IDLE").ValueScaled);
        // The first menu's page shows its editors.
        WaitFor(() => Find<EngineDropdownView>(window));
        WaitFor(() => Find<NumericUpDownView>(window));
        window.Close();
    }

    [AvaloniaFact]
    public void EveryMenuPageShowsOneEditorPerParameterByItsDisplayType()
    {
        var vm = new EditConfigViewModel(NewCp500(), "cfg-edit");

        // Each menu is selected in turn through Page, and the type names of all its editors are
        // collected into a set.
        var editors = vm.NavigationItems.GetNodes()
            .SelectMany(menu => Page(vm, menu.Content).Controls)
            .Select(x => x.GetType().Name)
            .ToHashSet();

        // The comparison is sorted and exact, so both a display type that builds no editor and an
        // unexpected editor type fail the test.
        Assert.Equal(new[]
        {
            "CheckboxListViewModel", "DropdownInputViewModel", "DropdownViewModel", "EngineDropdownViewModel",
            "EntryViewModel", "EventViewModel", "NumericUpDownCheckboxViewModel", "NumericUpDownViewModel",
            "PinControlViewModel", "TimeOfDayViewModel", "ToggleViewModel", "TransducerUpDownViewModel",
            "UnitDropdownViewModel"
        }, editors.OrderBy(x => x));

        // The breadcrumb follows the selected menu from its root.
        Page(vm, "Transducer 1");
        // Selecting a nested menu puts its root first in the breadcrumb, followed by the menu
        // itself.
        Assert.Equal(new[] { "Protection", "Transducer 1" }, vm.BreadcrumbItems.Select(x => x.Content));
    }

    [AvaloniaFact]
    public void EditedValuesFollowTheParametersRules()
    {
        var vm = new EditConfigViewModel(NewCp500(), "cfg-rules");
        var engine = Page(vm, "Engine");
        double Speed(string key) => (double)vm.Product.GetParameter(key).ValueScaled;

        // Minimum speed only notifies idle, whose validator keeps it at or above the minimum.
        Editor<NumericUpDownViewModel>(engine, "NV_RPM_MIN").InternalValue = 1000;
        Assert.Equal((1000d, 1000d), (Speed("NV_RPM_MIN"), Speed("NV_RPM_IDLE")));

        // Idle speed above the run speed is refused by its validator: it stops at the run speed.
        var idle = Editor<NumericUpDownViewModel>(engine, "NV_RPM_IDLE");
        idle.InternalValue = 3000;
        // Asking for an idle of 3000 stops at 1800, the run speed.
        Assert.Equal(1800d, Speed("NV_RPM_IDLE"));

        // Maximum speed below the run speed pulls run down, and run pulls idle; a later edit still reaches the model.
        var max = Editor<NumericUpDownViewModel>(engine, "NV_RPM_MAX");
        max.InternalValue = 1500;
        // Traced: max 1500 lowers run from 1800 to 1500, which lowers idle from 1800 to 1500.
        Assert.Equal((1500d, 1500d, 1500d), (Speed("NV_RPM_MAX"), Speed("NV_RPM_RUN"), Speed("NV_RPM_IDLE")));
        max.InternalValue = 2900;
        // Raising max to 2900 afterwards is stored, but run stays at 1500 and is not lifted back.
        Assert.Equal((2900d, 1500d), (Speed("NV_RPM_MAX"), Speed("NV_RPM_RUN")));

        // A dropdown stores the value of the chosen item of its value map.
        var system = Page(vm, "System");
        var mode = Editor<DropdownViewModel>(system, "AUTO_START_MODE");
        Assert.Equal(3, mode.Items.Count);
        // The dropdown has three items, and picking item 2 stores raw value 2.
        mode.ViewInputValue = 2;
        Assert.Equal(2u, (uint)vm.Product.GetParameter("AUTO_START_MODE").ValueRaw);

        var backlight = Editor<ToggleViewModel>(system, "BACKLIGHT_ON");
        backlight.ViewInputValue = true; // the switch shows the value, then the user turns it off
        backlight.ViewInputValue = false;
        // Turning the switch off after showing it on stores a raw 0.
        Assert.Equal(0u, (uint)vm.Product.GetParameter("BACKLIGHT_ON").ValueRaw);
    }

    [AvaloniaFact]
    public void TypedDropdownInputIsTakenWhenCommittedAndOnlyInItsRange()
    {
        var vm = new EditConfigViewModel(NewCp500(), "cfg-input");
        // The view is built around the one DropdownInputViewModel on the Engine page, with no main
        // window.
        var view = new DropdownInputView { ViewModel = Page(vm, "Engine").Controls.OfType<DropdownInputViewModel>().Single() };
        var window = new Avalonia.Controls.Window { Content = view };
        window.Show();
        uint Teeth() => (uint)vm.Product.GetParameter("SPEED_SOURCE_TEETH").ValueRaw;
        // Waiting for the box to show 110, the default, means the binding is live before anything
        // is typed.
        WaitUntil(() => view.ComboBox.Text == "110");

        // Typed keystroke by keystroke, then committed with Enter
        void Type(string text)
        {
            // Focus makes the box the target of the headless key input. RunJobs after Enter lets
            // the commit finish before the test checks.
            view.ComboBox.Focus();
            foreach (var key in text)
                Avalonia.Headless.HeadlessWindowExtensions.KeyTextInput(window, key.ToString());
            Avalonia.Headless.HeadlessWindowExtensions.KeyPress(window, Avalonia.Input.Key.Enter,
                Avalonia.Input.RawInputModifiers.None, Avalonia.Input.PhysicalKey.Enter, null);
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        }

        // Above the range (1-400): refused whole, the box shows the held value again.
        Type("500");
        // 500 is refused whole: the stored value stays 110 and the box shows 110 again rather than
        // the typed text.
        Assert.Equal((110u, "110"), (Teeth(), view.ComboBox.Text));
        Type("250");
        // 250 is inside the range and is stored once Enter commits it.
        Assert.Equal(250u, Teeth());

        // An item picked from the list is stored and the box shows it (FAComboBox itself puts in empty text for it
        // when the list closes).
        view.ComboBox.IsDropDownOpen = true;
        view.ComboBox.SelectedItem = view.ViewModel!.Items.Single(x => x.Value == 142);
        view.ComboBox.IsDropDownOpen = false;
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        // After the list closes, both the stored value and the box text are 142.
        Assert.Equal((142u, "142"), (Teeth(), view.ComboBox.Text));
        window.Close();
    }

    [AvaloniaFact]
    public void TargetVersionListsTheDifferencesAndAppliesThemOnlyWhenConfirmed()
    {
        var vm = new EditConfigViewModel(NewCp500(), "cfg-version");
        var changes = 0;
        // EvaluateVersionChange fires once for each version change that needs confirming, and the
        // counter lets the test wait for it.
        vm.EvaluateVersionChange.Subscribe(_ => changes++);

        // Cancelled: nothing changes and the version box goes back.
        vm.TargetVersion = FirmwareVersion.Parse("1.1");
        // CanChangeVersion is false while a change waits for its answer.
        Assert.False(vm.CanChangeVersion);
        WaitUntil(() => changes == 1);
        // Cancel leaves the product at 1.3 and sets TargetVersion back, which enables
        // CanChangeVersion again.
        vm.NotifyEvaluateVersionChange(FATaskDialogStandardResult.Cancel);
        Assert.Equal(FirmwareVersion.Parse("1.3"), vm.Product.CurrentVersion);
        Assert.Equal(vm.Product.CurrentVersion, vm.TargetVersion);
        Assert.True(vm.CanChangeVersion);

        // Idle is edited to 1000 before the change, so the test can check that an unchanged
        // parameter keeps the user's value.
        vm.Product.GetParameter("NV_RPM_IDLE").ValueScaled = 1000d;
        vm.TargetVersion = FirmwareVersion.Parse("1.2");
        WaitUntil(() => changes == 2);
        // Going from 1.3 to 1.2: START_ATTEMPTS is removed, COOLANT_SHUTDOWN_TEMP is reset from
        // 103 to 105, NV_RPM_IDLE is unchanged and LEGACY_HORN_MODE is added.
        Assert.Equal("START_ATTEMPTS", Assert.Single(vm.RemovedTransformCollection).Key);
        var reset = Assert.Single(vm.ResetTransformCollection);
        Assert.Equal(("COOLANT_SHUTDOWN_TEMP", "103", "105"), (reset.Key, reset.CurrentValue, reset.NewValue));
        Assert.Contains(vm.UnchangedTransformCollection, x => x.Key == "NV_RPM_IDLE");
        Assert.Equal("LEGACY_HORN_MODE", Assert.Single(vm.AddedTransformCollection).Key);

        // Only OK applies the change: the version becomes 1.2, the edited idle stays at 1000, and
        // the reset value of 105 is taken.
        vm.NotifyEvaluateVersionChange(FATaskDialogStandardResult.OK);
        Assert.Equal(FirmwareVersion.Parse("1.2"), vm.Product.CurrentVersion);
        Assert.Equal(1000d, (double)vm.Product.GetParameter("NV_RPM_IDLE").ValueScaled);
        Assert.Equal(105d, (double)vm.Product.GetParameter("COOLANT_SHUTDOWN_TEMP").ValueScaled);
        // The search list no longer offers the removed parameter, and a page is still selected
        // after the rebuild.
        Assert.DoesNotContain(vm.SearchItems, x => x.Content == vm.GetResource("START_ATTEMPTS"));
        Assert.NotNull(vm.SelectedViewModel);
    }

    [AvaloniaFact]
    public void SavedFileReopensFromTheRecentListWithItsValues()
    {
        var folder = Directory.CreateTempSubdirectory("cfg-save").FullName;
        var window = ShowMainWindow();
        var start = WaitFor(() => Find<StartView>(window))!.ViewModel!;
        // Its save picker answers with site.ccf in the temporary folder, and later lookups of
        // IFileService get this instance.
        var files = new PickedFileService(window, folder) { SavePath = Path.Combine(folder, "site.ccf") };
        Locator.CurrentMutable.RegisterConstant<IFileService>(files);

        // Save a configuration with an edited value.
        var product = NewCp500();
        product.GetParameter("SITE_NAME").ValueScaled = "North yard";
        // The editor is given the Start page's Contract, so it works in the same tab.
        var edit = new EditConfigViewModel(product, start.Contract!);
        edit.SaveCommand.Execute().Subscribe();
        // The save is finished once AddRecent has run, which puts the saved path at the head of
        // the recent list.
        WaitUntil(() => files.Recent.Count == 1);
        Assert.Equal(files.SavePath, files.Recent[0]);

        // A new tab's Start page lists it; opening it shows an editor with the saved value.
        var home = WaitFor(() => Find<HomeView>(window))!.ViewModel!;
        home.AddTabCommand.Execute().Subscribe();
        // A StartView whose view model differs from the first one marks the new tab's page.
        start = WaitFor(() => Find<StartView>(window)?.ViewModel is { } s && s != start ? s : null)!;
        WaitUntil(() => start.RecentFiles!.Count > 0);
        var recent = Assert.Single(start.RecentFiles!);
        WaitUntil(() => start.OpenFileCommand != null);
        // Opening the listed file from the new tab reads it back, so the edited site name and
        // version must come from the file.
        start.OpenFileCommand!.Execute(recent).Subscribe();
        var reopened = WaitFor(() => Find<EditConfigView>(window))!.ViewModel!;
        Assert.Equal("North yard", (string)reopened.Product.GetParameter("SITE_NAME").ValueScaled);
        Assert.Equal(product.CurrentVersion, reopened.Product.CurrentVersion);
        window.Close();
    }

    [AvaloniaFact]
    public void SearchListsMatchingParametersAndAPickOpensTheirMenu()
    {
        var vm = new EditConfigViewModel(NewCp500(), "cfg-search");
        var view = new EditConfigView { ViewModel = vm };
        var window = new Avalonia.Controls.Window { Content = view };
        window.Show();
        WaitUntil(() => (vm.SelectedMenu as MenuItemModel)?.Content == "Engine");

        view.SearchBox.Focus();
        // "idle t" is expected to match exactly one parameter, so its list has a single
        // suggestion.
        Avalonia.Headless.HeadlessWindowExtensions.KeyTextInput(window, "idle t");
        // The suggestions live in the search box's popup, so the list box is found under the
        // popup's child once the drop-down is open.
        var list = WaitFor(() => view.SearchBox.IsDropDownOpen
            ? view.SearchBox.FindDescendantOfType<Avalonia.Controls.Primitives.Popup>()!.Child!.GetVisualDescendants()
                .OfType<Avalonia.Controls.ListBox>().FirstOrDefault(x => x.ItemCount > 0)
            : null);
        // Each suggestion shows the parameter and, under it, its menu.
        var texts = WaitFor(() => list.GetVisualDescendants()
            .OfType<Avalonia.Controls.TextBlock>().Select(x => x.Text).Where(x => !string.IsNullOrEmpty(x)).ToList() is { Count: > 0 } t ? t : null);
        // One suggestion's texts are expected: the parameter's name, then its menu.
        Assert.Equal(new[] { "Idle timeout", "System" }, texts);

        // A pick closes the list, then selects its item.
        view.SearchBox.IsDropDownOpen = false;
        view.SearchBox.SelectedItem = list.Items[0];
        // Selecting the pick moves the editor to that parameter's menu.
        WaitUntil(() => (vm.SelectedMenu as MenuItemModel)?.Content == "System");
        window.Close();
    }

    [AvaloniaFact]
    public void RecentFilesArePinnedUnpinnedAndRemovedAndStayAfterARestart()
    {
        // The temporary folder serves as HOME, so the file service keeps its lists there instead
        // of in the real user's folder.
        var home = Directory.CreateTempSubdirectory("cfg-files").FullName;
        var window = new Avalonia.Controls.Window();
        window.Show();
        StartViewModel Restart()
        {
            // The app's file service keeps its list in the user's documents folder.
            var realHome = Environment.GetEnvironmentVariable("HOME");
            // HOME is changed only while FileService is constructed and then restored, so the test
            // counts on FileService choosing its folder when it is built.
            Environment.SetEnvironmentVariable("HOME", home);
            Locator.CurrentMutable.RegisterConstant<IFileService>(new FileService(window));
            Environment.SetEnvironmentVariable("HOME", realHome);
            // A new StartViewModel with a fresh contract, activated by hand, reads the lists from
            // the file service now registered.
            var start = new StartViewModel(Guid.NewGuid().ToString(), string.Empty);
            start.Activator.Activate();
            return start;
        }

        var start = Restart();
        var first = Path.Combine(home, "first.ccf");
        var second = Path.Combine(home, "second.ccf");
        File.WriteAllText(first, string.Empty);
        File.WriteAllText(second, string.Empty);
        Locator.Current.GetService<IFileService>()!.AddRecent(first);
        Locator.Current.GetService<IFileService>()!.AddRecent(second);
        WaitUntil(() => start.RecentFiles!.Count == 2);
        // The path added last is listed first.
        Assert.Equal(new[] { second, first }, start.RecentFiles!.Select(x => x.Path));

        // Pin, unpin, then pin again on the same file; each step waits for the pinned list to
        // change.
        start.TogglePinCommand!.Execute(start.RecentFiles![1]).Subscribe();
        WaitUntil(() => start.PinnedFiles!.Count == 1);
        start.TogglePinCommand!.Execute(start.PinnedFiles![0]).Subscribe();
        WaitUntil(() => start.PinnedFiles!.Count == 0);
        start.TogglePinCommand!.Execute(start.RecentFiles![1]).Subscribe();
        WaitUntil(() => start.PinnedFiles!.Count == 1);
        // Removing from the recent list leaves the pin.
        start.RemoveFileCommand!.Execute(start.RecentFiles![1]).Subscribe();
        WaitUntil(() => start.RecentFiles!.Count == 1);

        // A new FileService over the same HOME acts as a restart: second is still recent, first is
        // still pinned.
        start = Restart();
        WaitUntil(() => start.RecentFiles!.Count == 1 && start.PinnedFiles!.Count == 1);
        Assert.Equal((second, first), (start.RecentFiles![0].Path, start.PinnedFiles![0].Path));
        window.Close();
        // The temporary HOME is deleted once the window is closed.
        Directory.Delete(home, true);
    }
}
