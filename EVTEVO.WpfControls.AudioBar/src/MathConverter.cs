/*
 * Evaluates an arithmetic expression passed as ConverterParameter. In the expression, x, y and z
 * stand for the first, second and third bound values. Parse tokenises the text and substitutes the
 * variables with invariant-culture number strings. It then reorders the tokens to postfix with the
 * shunting-yard method and evaluates them on a stack of strings. The single-value path wraps its
 * value in a one-element array. Any exception along the way is caught, and UnsetValue is returned;
 * causes include a non-double value, an illegal character, too many values or a malformed
 * expression. A successful result is a boxed double, whatever the target type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.WpfControls.AudioBar
{
    public class MathConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Array position maps to value position: x reads values[0], y values[1] and z values[2].
        /// </summary>
        private static readonly char[] AllowedVariables = new char[] { 'x', 'y', 'z' };
        /// <summary>
        /// Brackets are listed so that the tokeniser accepts them, but IsOperator excludes them.
        /// </summary>
        private static readonly char[] AllowedOperators = new char[] { '+', '-', '*', '/', '(', ')' };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Cast<double> unboxes, so a boxed int or a string throws InvalidCastException
                // here, and the result is UnsetValue.
                var variables = values.Cast<double>().ToList();

                // A null parameter throws here and is caught below.
                string expression = parameter.ToString();

                return Parse(variables, expression);
            }
            catch
            {
                // Fall back to default handling.
                return DependencyProperty.UnsetValue;
            }
        }

        private static double Parse(IList<double> variables, string expression)
        {
            var tokens = SplitExpression(expression);

            SubstituteVariables(tokens, variables);
            var postfix = ConvertToPostfix(tokens);
            return EvaluatePostfix(postfix);
        }

        /// <summary>
        /// Digits and dots accumulate into one number token. Every other allowed character ends
        /// that number and becomes a token of its own. For example, "(x+1.5)*2" gives "(", "x",
        /// "+", "1.5", ")", "*", "2".
        /// </summary>
        private static IList<string> SplitExpression(string expression)
        {
            var tokens = new List<string>();
            var currentToken = new List<char>();

            foreach (char c in expression)
            {
                if (char.IsDigit(c) || c == '.')
                {
                    currentToken.Add(c);
                }
                else if (char.IsWhiteSpace(c))
                {
                    // Ignore whitespace
                    continue;
                }
                else
                {
                    // Letters other than x, y and z, and any other symbol, throw
                    // ArgumentException, which Convert turns into UnsetValue.
                    if (!(AllowedVariables.Contains(c) || AllowedOperators.Contains(c)))
                    {
                        throw new ArgumentException($"Expression string contains illegal character {c}", nameof(expression));
                    }

                    if (currentToken.Any())
                    {
                        tokens.Add(string.Concat(currentToken));
                        currentToken.Clear();
                    }

                    tokens.Add(c.ToString());
                }
            }

            // Flushes a number that ends the expression, such as the "2" in "x*2".
            if (currentToken.Any())
            {
                tokens.Add(string.Concat(currentToken));
                currentToken.Clear();
            }

            return tokens;
        }

        /// <summary>
        /// Replaces the tokens in place. With values [4], "x*2" becomes "4", "*", "2". Referencing
        /// y without a second value throws when values[1] is read.
        /// </summary>
        private static void SubstituteVariables(IList<string> expression, IList<double> values)
        {
            if (values.Count > AllowedVariables.Length)
            {
                throw new ArgumentException($"{values.Count} values were passed but we only support {AllowedVariables.Length}.", nameof(values));
            }

            for (int i = 0; i < expression.Count; i++)
            {
                // Only one-character tokens can be variables. The tokeniser never yields empty
                // tokens, so indexing [0] is in range.
                if (expression[i].Length <= 1)
                {
                    char c = expression[i][0];
                    if (AllowedVariables.Contains(c))
                    {
                        int index = Array.IndexOf(AllowedVariables, c);
                        // The value is formatted and later parsed with the invariant culture, so the
                        // two steps agree on the decimal separator.
                        expression[i] = values[index].ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Converts an infix expression to postfix by way of the shunting yard algorithm.
        /// </summary>
        private static IList<string> ConvertToPostfix(IList<string> expression)
        {
            // Consumes the list it is given by removing tokens from the front. For example,
            // "2+3*4" yields "2 3 4 * +".
            var result = new Queue<string>();
            var operators = new Stack<string>();

            while (expression.Count > 0)
            {
                string token = expression.First();
                expression.RemoveAt(0);

                // Variables are already numbers at this point, so only numbers, operators and
                // brackets arrive.
                if (IsNumber(token))
                {
                    result.Enqueue(token);
                }
                else if (IsOperator(token))
                {
                    // Operator
                    while (operators.Any() && (!IsLeftBracket(operators.Peek()) && GetPrecidence(operators.Peek()) >= GetPrecidence(token)))
                    {
                        // Pops stacked operators of equal or higher precedence, stopping at a left
                        // bracket, before the new operator is pushed. This makes equal precedence
                        // left-associative: "8-2-1" becomes "8 2 - 1 -", which is 5.
                        result.Enqueue(operators.Pop());
                    }

                    operators.Push(token);
                }
                else if (IsLeftBracket(token))
                {
                    operators.Push(token);
                }
                else if (IsRightBracket(token))
                {
                    // Moves operators out until the matching "(" is reached. A ")" with no partner
                    // makes Peek throw on the empty stack, and Convert catches that.
                    while (!IsLeftBracket(operators.Peek()))
                    {
                        result.Enqueue(operators.Pop());
                    }
                    // Discards the "(" itself, because brackets never appear in postfix.
                    operators.Pop();
                }
            }

            // Any operators still stacked are appended in pop order.
            while (operators.Any())
            {
                result.Enqueue(operators.Pop());
            }

            return result.ToList();
        }

        private static double EvaluatePostfix(IEnumerable<string> expression)
        {
            // Operands travel as invariant-culture strings, and each intermediate result is
            // formatted back to a string.
            var stack = new Stack<string>();
            foreach (var token in expression)
            {
                if (IsNumber(token))
                {
                    stack.Push(token);
                }
                else
                {
                    // The first pop is the right-hand operand. For "8 2 -", operand1 is "2" and
                    // operand2 is "8", and Evaluate returns 8 − 2 = 6. Too few operands make Pop
                    // throw.
                    var operand1 = stack.Pop();
                    var operand2 = stack.Pop();
                    var result = Evaluate(operand1, operand2, token);
                    stack.Push(result);
                }
            }
            return double.Parse(stack.Pop(), CultureInfo.InvariantCulture);
        }

        private static string Evaluate(string operand1, string operand2, string token)
        {
            var a = double.Parse(operand1, CultureInfo.InvariantCulture);
            var b = double.Parse(operand2, CultureInfo.InvariantCulture);
            switch(token.First())
            {
                case '+': return (b + a).ToString(CultureInfo.InvariantCulture);
                case '-': return (b - a).ToString(CultureInfo.InvariantCulture);
                case '*': return (b * a).ToString(CultureInfo.InvariantCulture);
                // Division by zero yields an infinity or NaN, not an exception.
                case '/': return (b / a).ToString(CultureInfo.InvariantCulture);
            }
            throw new ArgumentException($"{token} not a valid operator.", nameof(token));
        }

        private static bool IsOperator(string val)
        {
            char c = val.First();
            return AllowedOperators.Contains(c) && c != '(' && c != ')';
        }

        /// <summary>
        /// Uses the invariant culture, so "1.5" is a number regardless of the user's locale.
        /// </summary>
        private static bool IsNumber(string val)
        {
            return double.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double _);
        }

        private static bool IsLeftBracket(string val)
        {
            return val.First() == '(';
        }

        private static bool IsRightBracket(string val)
        {
            return val.First() == ')';
        }


        /// <summary>
        /// "*" and "/" bind tighter than "+" and "-". Brackets never reach this method, because the
        /// caller checks for "(" first and never pushes ")".
        /// </summary>
        private static int GetPrecidence(string val)
        {
            char c = val.First();
            switch(c)
            {
                case '+':
                case '-':
                    return 1;

                case '*':
                case '/':
                    return 2;
            }
            throw new ArgumentException($"{c} is not a valid operator.", nameof(val));
        }

        /// <summary>
        /// Both ConvertBack overloads support one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
