/*
 * Holds the state of a PIN dialog, meaning the selectable access levels, the entered password and
 * the chosen level, and converts it into a PinResponse when the dialog closes.
 */
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Customizer.ViewModels.Control
{
    public class PinAccessLevel
    {
        public PinAccessLevel(string content, ushort value)
        {
            Content = content;
            Value = value;
        }

        public string Content { get; }
        public ushort Value { get; }
    }

    public class PinResponse
    {
        public PinResponse(int accessLevel, int password, bool cancelled)
        {
            AccessLevel = accessLevel;
            Password = password;
            Cancelled = cancelled;
        }

        public int AccessLevel { get; init; }
        public int Password { get; init; }
        public bool Cancelled { get; init; }
    }

    public sealed class PinRequestViewModel : ReactiveObject
    {
        public string SubmitText { get; } = "Submit";
        public string CancelText { get; } = "Cancel";

        public PinRequestViewModel(IEnumerable<PinAccessLevel> accessLevels)
        {
            AccessLevels = new ObservableCollection<PinAccessLevel>(accessLevels);
        }

        public ObservableCollection<PinAccessLevel> AccessLevels { get; }

        [Reactive]
        public decimal? Password { get; set; }

        [Reactive]
        public PinAccessLevel? AccessLevel { get; set; }

        public PinResponse GetResponse(FAContentDialogResult result)
        {
            // An unselected access level becomes 0, and otherwise the level's ushort value is
            // widened to int.
            var ax = AccessLevel is null ? 0 : Convert.ToInt32(AccessLevel.Value);
            // An empty password becomes 0. decimal.ToInt32 truncates toward zero, so 1234.9 gives
            // 1234, and it throws OverflowException outside the int range.
            var ps = !Password.HasValue ? 0 : decimal.ToInt32(Password.Value);
            // Only a None result, where the dialog closed without its primary or secondary button,
            // counts as cancelled.
            return new PinResponse(ax, ps, result == FAContentDialogResult.None);
        }
    }
}
