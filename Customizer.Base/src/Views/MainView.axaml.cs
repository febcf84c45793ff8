/*
 * Main Avalonia view that, once activated, wires the account panel, the simulator license display
 * and the navigation menu to its view model. It also switches a transition control's page to match
 * the chosen menu item. Every binding and subscription made in WhenActivated is added to the
 * activation disposable, so it ends when the view deactivates. The view also sends events from a
 * static generated logger to the Splat log, and returns to the home item when a file-open signal
 * arrives. Once the view is loaded, it registers a file service built from its top level.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Customizer.ViewModels;
using Customizer.Services;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using Splat;
using Customizer.Interfaces;
using Customizer.Models;

namespace Customizer.Views
{
    public partial class MainView : ViewBase<MainViewModel>
    {
        /// <summary>
        /// Resolved from the Splat locator at construction; it supplies the IsLoggedIn stream that
        /// toggles the sign-in and sign-out buttons.
        /// </summary>
        private readonly AccountService _accountService;

        public MainView()
        {
            this.InitializeComponent();
            this._accountService = Locator.Current.GetService<AccountService>()!;

            // This runs before WhenActivated subscribes to SelectionChanged, so the page-switching
            // handler below does not see this first selection; First throws if no menu item is
            // tagged "home".
            this.NavView.SelectedItem = this.NavView.MenuItems.Cast<object>().First(x => (x as FANavigationViewItem)?.Tag as string == "home");

            this.WhenActivated(d =>
            {
                // Account Section

                this.BindCommand(this.ViewModel!, vm => vm.LoginCommand, view => view.LogInButton).DisposeWith(d); // Login

                this._accountService.IsLoggedIn
                    .ObserveOn(ViewModel!.MainThreadScheduler)
                    .Subscribe(loggedIn =>
                    {
                        LogInButton.IsVisible = !loggedIn;
                        SignOutButton.IsVisible = loggedIn;

                        // The name spans three grid rows while logged out and a single row once
                        // logged in.
                        AccountName.SetValue(Grid.RowSpanProperty, loggedIn ? 1 : 3);
                    }).DisposeWith(d);

                this.BindCommand(this.ViewModel!, vm => vm.SignOutCommand, view => view.SignOutButton).DisposeWith(d); // Sign out

                this.OneWayBind(this.ViewModel!, vm => vm.AccountName, view => view.AccountName.Text)
                    .DisposeWith(d);

                this.OneWayBind(this.ViewModel!, vm => vm.AccountEmail, view => view.AccountEmail.Text)
                    .DisposeWith(d);
                this.OneWayBind(this.ViewModel!, vm => vm.AccountEmail, view => view.AccountEmail.IsVisible,
                        val => !string.IsNullOrWhiteSpace(val))
                    .DisposeWith(d);

                // Sim license

                ViewModel.WhenAnyValue(vm => vm.SimulatorLicenseState)
                    .ObserveOn(ViewModel!.MainThreadScheduler)
                    .Subscribe(state =>
                    {
                        // Valid maps to green and Expiring to yellow; every other state falls
                        // through to red.
                        if (state == LicenseState.Valid)
                            SimulatorLicenseState.Foreground = Brushes.Green;
                        else if (state == LicenseState.Expiring)
                            SimulatorLicenseState.Foreground = Brushes.Yellow;
                        else
                            SimulatorLicenseState.Foreground = Brushes.Red;
                    }).DisposeWith(d);

                this.OneWayBind(this.ViewModel, vm => vm.SimulatorLicenseState, view => view.SimulatorLicenseState.Text,
                        state => state.ToString())
                    .DisposeWith(d);

                // Nav

                Observable.FromEventPattern(NavView, nameof(NavView.SelectionChanged))
                    .Select(x => x.EventArgs as FANavigationViewSelectionChangedEventArgs)
                    .Subscribe(x =>
                    {
                        if (x?.SelectedItem is FANavigationViewItem item)
                        {
                            // Tags map to pages: "settings" gives index 1 and "simulator" gives 2.
                            // Any other tag, including "home" or a null tag, takes the default and
                            // gives 0.
                            switch ((item.Tag as string)!)
                            {
                                case "settings": TransitionHandler.SelectedIndex = 1; break;
                                case "simulator": TransitionHandler.SelectedIndex = 2; break;
                                default: TransitionHandler.SelectedIndex = 0; break;
                            }
                        }
                    })
                    .DisposeWith(d);


                // The logger's event is static, so the event source is given as a type; ObserveOn
                // moves the formatting and logging onto the task pool.
                Observable.FromEventPattern(typeof(Generated.DataLogger), nameof(Generated.DataLogger.OnLog))
                    .Select(x => x.EventArgs as Generated.DataLogArgs)
                    .ObserveOn(RxApp.TaskpoolScheduler)
                    .Subscribe(x =>
                    {
                        // Event args that are not DataLogArgs become null in the cast above and
                        // are dropped here.
                        if (x is null)
                            return;

                        this.Log().Info($"[{x.Platform} | {x.Id} | v{x.Version}] [{x.Title}] [{x.Type}] {x.Data}");
                    })
                    .DisposeWith(d);

                // File opened
                App.OpenTabForFile
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        // Reselecting the home item goes through the SelectionChanged handler
                        // above, which sets the transition index to 0.
                        NavView.SelectedItem = NavView.MenuItems.Cast<object>().First(x => (x as FANavigationViewItem)?.Tag as string == "home");
                    })
                    .DisposeWith(d);
            });
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);

            var topLevel = TopLevel.GetTopLevel(this);

            if (topLevel is null)
                return;

            // The top level exists only once the view is attached, so registration waits for
            // OnLoaded; each load registers a new FileService, and none is registered if no top
            // level is found.
            Locator.CurrentMutable.RegisterConstant<IFileService>(new FileService(topLevel));
        }
    }
}
