/*
 * Holds one searchable address entry: a title and optional subtitle with their ids, the index of
 * its target, and a flat array of search terms built from those strings. Each instance gets a
 * fresh Guid, so entries with the same text can still be told apart.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;

namespace Customizer.Models;

public class AddressDataSearchModel
{
    public string Title { get; private set; }
    public string TitleId { get; private set; }
    public string SubTitle { get; private set; }
    public string SubTitleId { get; private set; }
    public string[] SearchTerms { get; private set; }
    public int TargetIndex { get; private set; }
    public readonly Guid Id = Guid.NewGuid();

    public AddressDataSearchModel(int targetIndex,
                                  string title, string titleId,
                                  string subtitle = "", string subtitleId = "")
    {
        Title = title;
        TitleId = titleId;
        SubTitle = subtitle;
        SubTitleId = subtitleId;

        // Title and titleId always become terms, even when empty. The subtitle and its id are
        // added only when they hold non-whitespace text. For example, ("Home", "H1") gives two
        // terms, and adding the subtitle "Lobby" gives three.
        var items = new List<string> { title, titleId };

        if (!string.IsNullOrWhiteSpace(subtitle))
            items.Add(subtitle);
        if (!string.IsNullOrWhiteSpace(subtitleId))
            items.Add(subtitleId);

        SearchTerms = items.ToArray();
        TargetIndex = targetIndex;
    }
}
