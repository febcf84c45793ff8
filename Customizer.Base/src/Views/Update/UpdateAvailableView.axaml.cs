/*
 * Shows an update offer and reports the user's choice through IUpdateAvailable. Skip, remind-later
 * and install each raise UserResponded with their result and the view model's first update.
 */
using Avalonia.Media.Imaging;
using Customizer.ViewModels.Update;
using FluentAvalonia.UI.Windowing;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;

namespace Customizer.Views.Update;

/// <summary>
/// the window offering an update: skip it, be reminded later or install it
/// </summary>
public partial class UpdateAvailableView : FAAppWindow, IUpdateAvailable
{
    /// <summary>
    /// Only the second constructor sets this. Respond reads Updates[0] from it, so that list must
    /// hold at least one update when the user answers.
    /// </summary>
    private readonly UpdateAvailableViewModel _viewModel = null!;

    public UpdateAvailableView()
    {
        InitializeComponent();
    }

    public UpdateAvailableView(UpdateAvailableViewModel viewModel, Bitmap iconBitmap)
    {
        InitializeComponent();

        DataContext = _viewModel = viewModel;

        AppIcon.Source = iconBitmap;

        // With a zero-height title bar and the content extended into it, the window's own content
        // fills the title bar area.
        TitleBar.Height = 0;
        TitleBar.ExtendsContentIntoTitleBar = true;
    }

    public event UserRespondedToUpdate? UserResponded;

    public void SkipUpdate() => Respond(UpdateAvailableResult.SkipUpdate);

    public void RemindMeLater() => Respond(UpdateAvailableResult.RemindMeLater);

    public void InstallUpdate() => Respond(UpdateAvailableResult.InstallUpdate);

    private void Respond(UpdateAvailableResult result) =>
        UserResponded?.Invoke(this, new UpdateResponseEventArgs(result, _viewModel.Updates[0]));
}
