/*
 * Supplies a generic base for views, tying each view model's interactions to concrete UI. When the
 * view activates, it logs the view model's activation text and registers handlers for PIN entry,
 * login, alerts and opening links. On deactivation, those handlers are disposed and a matching
 * deactivation line is logged. The PIN and alert dialogs share DialogOnOpened, which moves
 * keyboard focus onto the dialog's default button once it appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using Customizer.ViewModels;
using Customizer.ViewModels.Account;
using Customizer.ViewModels.Control;
using Customizer.Views.Control;
using FluentAvalonia.UI.Controls;
using FluentAvalonia.UI.Windowing;
using ReactiveUI;
using Splat;

namespace Customizer.Views;

public class ViewBase<TViewModel> : ReactiveUserControl<TViewModel>, IEnableLogger where TViewModel : ViewModelBase
{
	protected ViewBase()
	{
		// Handlers are tied to the disposable d, so each deactivation removes them and the next
		// activation registers a fresh set rather than stacking duplicates.
		this.WhenActivated(d =>
		{
			this.Log().Info("[+] " + ViewModel?.ActivatedLog.Replace("View Model", "View", StringComparison.InvariantCultureIgnoreCase));
			
			// Setup dialog handling.
			ViewModel?.RequestPin.RegisterHandler(async interaction =>
			{
				PinRequestViewModel vm = interaction.Input;
				FAContentDialog dialog = new()
				{
					Title = "Pin Request",
					PrimaryButtonText = vm.SubmitText,
					SecondaryButtonText = string.Empty,
					CloseButtonText = vm.CancelText,
					DefaultButton = FAContentDialogButton.Primary,
					Focusable = true
				};
				
				// Keeping the dialog itself out of the tab order lets Tab move among the PIN
				// view's controls and buttons.
				KeyboardNavigation.SetIsTabStop(dialog, false);
				
				PinRequestViewModel viewModel = interaction.Input;
				dialog.Content = new PinRequestView
				{
					DataContext = viewModel
				};
				
				KeyboardNavigation.SetTabNavigation(dialog, KeyboardNavigationMode.Once);
				
				// Subscribed just before showing and removed after the await, so the handler only
				// acts while this dialog is open.
				dialog.Opened += DialogOnOpened;
				
				FAContentDialogResult result = await dialog.ShowAsync();
				
				// Remove event handler.
				dialog.Opened -= DialogOnOpened;

				// The view model turns the raw button result into the interaction's output, so
				// callers never handle the dialog result directly.
				interaction.SetOutput(viewModel.GetResponse(result));
			}).DisposeWith(d);
			
			ViewModel?.ShowLogin.RegisterHandler(async interaction =>
			{
				LoginViewModel vm = interaction.Input;
				// A login window needs an owner, so it only opens under the desktop lifetime with
				// a main window; otherwise the interaction still completes with Unit so the
				// awaiting caller is not left waiting.
				if (Avalonia.Application.Current!.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow: { } mainWindow })
				{
					FAAppWindow newWindow = new()
					{
						ShowAsDialog = true,
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Title = "Account Management",
						Icon = new Bitmap(AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/logo.ico"))),
						Content = vm,
						MinWidth = 600,
						MinHeight = 500,
						Width = 600,
						Height = 500,
						CanResize = true
					};
					// Lets the view model close its own window; the subscription is disposed once
					// ShowDialog returns.
					IDisposable closeDisposable = vm.RequestClose.Subscribe(_ => { newWindow.Close(); });
					await newWindow.ShowDialog(mainWindow);
					closeDisposable.Dispose();
					interaction.SetOutput(new System.Reactive.Unit());
					return;
				}
				
				interaction.SetOutput(new System.Reactive.Unit());
			}).DisposeWith(d);
			
			ViewModel?.ShowAlert.RegisterHandler(async interaction =>
			{
				AlertViewModel vm = interaction.Input;
				FAContentDialog dialog = new()
				{
					Title = vm.Title,
					Content = vm.Content,
					PrimaryButtonText = vm.PrimaryText,
					SecondaryButtonText = vm.SecondaryText,
					CloseButtonText = vm.CloseText,
					DefaultButton = vm.DefaultButton
				};
				KeyboardNavigation.SetTabNavigation(dialog, KeyboardNavigationMode.Once);
				
				dialog.Opened += DialogOnOpened;
				
				FAContentDialogResult result = await dialog.ShowAsync();
				
				// Remove event handler.
				dialog.Opened -= DialogOnOpened;

				interaction.SetOutput(result);
			}).DisposeWith(d);
			
			ViewModel?.OpenBrowser.RegisterHandler(interaction =>
			{
				if (!Uri.IsWellFormedUriString(interaction.Input, UriKind.Absolute))
				{
					interaction.SetOutput(false);
					return;
				}
				
				if (!Uri.TryCreate(interaction.Input, UriKind.Absolute, out Uri? uriResult))
				{
					interaction.SetOutput(false);
					return;
				}
				
				if (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps)
				{
					interaction.SetOutput(false);
					return;
				}

				// Each platform needs its own launcher: shell execute on Windows, xdg-open on
				// Linux, open on macOS; any other system reports false.
				if (OperatingSystem.IsWindows())
				{
					Process.Start(new ProcessStartInfo(interaction.Input) {UseShellExecute = true});
					interaction.SetOutput(true);
					return;
				}
				
				if (OperatingSystem.IsLinux())
				{
					Process.Start("xdg-open", interaction.Input);
					interaction.SetOutput(true);
					return;
				}
				
				if (OperatingSystem.IsMacOS())
				{
					Process.Start("open", interaction.Input);
					interaction.SetOutput(true);
					return;
				}

				interaction.SetOutput(false);
			}).DisposeWith(d);
			
			// This runs when d is disposed, so the deactivation line is logged after the handlers
			// above are removed.
			Disposable.Create(() =>
			{
				this.Log().Info("[-] " + ViewModel?.DeactivatedLog.Replace("View Model", "View", StringComparison.InvariantCultureIgnoreCase));
			}).DisposeWith(d);
		});
	}

	private async void DialogOnOpened(FAContentDialog sender, EventArgs args)
	{
		// The default button is only targeted when it is enabled and has text; e.g. a Primary
		// default with blank primary text yields an empty target, and the first visible button is
		// focused instead.
		string focusTarget = sender.DefaultButton switch
		{
			FAContentDialogButton.Primary when sender.IsPrimaryButtonEnabled && !string.IsNullOrWhiteSpace(sender.PrimaryButtonText) => "PrimaryButton",
			FAContentDialogButton.Secondary when sender.IsSecondaryButtonEnabled && !string.IsNullOrWhiteSpace(sender.SecondaryButtonText) => "SecondaryButton",
			FAContentDialogButton.Close when !string.IsNullOrWhiteSpace(sender.CloseButtonText) => "CloseButton",
			_ => string.Empty
		};
		// Buttons may not exist or accept focus right after Opened, so the search retries up to 10
		// times at 100 ms, about one second in total.
		int ticks = 0;
		List<Button> focusable = sender.GetVisualDescendants().OfType<Button>().ToList();
		while (ticks < 10)
		{
			Button? targetButton = string.IsNullOrWhiteSpace(focusTarget)
				? focusable.FirstOrDefault(x => x.IsVisible)
				: focusable.FirstOrDefault(x => x.Name == focusTarget);
			if (targetButton is not null && targetButton.Focus(NavigationMethod.Pointer))
			{
				break;
			}
			
			// The visual tree is queried again because the dialog template may create its buttons
			// after the first pass.
			focusable = sender.GetVisualDescendants().OfType<Button>().ToList();
			await Task.Delay(100);
			ticks += 1;
		}
	}
}
