/*
 * Builds an event's action list through the action editor, with one action of each type, then
 * checks the stored JSON, the reopened editor and a product that was saved and opened again.
 * EventEnvironment helpers open the event's editor and its action sections, run commands, wait and
 * save. Every activation collected along the way is disposed at the end. Built is the exact text
 * the editor must produce: one fault on set and five actions on clear, in the order the section
 * lists the types.
 */
using System.Text.Json.Nodes;
using Avalonia.Headless.XUnit;
using Customizer.ViewModels.Control.ActionItem;
using Customizer.ViewModels.Parameter;
using Generated;
using Xunit;
using static Customizer.Tests.App.Events.EventEnvironment;

namespace Customizer.Tests.App.Events;

public class EventActionTests
{
    /// <summary>
    /// Compared as a string in most checks, so key order and spacing must match exactly; one check
    /// compares JSON trees.
    /// </summary>
    private const string Built =
        "{\"onSet\":[{\"type\":4,\"spn\":100,\"fmi\":1,\"led\":1}],\"onClear\":[" +
        "{\"type\":1,\"id\":12,\"val\":1000,\"ttl\":30,\"prio\":3}," +
        "{\"type\":2,\"id\":12,\"val\":13,\"ttl\":10,\"prio\":2}," +
        "{\"type\":3,\"msgType\":1,\"val\":\"Oil pressure back\"}," +
        "{\"type\":4,\"spn\":190,\"fmi\":2,\"led\":2}," +
        "{\"type\":5,\"id\":2}]}";

    /// <summary>
    /// Reads the act property of the event under the product's current version.
    /// </summary>
    private static EventProperty Act(Product product) =>
        product.Versions[product.CurrentVersion].Events.First(x => x.Key == "EVENT_LOW_OIL").Properties!.First(x => x.Key == "act");

    /// <summary>
    /// Turns an address into its index in the list, because the editors select by index; First
    /// throws if the address is missing.
    /// </summary>
    private static int IndexOf(System.Collections.ObjectModel.ObservableCollection<global::BeldaVan.Models.AddressData> items, int id) =>
        items.IndexOf(items.First(x => x.Address == id));

    [AvaloniaFact]
    public void ActionListOfEachTypeIsStoredAndReopens()
    {
        var product = NewProduct();
        var activations = new List<IDisposable>();
        var (_, act) = OpenEvent<ActionEditViewModel>(product, "EVENT_LOW_OIL", activations);

        // The stored actions open in their sections: one fault on set, none on clear.
        var sections = OpenActions(act, activations);
        Assert.Equal(2, sections.Count);
        Assert.IsType<FaultViewModel>(Assert.Single(sections[0].Items).ContentViewModel);
        var onClear = sections[1];
        Assert.Empty(onClear.Items);

        // One action of each type, added in the order the section lists the types.
        for (var i = 0; i < onClear.ActionTypes.Count; i++)
            Run(onClear.AddItemCommand, i);
        Assert.Equal(5, onClear.Items.Count);
        var items = onClear.Items.Select(x => x.ContentViewModel).ToList();

        var write = Assert.IsType<DatabaseWriteViewModel>(items[0]);
        write.DatabaseIndex = IndexOf(write.DatabaseIdCollection, 12);
        Assert.Equal(900m, write.Value); // the variable's default
        // Goes through validation instead of setting Value directly.
        write.ValidateAndSetViewValue(1000m);
        write.TtlValue = 30;
        // Priority index 2 is stored as prio 3 in Built, while TTL 30 is stored as given; the
        // other action gets ttl 10 and prio 2 without being set.
        write.PriorityIndex = 2;

        var writeRef = Assert.IsType<DatabaseWriteRefViewModel>(items[1]);
        writeRef.DatabaseIndex = IndexOf(writeRef.DatabaseIdCollection, 12);
        writeRef.CompareDatabaseIndex = IndexOf(writeRef.DatabaseIdCollection, 13);

        var banner = Assert.IsType<UiBannerViewModel>(items[2]);
        banner.MessageTypeIndex = 1;
        banner.Value = "Oil pressure back";

        var fault = Assert.IsType<FaultViewModel>(items[3]);
        fault.SpnValue = 190;
        fault.FmiValue = 2;
        fault.LedStateIndex = 2;

        var system = Assert.IsType<SystemResponseViewModel>(items[4]);
        system.ShutdownBehaviorIndex = 2;

        // Ok: the dialog hands the result to the view model; each action names its type under the key the data names.
        act.InternalValue = act.GenerateResult();
        WaitUntil(() => (string)Act(product).ValueScaled == Built);
        // For this product version, ValidateActionEdit returns Built unchanged.
        Assert.Equal(Built, Act(product).ValidateActionEdit(product, product.CurrentVersion, Built));
        // The raw event JSON keeps the action list under act.
        Assert.True(JsonNode.DeepEquals(JsonNode.Parse(Built),
            JsonNode.Parse((string)product.GetParameter("EVENT_LOW_OIL").ValueRaw)!["act"]));

        // Reopened, the dialog shows what was set.
        sections = OpenActions(act, activations);
        items = sections[1].Items.Select(x => x.ContentViewModel).ToList();
        write = Assert.IsType<DatabaseWriteViewModel>(items[0]);
        Assert.Equal(12, write.DatabaseIdCollection[write.DatabaseIndex].Address);
        Assert.Equal(1000m, write.Value);
        Assert.Equal(30m, write.TtlValue);
        Assert.Equal(2, write.PriorityIndex);
        writeRef = Assert.IsType<DatabaseWriteRefViewModel>(items[1]);
        Assert.Equal(13, writeRef.DatabaseIdCollection[writeRef.CompareDatabaseIndex].Address);
        Assert.Equal("Oil pressure back", Assert.IsType<UiBannerViewModel>(items[2]).Value);
        Assert.Equal(190m, Assert.IsType<FaultViewModel>(items[3]).SpnValue);
        Assert.Equal(2, Assert.IsType<SystemResponseViewModel>(items[4]).ShutdownBehaviorIndex);
        Assert.Equal(Built, act.GenerateResult());

        // Saved and opened again, the event holds the same actions and the dialog shows them.
        var reopened = SaveAndReopen(product);
        // The actions come through SaveAndReopen unchanged.
        Assert.Equal(Built, (string)Act(reopened).ValueScaled);
        var (_, act2) = OpenEvent<ActionEditViewModel>(reopened, "EVENT_LOW_OIL", activations);
        OpenActions(act2, activations);
        Assert.Equal(Built, act2.GenerateResult());

        // Disposes every collected activation, including those made for the reopened product.
        activations.ForEach(x => x.Dispose());
    }
}
