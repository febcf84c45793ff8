/*
 * A plain data holder for an alert dialog: a fixed title and content, plus optional button texts
 * and the default button, which callers can set.
 */
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Extensions;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Customizer.ViewModels.Control
{
    public sealed class AlertViewModel
    {
        public AlertViewModel(string title, string content)
        {
            Title = title;
            Content = content;
        }

        public string? PrimaryText { get; set; } = null;

        public string? SecondaryText { get; set; } = null;

        /// <summary>
        /// The only button text with a default value. The other two start as null.
        /// </summary>
        public string CloseText { get; set; } = "Ok";

        public FAContentDialogButton DefaultButton { get; set; }

        public string Title { get; }

        public string Content { get; }
    }
}
