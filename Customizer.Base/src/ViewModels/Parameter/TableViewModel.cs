/*
 * Reads a parameter whose scaled value is JSON text holding a table of numeric x/y pairs and
 * publishes it as a dictionary through SetViewValue. OnRefresh fills the header, comment and
 * enabled state from the host, then parses the text and emits the dictionary. It emits an empty
 * dictionary when the text is blank or has no table. Only the constructor taking a single
 * parameter key can be used; the event/property form throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Nodes;
using Generated;
using Customizer.Interfaces;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Parameter
{
    public sealed class TableViewModel : ParameterViewModelBase
    {
        private readonly Subject<Dictionary<double, double>> _setViewValueSubject = new();

        private bool isRefreshing;

        private bool valueUpdating;

        private bool initialized;

        public IObservable<Dictionary<double, double>> SetViewValue => _setViewValueSubject;

        [Reactive]
        public string Header { get; private set; }

        [Reactive]
        public string Comment { get; private set; }

        [Reactive]
        public bool IsEnabled { get; private set; }

        [Reactive]
        public Dictionary<double, double> Items { get; private set; }

        public TableViewModel(IProductHost host, string parameterKey) : base(host, parameterKey)
        {
            Items = new Dictionary<double, double>();
        }

        public TableViewModel(
            IProductHost host,
            string eventKey,
            string propertyKey,
            IScheduler mainThreadScheduler = null,
            IScheduler taskPoolScheduler = null)
            : base(host, eventKey, propertyKey, mainThreadScheduler, taskPoolScheduler)
        {
            Items = new Dictionary<double, double>();
            throw new NotSupportedException();
        }

        public override void OnRefresh()
        {
            if (isRefreshing || valueUpdating)
            {
                return;
            }

            isRefreshing = true;

            var p = Host.GetParameter(Key);
            Header = Host.GetResource(p.NameKey);

            var c = Host.GetResource(p.CommentKey ?? string.Empty);
            Comment = !string.IsNullOrWhiteSpace(c) ? c : null;
            IsEnabled = p is { IsReadOnly: false, IsEnabled: true };

            // ValueScaled must hold a string here; a null or whitespace value yields an empty
            // dictionary.
            var v = (string)p.ValueScaled;
            var dict = new Dictionary<double, double>();

            if (!string.IsNullOrWhiteSpace(v))
            {
                if (p.IsCbor)
                {
                    v = BeldaVan.Utility.ConvertJsonToCbor(v, out _);
                }

                // The text must parse to a JSON object; the table is read from its "t" property,
                // an array of rows such as [[0,1.5],[10,2]], which gives {0: 1.5, 10: 2}.
                var n = JsonNode.Parse(v).AsObject();

                if (n.TryGetPropertyValue("t", out var tableNode))
                {
                    foreach (var rowNode in tableNode.AsArray())
                    {
                        var cells = rowNode.AsArray();
                        // Rows without exactly two cells, or with a non-numeric cell, are dropped,
                        // and a repeated x keeps the last y seen.
                        if (cells.Count == 2)
                        {
                            // Values produced by JsonNode.Parse are backed by JsonElement, which
                            // is why the results of GetValue<object> are matched against
                            // JsonElement below.
                            var xNode = cells[0].AsValue().GetValue<object>();
                            var yNode = cells[1].AsValue().GetValue<object>();

                            if (xNode is JsonElement xElement && yNode is JsonElement yElement)
                            {
                                if (xElement.ValueKind is JsonValueKind.Number &&
                                    yElement.ValueKind is JsonValueKind.Number)
                                {
                                    dict[xElement.GetDouble()] = yElement.GetDouble();
                                }
                            }
                        }
                    }
                }
            }

            _setViewValueSubject.OnNext(dict);

            isRefreshing = false;
        }
    }
}
