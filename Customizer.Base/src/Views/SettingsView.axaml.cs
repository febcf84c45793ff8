/*
 * Code-behind for a settings view that, on each activation, binds the theme list and selection,
 * log text, update, log-folder and browser commands to controls, and disposes all of those
 * bindings and subscriptions when the view deactivates. It also moves an update panel between grid
 * cells as the top panel's width crosses 500. It keeps the log text box scrolled to its last line
 * whenever the logs section expands, the box's enabled state changes or its text changes. On load,
 * the view model's current theme is seeded from the application's actual theme variant.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Presenters;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Customizer.ViewModels;
using FluentAvalonia.UI.Windowing;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Customizer.Views
{
    public partial class SettingsView : ViewBase<SettingsViewModel>
    {
        public SettingsView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.AppThemes, view => view.ThemeInput.ItemsSource)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.CurrentAppTheme, view => view.ThemeInput.SelectedItem)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.Logs, view => view.LastLogsTextBox.Text)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.OpenLogsFolderCommand, view => view.GoToLogsItem)
                    .DisposeWith(d);

                this.WhenAnyValue(x => x.TopPanelGrid.Bounds)
                    .Subscribe(x =>
                    {
                        // The row check makes each layout swap happen once per crossing: at width
                        // 480 with the panel in row 0 it moves to row 1, column 0, and a later
                        // resize to 450 changes nothing.
                        if (x.Width <= 500 && Grid.GetRow(UpdatePanel) == 0)
                        {
                            Grid.SetRow(UpdatePanel, 1);
                            Grid.SetColumn(UpdatePanel, 0);
                            UpdatePanel.Margin = new(5, 10);
                        }
                        else if (x.Width > 500 && Grid.GetRow(UpdatePanel) == 1)
                        {
                            Grid.SetColumn(UpdatePanel, 1);
                            Grid.SetRow(UpdatePanel, 0);
                            UpdatePanel.Margin = new(0);
                        }
                    }).DisposeWith(d);

                // The delay lets the expanded content lay out before scrolling; because the delay
                // fires off the UI thread, ObserveOn brings the work back before controls are
                // touched.
                LogsSetting.WhenAnyValue(x => x.IsExpanded)
                    .Delay(TimeSpan.FromMilliseconds(100))
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        if (x)
                        {
                            ScrollToLastLog();
                        }
                    }).DisposeWith(d);

                LastLogsTextBox.WhenAnyValue(x => x.IsEffectivelyEnabled)
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        ScrollToLastLog();
                    }).DisposeWith(d);

                Observable.FromEventPattern(LastLogsTextBox, "TextChanged")
                    .ObserveOn(ViewModel.MainThreadScheduler)
                    .Subscribe(x =>
                    {
                        ScrollToLastLog();
                    }).DisposeWith(d);

                // Each of these three items passes its own fixed address string to BrowserCommand
                // as the command parameter.
                this.BindCommand(ViewModel, vm => vm.BrowserCommand, view => view.ReportItem,
                    Observable.Return("https://www.ralsanix.example/contact/"))
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.BrowserCommand, view => view.PrivacyItem,
                    Observable.Return("https://www.ralsanix.example/privacy-policy/"))
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.BrowserCommand, view => view.TermsItem,
                    Observable.Return("https://www.ralsanix.example/terms-of-use/"))
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.UpdateCommand, view => view.UpdateButton)
                    .DisposeWith(d);

                // Scrolls once on activation so text that is already present starts at its end.
                ScrollToLastLog();
            });
        }

        private void ScrollToLastLog()
        {
            // Skips scrolling while the box has focus, so automatic scrolling doesn't move the
            // view under a user who is reading or selecting.
            if (LastLogsTextBox.IsFocused)
            {
                return;
            }

            // The presenter may not exist yet, for example before the template is applied; then
            // nothing scrolls.
            var textPresenter = LastLogsTextBox.FindDescendantOfType<TextPresenter>();
            if (textPresenter is null)
            {
                return;
            }

            var lastLine = textPresenter.TextLayout.TextLines.Count - 1;
            LastLogsTextBox.ScrollToLine(lastLine);
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            // Because of the two-way binding, this also makes the theme selector show the theme
            // actually in use.
            ViewModel.CurrentAppTheme = Application.Current.ActualThemeVariant;
        }
    }
}
