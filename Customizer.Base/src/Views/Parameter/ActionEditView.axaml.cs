/*
 * Shows an action parameter as a clickable expander that opens a task dialog for editing its
 * sections. On activation it binds the header, comment, enabled state and sections from the view
 * model, and keeps the dialog's first and second buttons in sync with the save and cancel texts. A
 * click refreshes the view model and shows the dialog while navigation is disabled. On "Ok" it
 * stores the generated result in InternalValue.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Customizer.Extensions;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;

namespace Customizer.Views.Parameter;

public partial class ActionEditView : ViewBase<ActionEditViewModel>
{
    public ActionEditView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            // The bindings below need a view model, so activation without one is logged and turned
            // into an exception.
            if (ViewModel is null)
            {
                this.Log().Error($"View model is null");
                throw new InvalidDataException($"View model is null");
            }

            this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Title).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Header).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description).DisposeWith(d);
            // A null or whitespace comment becomes an empty string, so the dialog shows no
            // subheader text.
            this.OneWayBind(ViewModel, vm => vm.Comment, view => view.TaskDialog.SubHeader,
                val => string.IsNullOrWhiteSpace(val) ? string.Empty : val).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Root.IsClickEnabled).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Sections, view => view.SectionItemRepeater.ItemsSource).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.IsEnabled).Subscribe(x =>
            {
                // Index 0 is treated as the save button and index 1 as cancel, matching the text
                // subscriptions below.
                TaskDialog.Buttons[0].IsEnabled = x;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.SaveButtonText).Subscribe(x =>
            {
                TaskDialog.Buttons[0].Text = x;
            }).DisposeWith(d);

            ViewModel.WhenAnyValue(x => x.CancelButtonText).Subscribe(x =>
            {
                TaskDialog.Buttons[1].Text = x;
            }).DisposeWith(d);

            // Button open
            Observable.FromEventPattern(Root, "Click")
                .Select(x => x.EventArgs as RoutedEventArgs)
                .Subscribe(RequestShowDialog)
                .DisposeWith(d);

            Observable.FromEventPattern(TaskDialog, "Opened").ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => x.EventArgs as EventArgs)
                .Subscribe(TryShiftFocusToTaskDialog)
                .DisposeWith(d);

            Observable.FromEventPattern(TaskDialog, "Closing").ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => x.EventArgs as FATaskDialogClosingEventArgs)
                .Subscribe(x =>
                {
                    // Cancelling the close keeps the dialog open when "Ok" is pressed while saving
                    // is disabled or any section is still loading; other results close normally.
                    if(x?.Result is "Ok" && (!TaskDialog.Buttons[0].IsEnabled || !ViewModel.Sections.All(item => !item.IsLoading))) x.Cancel = true;
                })
                .DisposeWith(d);
            
            // Refreshes once on activation, and again on every click, so sections reflect current
            // data.
            ViewModel.OnRefresh();
        });
    }

    protected override void OnInitialized()
    {
        // Event actions get the nested expander theme only if that resource exists; otherwise the
        // default theme stays.
        if (ViewModel!.IsEvent && Avalonia.Application.Current!.TryGetResource("NestedSettingsExpander",
                out object? nestedStyle))
        {
            Root.Theme = nestedStyle as Avalonia.Styling.ControlTheme;
        }

        base.OnInitialized();
    }

    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
        // Tries to focus up to 20 times, 10 ms apart (about 200 ms), because the dialog may not
        // accept focus yet when Opened fires.
        for (int i = 0; i < 20; i++)
        {
            if (TaskDialog.Focus())
            {
                // With focus success, we can jump away right now.
                break;
            }

            await Task.Delay(10);
        }
    }
    
    private async void RequestShowDialog(RoutedEventArgs x)
    {
        if(ViewModel is null) return;
        ViewModel.OnRefresh();
        var topLevel = TopLevel.GetTopLevel(this);
        var navView = topLevel.FindDescendantOfType<FANavigationView>();
        // Navigation is disabled while the dialog is open and re-enabled after it closes, whatever
        // the result.
        navView.IsEnabled = false;
        var result = await TaskDialog.ShowAsync(true) as string;
        if (result is "Ok")
        {
            if (ViewModel is not null)
            {
                // Only "Ok" writes a new value; any other result leaves InternalValue unchanged.
                var guid = ViewModel.GenerateResult();
                ViewModel.InternalValue = guid;
            }
        }
        
        navView.IsEnabled = true;
    }
}
