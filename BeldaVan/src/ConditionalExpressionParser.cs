using System.Text.RegularExpressions;
using BeldaVan.Models;
using Generated;

namespace BeldaVan;

public static class ConditionalExpressionParser
{
    // Text with balanced parentheses, captured as "inner"
    private const string BalancedInner = @"(?<inner>(?>[^()]+|\((?<d>)|\)(?<-d>))*(?(d)(?!)))";

    /// <summary>
    /// Parses a complete conditional expression string into a ConditionalExpression object
    /// </summary>
    public static ConditionalExpression ParseConditionalString(string conditionalString)
    {
        var expression = new ConditionalExpression();
        
        // Split by OR
        var orParts = SplitConditions(conditionalString, DisjunctStatement.Separator);
        foreach (var orPart in orParts)
        {
            var disjunctStatement = new DisjunctStatement();
            
            // Split by AND within each OR part
            var andParts = SplitConditions(orPart, ConjunctStatement.Separator);
            foreach (var andPart in andParts)
            {
                var conjunctStatement = ParseSingleCondition(andPart);
                disjunctStatement.ConjunctStatements.Add(conjunctStatement);
            }
            
            expression.DisjunctStatements.Add(disjunctStatement);
        }
        
        return expression;
    }
    
    /// <summary>
    /// Splits a conditional string by a separator while preserving method calls
    /// </summary>
    private static string[] SplitConditions(string conditionalString, string splitString)
    {
        // Regex to find method calls
        var regInternals = new Regex(@"(\w+)\(([^\)]*)\)");
        
        // Find all method calls and replace them with placeholders
        foreach (Match match in regInternals.Matches(conditionalString))
        {
            var groups = match.Groups;
            var original = match.Value;
            var placeholder = $"{groups[1]}>::{groups[2]}::<";
            conditionalString = conditionalString.Replace(original, placeholder);
        }
        
        // Handle nested parentheses
        var regNested = new Regex(@"\(\(" + BalancedInner + @"\)\)");
        if (regNested.IsMatch(conditionalString))
        {
            conditionalString = regNested.Replace(conditionalString, "(${inner})");
            // Recursive call to handle multiple nestings
            return SplitConditions(conditionalString, splitString);
        }

        // A pair of parentheses around the whole part only groups it
        var regOuter = new Regex(@"^\s*\(" + BalancedInner + @"\)\s*$");
        var outer = regOuter.Match(conditionalString);
        if (outer.Success)
        {
            return SplitConditions(outer.Groups["inner"].Value, splitString);
        }
        
        // Restore method calls
        conditionalString = conditionalString.Replace(">::", "(");
        conditionalString = conditionalString.Replace("::<", ")");
        
        // Split by the separator
        var splitConditions = conditionalString.Split(new[] { splitString }, StringSplitOptions.RemoveEmptyEntries);
        
        // Rejoin parts whose parentheses are not balanced
        var rVal = new List<string>();
        var cachedString = "";
        foreach (var sc in splitConditions)
        {
            cachedString += sc;
            var openParens = cachedString.Count(c => c == '(');
            var closeParens = cachedString.Count(c => c == ')');
            
            if (openParens == closeParens)
            {
                rVal.Add(cachedString.Trim());
                cachedString = "";
            }
            else
            {
                cachedString += splitString;
            }
        }
        
        return rVal.ToArray();
    }
    
    /// <summary>
    /// Parses a single condition line into a ConjunctStatement
    /// </summary>
    private static ConjunctStatement ParseSingleCondition(string condition, Dictionary<string, string>? methodMap = null, bool showMethods = true)
    {
        if (methodMap == null) {
            // Find and replace method calls with placeholders
            condition = ParseMethodCalls(condition, out methodMap);
        }

        // Handle nested parentheses first
        if (condition.Contains('(') && condition.Contains(')'))
        {
            var lastStart = condition.LastIndexOf('(');
            var end = condition.IndexOf(')', lastStart);
            var subStatement = condition.Substring(lastStart + 1, end - lastStart - 1);
            var id = $"Placeholder{Guid.NewGuid()}";
            condition = condition.Replace($"({subStatement})", id);
            return ParseSingleCondition(condition.Replace(id, ParseSingleCondition(subStatement, methodMap, false).ToString()), methodMap);
        }
        
        // Parse the condition string
        var tokens = condition.Trim().Split(' ');

        if (showMethods) {
            foreach (var kvp in methodMap) {
                for (int i = 0; i < tokens.Length; i++) {
                    if (tokens[i].Contains(kvp.Key)) {
                        tokens[i] = tokens[i].Replace(kvp.Key, kvp.Value);
                    }
                }
            }
        }
        
        
        if (tokens.Length == 3)
        {
            var op = ConditionalStatementOperator.SupportedOperators.First(x => x.Value == tokens[1]);
            return new ConjunctStatement(tokens[0], op, tokens[2]);
        }
        
        throw new ArgumentException($"Invalid conditional string: {condition}");
    }
    
    /// <summary>
    /// Parse method calls in conditions and replace them with placeholders
    /// </summary>
    private static string ParseMethodCalls(string condition, out Dictionary<string, string> map)
    {
        var regex = Regex.Matches(condition, @"\b\w+\([^\)]*\)");
        map = new Dictionary<string, string>();
        
        foreach (Match match in regex.Cast<Match>())
        {
            var method = match.Value;
            var id = $"MethodCall{Guid.NewGuid()}";
            map.Add(id, method);
            condition = condition.Replace(method, id);
        }
        
        return condition;
    }
    
    /// <summary>
    /// Validates and transforms a conditional expression JSON string
    /// </summary>
    public static string ValidateConditionalExpression(this Parameter param, VersionData data, string value)
    {
        if (param.DisplayType?.Type != ViewType.JsonEdit) return value;

        var conditionalExpression = ParseConditionalString(value);

        var newDisjunctStatements = new List<DisjunctStatement>();
        
        // Validate each statement; drops conditional statements of variables that don't exist
        for (int i = 0; i < conditionalExpression.DisjunctStatements.Count; i++)
        {
            // Or Statement in the Disjunct
            var oldDisjunctStatement = conditionalExpression.DisjunctStatements[i];

            // A List of Conjunct Statements to be within this Disjunct Statement
            // We store it in a list, as we may discard invalid Conjunct Statements within
            var newConjunctStatements = new List<ConjunctStatement>();

            for (int j = 0; j < oldDisjunctStatement.ConjunctStatements.Count; j++)
            {
                // Conjunct Statement containing a single conditional statement
                var oldConjunctStatement = oldDisjunctStatement.ConjunctStatements[j];
                
                // If one of the params in this conditional statement doesn't exist
                // All data is stored and accessed as a Parameter, so checking to make sure the variable exists is straight forward
                
                try
                {
                    // If the parameter does not exist, we skip this Conditional Statement (continue)
                    if (!ParseVariableForExpression(data, oldConjunctStatement.Variable)) continue;
                }
                catch (Exception) 
                {
                    // If the parameter does not exist, we skip this Conditional Statement (continue)
                    continue;
                }
                
                // If the operator of the conditional statement is one of the supported operators
                if (!ConditionalStatementOperator.SupportedOperators.All(x => x.Value != oldConjunctStatement.Operator.Value))
                {
                    try
                    {
                        // If the compare variable does not exist, we skip this Conditional Statement (continue)
                        if (!ParseVariableForExpression(data, oldConjunctStatement.CompareValue)) continue;
                    }
                    catch (Exception) { }

                    // If all checks pass, we add this conjunct (conditional) statement to the list
                    newConjunctStatements.Add(new ConjunctStatement(oldConjunctStatement.Variable, oldConjunctStatement.Operator, oldConjunctStatement.CompareValue));
                }
            }

            // If there are any conjunct statements present after the above validation and cleaning
            if (newConjunctStatements.Any())
            {
                // Create a new disjunct statement (denoting OR logic)
                var newStatement = new DisjunctStatement();
                // Add all the (now cleaned-up) conjunct (AND logic) statements
                newStatement.ConjunctStatements.AddRange(newConjunctStatements);
                // Push the new disjunct statement to the list of disjunct statements
                newDisjunctStatements.Add(newStatement);
            }
        }
        
        // Create a new, overall CleanConditionalExpression object
        var cleanedExpression = new ConditionalExpression();
        
        // Check any disjunct statements exist post cleanup
        if (newDisjunctStatements.Any())
        {
            cleanedExpression.DisjunctStatements.AddRange(newDisjunctStatements);
        }

        value = cleanedExpression.ToString();
        return value;
    }
    
    /// <summary>
    /// Parses a variable reference in a conditional expression
    /// </summary>
    private static bool ParseVariableForExpression(VersionData data, string variable)
    {
        var parsed = AddressData.ParseJsonValue(variable, out var dataType);

        // Check, if this is a regular parameter
        if (dataType == AddressDataType.Parameter) {
            // If regular parameter does not exist
            var address = (int)parsed[0];
            if (data.Parameters.All(x => x.Id != address)) return false;
            // Check if its type is either Int or Float (can't have a bit set or a string be more/less than)
                
            // Get the Parameter
            var targetParam = data.Parameters.First(x => x.Id == address);

            // If parameter is an INT or FLOAT, then its' OK to be in a conditional statement with greater/less than
            if ((targetParam.Type is ParameterType.Int or ParameterType.Float) == false) return false;
        } else if (dataType == AddressDataType.Event) {
            // If regular parameter does not exist
            var eventId = (int)parsed[0];
            var eventProp = (int)parsed[1]; 
            if (data.Parameters.All(x => x.Id != eventId)) return false;
                
            // Get the Parameter
            // If parameter is EVENT, then its' OK to be in a conditional statement with greater/less than
            var targetEventParam = data.Parameters.First(x => x.Id == eventId);
            if (targetEventParam.Type is not ParameterType.Event) return false;

            // Get the Event
            // If the event does not exist
            if (data.Events.All(x => x.Key != targetEventParam.Key)) return false;
            var targetEvent = data.Events.First(x => x.Key == targetEventParam.Key);
            
            // If the event property does not exist
            if (targetEvent.Properties.All(x => x.Id != eventProp)) return false;
                
            // Get the Property
            var targetProperty = targetEvent.Properties.First(x => x.Id == eventProp);

            // If parameter is an INT or FLOAT, then its' OK to be in a conditional statement with greater/less than
            if ((targetProperty.Type is ParameterType.Int or ParameterType.Float) == false) return false;
        } else return false;

        return true;
    }
}
