/*
 * Extends LiveCharts' date-time chart point with a text State label, raising a change notification
 * whenever State is set so bound charts can react.
 */
using System;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.Defaults;

namespace Customizer.ViewModels.Simulator
{
    public class ThrottleChartObservablePoint : DateTimePoint
    {
        private string _state;
        public string State {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public ThrottleChartObservablePoint(DateTime date, double? value, string state) : base(date, value)
        {
            // Assigning through the property also raises that notification during construction.
            State = state;
        }
    }
}
