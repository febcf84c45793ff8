/*
 * Models a condition as OR-joined groups of AND-joined comparisons and renders it as text without
 * parentheses. For example, the groups [x == 1, y > 2] and [z != 0] print as "x == 1 AND y > 2 OR
 * z != 0". Empty lists render as an empty string.
 */
namespace BeldaVan.Models;

public class ConditionalStatementOperator
{
    public static readonly ConditionalStatementOperator Equal = new("==");
    public static readonly ConditionalStatementOperator NotEqual = new("!=");
    public static readonly ConditionalStatementOperator Greater = new(">");
    public static readonly ConditionalStatementOperator GreaterOrEqual = new(">=");
    public static readonly ConditionalStatementOperator Less = new("<");
    public static readonly ConditionalStatementOperator LessOrEqual = new("<=");

    /// <summary>
    /// Holds each of the six operators once, in the order they are declared above.
    /// </summary>
    public static readonly ConditionalStatementOperator[] SupportedOperators =
        { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual };

    public string Value { get; }

    /// <summary>
    /// The private constructor limits operators to the six static instances, so comparing by
    /// reference identifies an operator.
    /// </summary>
    private ConditionalStatementOperator(string value) => Value = value;

    public override string ToString() => Value;
}

/// <summary>One comparison: "variable operator compareValue".</summary>
public class ConjunctStatement
{
    /// <summary>
    /// The separators carry their own spaces, so the joined text needs no extra padding.
    /// </summary>
    public const string Separator = " AND ";

    public string Variable { get; set; }
    public ConditionalStatementOperator Operator { get; set; }
    public string CompareValue { get; set; }

    public ConjunctStatement(string variable, ConditionalStatementOperator op, string compareValue)
    {
        Variable = variable;
        Operator = op;
        CompareValue = compareValue;
    }

    public override string ToString() => $"{Variable} {Operator.Value} {CompareValue}";
}

/// <summary>Comparisons joined by AND.</summary>
public class DisjunctStatement
{
    public const string Separator = " OR ";

    public List<ConjunctStatement> ConjunctStatements { get; } = new();

    public override string ToString() => string.Join(ConjunctStatement.Separator, ConjunctStatements);
}

/// <summary>AND groups joined by OR.</summary>
public class ConditionalExpression
{
    public List<DisjunctStatement> DisjunctStatements { get; } = new();

    public override string ToString() => string.Join(DisjunctStatement.Separator, DisjunctStatements);
}
