/*
 * Connects an Avalonia view to its view model while the view is active. A main chart gets its
 * series, axes and update command from the view model. A sub chart gets the scrollbar series, with
 * the thumbs shown as chart sections, and forwards pointer move, press and release to view model
 * commands. The legend text colour of the main chart follows the application theme. The
 * auto-scroll toggle switch and the view model's AutoScroll property are kept in sync in both
 * directions.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;


using Customizer.ViewModels.Simulator;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using ReactiveUI;
using SkiaSharp;

namespace Customizer.Views.Simulator;



public partial class ThrottleChartView : ViewBase<ThrottleChartViewModel>
{
    public ThrottleChartView()
    {
        InitializeComponent();
        // Each binding and subscription is added to d, so it is disposed when the view deactivates
        // and a later activation does not stack duplicates.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Margin, view => view.MainChart.DrawMargin).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Series, view => view.MainChart.Series).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.MainXAxes, view => view.MainChart.XAxes).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.MainYAxes, view => view.MainChart.YAxes).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ChartUpdatedCommand, view => view.MainChart.UpdateStartedCommand).DisposeWith(d);

            // Both charts bind the same Margin, so their plot areas get identical draw margins.
            this.OneWayBind(ViewModel, vm => vm.Margin, view => view.SubChart.DrawMargin).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ScrollbarSeries, view => view.SubChart.Series).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Thumbs, view => view.SubChart.Sections).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SubXAxes, view => view.SubChart.XAxes).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SubYAxes, view => view.SubChart.YAxes).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.PointerMovedCommand, view => view.SubChart.PointerMoveCommand).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.PointerDownCommand, view => view.SubChart.PointerPressedCommand).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.PointerUpCommand, view => view.SubChart.PointerReleasedCommand).DisposeWith(d);

            // Results are moved onto the view model's main-thread scheduler before a UI control's
            // paint is assigned.
            Application.Current!.WhenAnyValue(x => x.ActualThemeVariant)
                .ObserveOn(ViewModel!.MainThreadScheduler)
                .Subscribe(x => 
                {
                    // Dark gets white legend text; any other variant, such as Light or Default,
                    // gets black.
                    if (x == ThemeVariant.Dark)
                    {
                        MainChart.LegendTextPaint = new SolidColorPaint(SKColors.White);
                    }
                    else
                    {
                        MainChart.LegendTextPaint = new SolidColorPaint(SKColors.Black);
                    }
                    
                })
                .DisposeWith(d);
        
            Observable.FromEventPattern(AutoScrollSwitch, "IsCheckedChanged")
                .ObserveOn(ViewModel.MainThreadScheduler)
                .Subscribe(pattern =>
                {
                    // A null, indeterminate IsChecked counts as unchecked.
                    bool isChecked = ((ToggleSwitch)pattern.Sender!).IsChecked ?? false;

                    // This inequality check and the one in the AutoScroll subscription below stop
                    // the two-way sync from echoing. Each side writes only when the value actually
                    // differs.
                    if (ViewModel.AutoScroll != isChecked)
                    {
                        ViewModel.AutoScroll = isChecked;
                    } 
                })
                .DisposeWith(d);
        
            // WhenAnyValue also emits the current value on subscribe, so the switch starts
            // matching the view model.
            ViewModel.WhenAnyValue(x => x.AutoScroll)
                .Subscribe(x =>
                {
                    if (AutoScrollSwitch.IsChecked != x)
                    {
                        AutoScrollSwitch.IsChecked = x;
                    }
                })
                .DisposeWith(d);
        });
    }
}
