/*
 * Presents a text parameter as a clickable row that opens a dialog for editing its value, and
 * writes the edited text back to the view model only when the dialog returns "Ok". On activation
 * it binds the header, comment, length limit, enabled state and unit text from the view model to
 * the row and the dialog, and copies values from the SetViewValue stream into Input. While the
 * user types, the dialog text is held to MaxLength counted in UTF-8 bytes, not characters. Every
 * subscription is disposed with the activation, and OnRefresh runs last, after all of them exist.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Customizer.ViewModels.Parameter;
using FluentAvalonia.UI.Controls;
using Customizer.Extensions;
using Generated;
using ReactiveUI;
using Splat;
using System.Threading.Tasks;
using Avalonia.Controls.Converters;
using System.Text;
using System.Reactive.Disposables;

namespace Customizer.Views.Parameter;

public partial class EntryView : ViewBase<EntryViewModel>
{
    public EntryView()
    {
        InitializeComponent();
        this.WhenActivated(
            d =>
            {
                // Every binding below reads from the view model, so activation throws here rather
                // than leaving an unbound view.
                if (ViewModel is null)
                {
                    this.Log().Error("View model is null");
                    throw new System.IO.InvalidDataException("View model is null");
                }
                this.OneWayBind(ViewModel, vm => vm.Header, view => view.Root.Header).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Title).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Header, view => view.TaskDialog.Header).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Comment, view => view.Root.Description).DisposeWith(d);
                // A blank or whitespace-only comment gives an empty subheader.
                this.OneWayBind(ViewModel, vm => vm.Comment, view => view.TaskDialog.SubHeader, val => string.IsNullOrWhiteSpace(val) ? string.Empty : val).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.MaxLength, view => view.TaskDialogText.MaxLength).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.Root.IsClickEnabled).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.IsEnabled, view => view.TaskDialogText.IsEnabled).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.UnitString, view => view.UnitBlock.Text).DisposeWith(d);
                
                // Reads the text box's current text rather than the event args. Example: with
                // MaxLength 10, nine ASCII letters plus "é" (two bytes) make 11 bytes, so the text
                // is cut back with Utf8Trimmer and the event is marked handled. Ten ASCII letters
                // instead show "10 / 10".
                Observable
                    .FromEventPattern(TaskDialogText, "TextChanging")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Select(x => x.EventArgs as TextChangingEventArgs)
                    .Subscribe(x =>
                    {
                        var newText = TaskDialogText.Text;
                        var numOfBytes = 0;
                        // Null or whitespace-only text counts as zero bytes, so a run of spaces
                        // shows 0 in the counter.
                        if (string.IsNullOrWhiteSpace(newText) == false)
                        {
                            numOfBytes = Encoding.UTF8.GetByteCount(newText);
                        }

                        // The counter is written only in the else branch, so it is not updated on
                        // a change that gets trimmed.
                        if (numOfBytes > ViewModel.MaxLength)
                        {
                            var trimmedValue = Utf8Trimmer.Trim(newText, ViewModel.MaxLength);
                            TaskDialogText.Text = trimmedValue;

                            if (x is not null)
                            {
                                x.Handled = true;
                            }
                        }
                        else
                        {
                            CharCount.Text = $"{numOfBytes} / {ViewModel.MaxLength}";
                        }
                    }).DisposeWith(d);

                // The code expects the OK button at index 0 and Cancel at index 1, each an
                // FATaskDialogControl; these indexes and casts must match the dialog's button
                // list.
                ViewModel
                    .WhenAnyValue(x => x.OkButtonText)
                    .Subscribe(x => ((FATaskDialogControl)TaskDialog.Buttons[0]).Text = x).DisposeWith(d);
                ViewModel
                    .WhenAnyValue(x => x.CancelButtonText)
                    .Subscribe(x => ((FATaskDialogControl)TaskDialog.Buttons[1]).Text = x).DisposeWith(d);

                // Show/Hide DataUnit
                ViewModel
                    .WhenAnyValue(x => x.UnitString)
                    .Subscribe(x => (UnitBlock).IsVisible = string.IsNullOrWhiteSpace(x) == false).DisposeWith(d);

                // Only Input, the displayed value, is updated here; the dialog text is copied from
                // Input each time the dialog is opened.
                ViewModel
                    .SetViewValue
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        Input.Text = x;
                    }).DisposeWith(d);

                Observable
                    .FromEventPattern(Root, "Click")
                    .Select(x => x.EventArgs as RoutedEventArgs)
                    .Subscribe(ShowStringInputDialog).DisposeWith(d);

                Observable
                    .FromEventPattern(TaskDialog, "Opened")
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Select(x => x.EventArgs as EventArgs)
                    .Subscribe(TryShiftFocusToTaskDialog).DisposeWith(d);
                
                
                Disposable.Create(() =>
                {
                }).DisposeWith(d);
                // Called after all subscriptions so that values it produces reach the view.
                ViewModel.OnRefresh();
            });
    }

    /// <summary>
    /// Event parameters take the "NestedSettingsExpander" theme from application resources when it
    /// exists; otherwise Root keeps its default theme.
    /// </summary>
    protected override void OnInitialized()
    {
        if (ViewModel!.IsEvent)
        {
            if (Application.Current!.TryGetResource("NestedSettingsExpander", out var res))
            {
                Root.Theme = res as ControlTheme;
            }
        }
        base.OnInitialized();
    }

    /// <summary>
    /// Focus may not be accepted right after the dialog opens, so it retries up to 20 times at 10
    /// ms intervals, about 200 ms at most, stopping at the first success. The text is selected
    /// first so typing replaces it.
    /// </summary>
    private async void TryShiftFocusToTaskDialog(EventArgs args)
    {
        var count = 0;
        TaskDialogText.SelectAll();
        while (count < 20)
        {
            if (TaskDialogText.Focus())
            {
                break;
            }
            await Task.Delay(10);
            count++;
        }
    }

    /// <summary>
    /// The navigation view under the top level is disabled while the dialog is open and enabled
    /// again afterward, whatever the result.
    /// </summary>
    private async void ShowStringInputDialog(RoutedEventArgs x)
    {
        if (ViewModel is null)
        {
            return;
        }

        TaskDialogText.Text = Input.Text;
        
        var topLevel = TopLevel.GetTopLevel(this);
        var navView = topLevel.FindDescendantOfType<FANavigationView>(false);

        navView.IsEnabled = false;

        // Any result other than "Ok", including null, discards the edit and leaves InternalValue
        // unchanged.
        var res = await TaskDialog.ShowAsync(true) as string;
        if (res is not null && res == "Ok")
        {
            if (ViewModel is not null)
            {
                ViewModel!.InternalValue = TaskDialogText.Text;
            }
        }

        navView.IsEnabled = true;
    }
}
