/*
 * Backs a text entry for one parameter or one event property. OnRefresh copies the parameter's
 * name, comment, unit, enabled state and maximum length into bindable properties, then pushes its
 * scaled string value through SetViewValue. Edits arriving in InternalValue after activation are
 * validated as a scaled string and stored. The host then refreshes for an event property, or
 * verifies and refreshes for a parameter. The isRefreshing, valueUpdating and initialized flags
 * stop refresh pushes and the initial subscription value from writing back into the parameter.
 */
using Generated;
using Customizer.Interfaces;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Customizer.ViewModels.Parameter
{
    public sealed class EntryViewModel : ParameterViewModelBase
    {
        /// <summary>
        /// Carries the text to show in the view, and only OnRefresh feeds it.
        /// </summary>
        private readonly Subject<string> SetViewValueSubject = new();
        private bool isRefreshing;
        private bool valueUpdating;
        private bool initialized;

        public IObservable<string> SetViewValue => SetViewValueSubject;

        [Reactive]
        public string InternalValue { get; set; }

        [Reactive]
        public int MaxLength { get; set; }

        [Reactive]
        public bool IsEnabled { get; set; }

        [Reactive]
        public string UnitString { get; set; }

        [Reactive]
        public string Header { get; set; }

        [Reactive]
        public string Comment { get; set; }

        [Reactive]
        public string OkButtonText { get; private set; }

        [Reactive]
        public string CancelButtonText { get; private set; }


        public EntryViewModel(IProductHost host, string parameterKey, IScheduler mainThreadScheduler = null, IScheduler taskPoolScheduler = null) : base(host, parameterKey, mainThreadScheduler, taskPoolScheduler)
        {
            CtorInit();
        }

        public EntryViewModel(IProductHost host, string eventKey, string propertyKey, IScheduler mainThreadScheduler = null, IScheduler taskPoolScheduler = null) : base(host, eventKey, propertyKey, mainThreadScheduler, taskPoolScheduler)
        {
            CtorInit();
        }

        private void CtorInit()
        {
            this.WhenActivated(d =>
            {
                // WhenAnyValue emits the current InternalValue on subscribe. initialized stays
                // false until Subscribe returns, so that emission is ignored.
                initialized = false;
                this.WhenAnyValue(x => x.InternalValue).Subscribe(x =>
                {
                    if (isRefreshing || valueUpdating || !initialized) return;
                    valueUpdating = true;

                    // Null, empty and whitespace-only input all reach validation as the empty
                    // string. Other text is passed as typed, surrounding spaces included.
                    string value = string.Empty;
                    if (!string.IsNullOrWhiteSpace(x))
                    {
                        value = x;
                    }

                    var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);
                    // When validation fails the stored value stays unchanged, but the host refresh
                    // below still runs.
                    if (parameter.ValidateScaled(Host.CurrentData, value, out string newScaled))
                    {
                        parameter.ValueScaled = newScaled;
                    }

                    // Cleared before the host call so a refresh it leads to is not skipped by the
                    // valueUpdating guard in OnRefresh.
                    valueUpdating = false;
                    if (IsEvent)
                    {
                        Host.RequestRefresh();
                    }
                    else
                    {
                        Host.VerifyAndRefresh(parameter);
                    }
                }).DisposeWith(d);
                initialized = true;
            });
        }

        public override void OnRefresh()
        {
            // Skips a refresh started while one is running or while an edit is being written, so
            // the view and the parameter don't update each other in a loop.
            if (isRefreshing || valueUpdating) return;
            isRefreshing = true;

            var parameter = IsEvent ? Host.GetEventProperty(Key, PropertyKey) : Host.GetParameter(Key);

            Header = Host.GetResource(parameter.NameKey);
            var comment = Host.GetResource(parameter.CommentKey ?? string.Empty);
            Comment = string.IsNullOrWhiteSpace(comment) ? null : comment;
            UnitString = Host.TryGetDisplayUnitString(parameter);
            IsEnabled = parameter != null && !parameter.IsReadOnly && parameter.IsEnabled;
            MaxLength = parameter.MaxSize;
            // Button captions are fixed literals and are not looked up through Host.GetResource.
            OkButtonText = "OK";
            CancelButtonText = "Cancel";

            // ValueScaled is cast to string. A null or whitespace value is shown as empty,
            // matching the normalization applied to input.
            var viewValue = (string)parameter.ValueScaled;

            string internalValue = string.Empty;

            if (!string.IsNullOrWhiteSpace(viewValue))
            {
                internalValue = viewValue;
            }
            // isRefreshing is still set, so an InternalValue change caused by this push is ignored
            // by the activation subscription.
            SetViewValueSubject.OnNext(internalValue);

            isRefreshing = false;
        }
    }
}
