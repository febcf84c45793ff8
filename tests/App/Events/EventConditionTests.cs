using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using BeldaVan;
using BeldaVan.Models;
using Customizer.Models;
using Customizer.ViewModels.Control;
using Customizer.Views.Control;
using Customizer.ViewModels.Parameter;
using Generated;
using Xunit;
using static Customizer.Tests.App.Events.EventEnvironment;

namespace Customizer.Tests.App.Events;

public class EventConditionTests
{
    private const string Built = "db(100) < 20 AND db(110) > 135 OR db(190) >= db(3)";

    private static int IndexOf(JsonEditAndBlockViewModel row, string address) =>
        row.Variables.IndexOf(row.Variables.First(x => x.GetJsonValue() == address));

    private static string Cond(Product product) =>
        (string)product.Versions[product.CurrentVersion].Events.First(x => x.Key == "EVENT_LOW_OIL")
            .Properties!.First(x => x.Key == "cond").ValueScaled;

    /// <summary>The row's variable search as the user works it: part of a name typed, a suggestion picked, Ok.</summary>
    private static void PickVariableThroughSearch(JsonEditAndBlockViewModel row, string text, string title)
    {
        var view = new JsonEditAndBlockView { ViewModel = row };
        var window = new Window { Content = view };
        window.Show();
        view.VariableSearchButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // the search box shows the row's variable: typed over
        TextBox? box = null;
        WaitUntil(() => (box = view.SearchBox.GetVisualDescendants().OfType<TextBox>().FirstOrDefault()) is { IsEffectivelyVisible: true });
        box!.SelectAll();
        box.RaiseEvent(new TextInputEventArgs { RoutedEvent = InputElement.TextInputEvent, Text = text });
        // the suggestions for the typed text (the drop-down itself closes whenever the dialog moves the focus)
        AddressDataSearchModel? pick = null;
        WaitUntil(() => (pick = view.SearchBox.ItemsSource?.OfType<AddressDataSearchModel>().SingleOrDefault(x => x.Title == title)) != null);
        view.SearchBox.SelectedItem = pick;
        view.VariableSearchDialog.Hide("Ok");
        WaitUntil(() => !view.VariableSearchDialog.IsEffectivelyVisible);
        window.Close();
    }

    [AvaloniaFact]
    public void ConditionOfOrBlocksOfAndRowsIsStoredAndReopens()
    {
        var product = NewProduct();
        var activations = new List<IDisposable>();
        var (evt, cond) = OpenEvent<JsonEditViewModel>(product, "EVENT_LOW_OIL", activations);

        // The stored condition "db(100) < 20" opens as one OR block of one AND row.
        var blocks = OpenConditions(cond, activations);
        var first = Assert.Single(blocks);
        Assert.Equal("db(100) < 20", cond.GenerateExpression().ToString());

        // A second AND row in the first block: coolant temperature above 95 degC (raw 135, offset -40).
        Run(first.AddAndCommand);
        var row = first.AndItems[1];
        activations.Add(row.Activator.Activate());
        PickVariableThroughSearch(row, "coolant t", "Coolant temperature");
        Assert.Equal("db(110)", row.Variables[row.VariableIndex].GetJsonValue());
        row.Operator = row.Operators.First(x => x.Value == ">");
        row.CompareValueType = row.CompareValueTypes[0];
        row.ValidateAndSetViewValue(95m);

        // A second OR block: engine speed at least the requested speed (another parameter).
        Run(cond.AddCommand);
        ActivateBlock(blocks[1], activations);
        var other = Assert.Single(blocks[1].AndItems);
        other.VariableIndex = IndexOf(other, "db(190)");
        other.Operator = other.Operators.First(x => x.Value == ">=");
        other.CompareValueType = other.CompareValueTypes[1];
        other.CompareValueParameterIndex = IndexOf(other, "db(3)");

        // Ok: the dialog hands the expression to the view model.
        cond.InternalValue = cond.GenerateExpression().ToString();
        WaitUntil(() => ((string)product.GetParameter("EVENT_LOW_OIL").ValueRaw).Contains(Built));

        Assert.Equal(Built, Cond(product));
        var parsed = ConditionalExpressionParser.ParseConditionalString(Cond(product));
        Assert.Equal(new[] { 2, 1 }, parsed.DisjunctStatements.Select(x => x.ConjunctStatements.Count));

        // Reopened, the dialog shows what was set.
        blocks = OpenConditions(cond, activations);
        Assert.Equal(2, blocks.Count);
        Assert.True(blocks[0].ShowSeparator);
        Assert.False(blocks[1].ShowSeparator);
        row = blocks[0].AndItems[1];
        Assert.Equal("db(110)", row.Variables[row.VariableIndex].GetJsonValue());
        Assert.Equal(">", row.Operator.Value);
        Assert.Equal(95m, row.CompareValueNumber);
        other = blocks[1].AndItems[0];
        Assert.Equal("Parameter", other.CompareValueType.Value);
        Assert.Equal("db(3)", other.Variables[other.CompareValueParameterIndex].GetJsonValue());
        Assert.Equal(Built, cond.GenerateExpression().ToString());

        // Saved and opened again, the event holds the same condition and the dialog shows it.
        var reopened = SaveAndReopen(product);
        Assert.Equal(Built, Cond(reopened));
        var (_, cond2) = OpenEvent<JsonEditViewModel>(reopened, "EVENT_LOW_OIL", activations);
        OpenConditions(cond2, activations);
        Assert.Equal(Built, cond2.GenerateExpression().ToString());

        activations.ForEach(x => x.Dispose());
    }

    [AvaloniaFact]
    public void UnknownVariablesAreDroppedAndAnEmptyConditionOpensWithoutBlocks()
    {
        var product = NewProduct();
        var activations = new List<IDisposable>();
        var (_, cond) = OpenEvent<JsonEditViewModel>(product, "EVENT_LOW_OIL", activations);
        OpenConditions(cond, activations);

        // Statements naming parameters the version lacks are left out of the stored condition.
        cond.InternalValue = "db(9999) == 1 AND db(100) < 20 OR db(9998) > 2";
        WaitUntil(() => Cond(product) == "db(100) < 20");
        var block = Assert.Single(OpenConditions(cond, activations));

        // Removing the last row removes its block; Ok then stores an empty condition, which reopens empty.
        Run(block.AndItems.Single().RemoveCommand);
        WaitUntil(() => cond.OrItems.Count == 0);
        cond.InternalValue = cond.GenerateExpression().ToString();
        WaitUntil(() => Cond(product) == string.Empty);
        Assert.Empty(OpenConditions(cond, activations));
        Assert.Contains("\"cond\":\"\"", (string)product.GetParameter("EVENT_LOW_OIL").ValueRaw);

        // A new block can be added to the empty condition.
        Run(cond.AddCommand);
        Assert.Single(cond.OrItems);

        activations.ForEach(x => x.Dispose());
    }

    [Fact]
    public void GroupingParenthesesKeepTheConditionsLogicOrAreRefused()
    {
        string Read(string condition) => ConditionalExpressionParser.ParseConditionalString(condition).ToString();

        // Parentheses that only group a part, one pair or two, read as the part.
        Assert.Equal(Built, Read("(db(100) < 20 AND db(110) > 135) OR db(190) >= db(3)"));
        Assert.Equal(Built, Read("((db(100) < 20) AND (db(110) > 135)) OR ((db(190) >= db(3)))"));

        // An OR group inside an AND has no form of OR blocks of AND rows: refused, not read as other logic.
        Assert.ThrowsAny<Exception>(() => Read("((db(100) < 20) OR (db(110) > 135)) AND (db(190) >= db(3))"));
    }
}
