using System.Diagnostics;
using Avalonia.Threading;
using BeldaVan;
using Customizer.ViewModels;
using Customizer.ViewModels.Control;
using Customizer.ViewModels.Parameter;
using Generated;
using ReactiveUI;
using Xunit;

namespace Customizer.Tests.App.Events;

/// <summary>
/// An editor page for the event tests: the product host the parameter view models read and write.
/// </summary>
internal sealed class EventHost(Product product) : ProductHostViewModelBase("EventHost", product, "events");

internal static class EventEnvironment
{
    public static Product NewProduct()
    {
        var product = Platform.TgMini.CreateProductInstance(ProductId.Cp500);
        Assert.True(product.TrySetCurrentVersion(FirmwareVersion.Parse("1.3")));
        product.LoadDefaults();
        return product;
    }

    /// <summary>Saves the configuration to .ccf text and opens it again, as Save and Open do.</summary>
    public static Product SaveAndReopen(Product product)
    {
        var text = product.GenerateConfiguration(product.CurrentVersion);
        Assert.True(Factory.ImportConfiguration(text, out var reopened));
        return reopened;
    }

    /// <summary>The event parameter's view model, activated as its view does, and its editor of <typeparamref name="T"/>.</summary>
    public static (EventViewModel Event, T Editor) OpenEvent<T>(Product product, string eventKey, List<IDisposable> activations)
        where T : ParameterViewModelBase
    {
        var evt = new EventViewModel(new EventHost(product), eventKey);
        activations.Add(evt.Activator.Activate());
        evt.OnRefresh();
        var editor = evt.Controls.OfType<T>().Single();
        activations.Add(editor.Activator.Activate());
        return (evt, editor);
    }

    /// <summary>Opens the condition dialog as JsonEditView does: refresh, then each OR block's view loads its AND rows.</summary>
    public static IList<JsonEditOrBlockViewModel> OpenConditions(JsonEditViewModel vm, List<IDisposable> activations)
    {
        vm.OnRefresh();
        foreach (var block in vm.OrItems)
            ActivateBlock(block, activations);
        return vm.OrItems;
    }

    public static void ActivateBlock(JsonEditOrBlockViewModel block, List<IDisposable> activations)
    {
        activations.Add(block.Activator.Activate());
        WaitUntil(() => !block.IsLoading);
        foreach (var row in block.AndItems)
            activations.Add(row.Activator.Activate());
    }

    /// <summary>Opens the action dialog as ActionEditView does: refresh, then each section's view loads its items.</summary>
    public static IList<ActionEditSectionViewModel> OpenActions(ActionEditViewModel vm, List<IDisposable> activations)
    {
        vm.OnRefresh();
        foreach (var section in vm.Sections)
        {
            activations.Add(section.Activator.Activate());
            WaitUntil(() => !section.IsLoading);
            foreach (var item in section.Items)
                activations.Add(item.Activator.Activate());
        }

        return vm.Sections;
    }

    /// <summary>Runs the UI thread's queue until <paramref name="condition"/> holds.</summary>
    public static void WaitUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }

        Dispatcher.UIThread.RunJobs();
    }

    public static void Run(System.Windows.Input.ICommand command, object? parameter = null)
    {
        Assert.True(command.CanExecute(parameter));
        command.Execute(parameter);
        Dispatcher.UIThread.RunJobs();
    }
}
