/*
 * Evaluates an arithmetic expression given as ConverterParameter over bound values, for single and
 * multi bindings. The values fill x, y and z in order, the expression is split into tokens,
 * variables are replaced by their numbers as text, a shunting-yard pass reorders the tokens into
 * postfix, and a stack evaluates the result. Any exception along the way is caught in Convert and
 * becomes DependencyProperty.UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace EVTEVO.UniViewer.UI.Converters
{
    /// <summary>
    /// Usage: &lt;Binding Path="Value" ConverterParameter="x*4" Converter="{StaticResource MathConverter}"&gt;
    /// </summary>
    public class MathConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// A single binding value is wrapped so that it becomes x.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert(new[] { value }, targetType, parameter, culture);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Cast<double> unboxes, so only values that are already doubles pass; a boxed int
                // throws InvalidCastException, and a null parameter throws on ToString, both
                // ending in UnsetValue.
                IList<double> variables = values.Cast<double>().ToList();
                string expression = parameter.ToString();
                return Parse(variables, expression);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }

        }


        /// <summary>
        /// Position in this array is the value index: x takes values[0], y values[1], z values[2].
        /// </summary>
        static readonly char[] AllowedVariables = { 'x', 'y', 'z' };
        static readonly char[] AllowedOperators = { '+', '-', '*', '/', '(', ')' };

        static double Parse(IList<double> variables, string expression)
        {
            IList<string> tokens = SplitExpression(expression);
            SubstituteVariables(tokens, variables);
            IList<string> converted = ConvertToPostfix(tokens);
            return EvaluatePostfix(converted);
        }

        /// <summary>
        /// Digits and dots build one number token, and each other non-space character becomes its
        /// own token; "(x + 1.5)*2" splits into (, x, +, 1.5, ), *, 2.
        /// </summary>
        static IList<string> SplitExpression(string expression)
        {
            var result = new List<string>();
            var temp = new List<char>();
            foreach (char c in expression)
            {
                if (char.IsDigit(c) || c == '.')
                {
                    temp.Add(c);
                }
                else if (!char.IsWhiteSpace(c))
                {
                    if (!AllowedVariables.Contains(c) && !AllowedOperators.Contains(c))
                    {
                        throw new ArgumentException($"Expression string contains illegal character {c}", nameof(expression));
                    }

                    if (temp.Any())
                    {
                        result.Add(string.Concat(temp));
                        temp.Clear();
                    }

                    result.Add(c.ToString());
                }
            }

            if (temp.Any())
            {
                result.Add(string.Concat(temp));
                temp.Clear();
            }

            return result;
        }

        static void SubstituteVariables(IList<string> expression, IList<double> values)
        {
            // More than three values throws here; a variable with no value, such as y when only
            // one value is bound, fails on the list index instead.
            if (values.Count > AllowedVariables.Length)
            {
                throw new ArgumentException($"{values.Count} values were passed but we only support {AllowedVariables.Length}.", nameof(values));
            }
            for (var i = 0; i < expression.Count; i++)
            {
                var s = expression[i];
                if (s.Length == 1)
                {
                    char c = s[0];
                    if (AllowedVariables.Contains(c))
                    {
                        var index = Array.IndexOf(AllowedVariables, c);
                        // Numbers are written back as text with the invariant culture, so parsing
                        // later relies on the same culture round-trip.
                        expression[i] = values[index].ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>
        /// Consumes the token list from the front. Popping operators of equal or higher precedence
        /// makes them left-associative: with x = 5, "x-2-1" becomes 5 2 - 1 - and evaluates to 2,
        /// not 4.
        /// </summary>
        static IList<string> ConvertToPostfix(IList<string> expression)
        {
            var queue = new Queue<string>();
            var stack = new Stack<string>();

            while (expression.Count > 0)
            {
                var val = expression.First();
                expression.RemoveAt(0);

                if (IsNumber(val))
                {
                    queue.Enqueue(val);
                }
                else if (IsOperator(val))
                {
                    while (stack.Any() && !IsLeftBracket(stack.Peek()) && GetPrecidence(stack.Peek()) >= GetPrecidence(val))
                    {
                        queue.Enqueue(stack.Pop());
                    }
                    stack.Push(val);
                }
                else if (IsLeftBracket(val))
                {
                    stack.Push(val);
                }
                else if (IsRightBracket(val))
                {
                    // A ')' without a matching '(' empties the stack, and Peek then throws.
                    while (!IsLeftBracket(stack.Peek()))
                    {
                        queue.Enqueue(stack.Pop());
                    }
                    stack.Pop();
                }
            }

            // Remaining operators come out last pushed first: "2+3*4" leaves + then * stacked and
            // yields 2 3 4 * +, which is 14.
            while (stack.Any())
            {
                queue.Enqueue(stack.Pop());
            }

            return queue.ToList();
        }

        /// <summary>
        /// Intermediate results stay on the stack as invariant-culture strings; an operator with
        /// fewer than two operands below it makes Pop throw.
        /// </summary>
        static double EvaluatePostfix(IEnumerable<string> expression)
        {
            var stack = new Stack<string>();
            foreach (var val in expression)
            {
                if (IsNumber(val))
                {
                    stack.Push(val);
                }
                else
                {
                    var operand1 = stack.Pop();
                    var operand2 = stack.Pop();
                    var result = Evaluate(operand1, operand2, val);
                    stack.Push(result);
                }
            }

            return double.Parse(stack.Pop(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first pop is the right operand, so num2 is on the left: for 10 4 -, operand1 is 4,
        /// operand2 is 10, giving 6.
        /// </summary>
        static string Evaluate(string operand1, string operand2, string token)
        {
            double num1 = double.Parse(operand1, CultureInfo.InvariantCulture);
            double num2 = double.Parse(operand2, CultureInfo.InvariantCulture);
            char op = token.First();

            switch (op)
            {
                case '+':
                    return (num2 + num1).ToString(CultureInfo.InvariantCulture);
                case '-':
                    return (num2 - num1).ToString(CultureInfo.InvariantCulture);
                case '*':
                    return (num2 * num1).ToString(CultureInfo.InvariantCulture);
                case '/':
                    return (num2 / num1).ToString(CultureInfo.InvariantCulture);
                default:
                    throw new ArgumentException(token + " not a valid operator.", nameof(token));
            }
        }

        static bool IsOperator(string val)
        {
            char c = val.First();
            return AllowedOperators.Contains(c) && c != '(' && c != ')';
        }

        /// <summary>
        /// A substituted negative value such as -3 stays one token and passes this check, so it is
        /// treated as a number, not as an operator.
        /// </summary>
        static bool IsNumber(string val) => double.TryParse(val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _);
        static bool IsLeftBracket(string val) => val.First() == '(';
        static bool IsRightBracket(string val) => val.First() == ')';

        /// <summary>
        /// Brackets never reach here, because ConvertToPostfix checks for '(' before comparing
        /// precedence and never pushes ')'.
        /// </summary>
        static int GetPrecidence(string val)
        {
            var op = val.First();
            switch (op)
            {
                case '+':
                case '-':
                    return 1;
                case '*':
                case '/':
                    return 2;
                default:
                    throw new ArgumentException($"{op} is not a valid operator.", nameof(val));
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
