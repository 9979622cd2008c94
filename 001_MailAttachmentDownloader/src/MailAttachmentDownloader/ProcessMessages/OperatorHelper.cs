/*
 * Classifies tokens against the Operators tables without regard to case, builds the matching
 * operator object, compares operator ranks and assembles the tokenizing regex. IsOperator,
 * CreateOperator and the regex read the same tables, but Precedence keeps its own list, so a new
 * table entry ranks 0 until it is added there too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// Recognises, ranks and creates operators.
    /// </summary>
    public class OperatorHelper
    {
        public static bool IsOperator(string szToken)
        {
            // Upper-casing lets "and" or "Or" count as logical operators; parentheses count as
            // operators here even though CreateOperator rejects them.
            string op = szToken.ToUpperInvariant();
            return op == Operators.otLeftParaen || op == Operators.otRightParen || Operators.Arithmetic.Contains(op)
                || Operators.Comparison.Contains(op) || Operators.Logical.Contains(op);
        }

        public static IOperator CreateOperator(string szOperator)
        {
            string op = szOperator.ToUpperInvariant();
            if (Operators.Arithmetic.Contains(op))
                return new ArithmeticOperator(op);
            if (Operators.Comparison.Contains(op))
                return new ComparisonOperator(op);
            if (Operators.Logical.Contains(op))
                return new LogicalOperator(op);
            // Parentheses and unknown tokens both end up at this throw.
            throw new RPN_Exception("Invalid operator: " + szOperator);
        }

        /// <summary>
        /// Binding strength: * / % over + -, over comparisons, over NOT, AND, OR.
        /// </summary>
        private static int Precedence(string szOperator)
        {
            switch (szOperator.ToUpperInvariant())
            {
                case "*": case "/": case "%": return 6;
                case "+": case "-": return 5;
                case "<": case "<=": case ">": case ">=": case "=": case "!=": return 4;
                case "NOT": return 3;
                case "AND": return 2;
                case "OR": return 1;
            }
            // Parentheses and any unknown text rank 0, below every operator.
            return 0;
        }

        public static bool IsHigherPrecOperator(string szOp1, string szOp2)
        {
            // IsHigherPrecOperator("*", "+") compares 6 with 5 and is true; "AND" against "or"
            // compares 2 with 1, because case is ignored.
            return Precedence(szOp1) > Precedence(szOp2);
        }

        public static bool IsLowerPrecOperator(string szOp1, string szOp2)
        {
            return Precedence(szOp1) < Precedence(szOp2);
        }

        public static bool IsEqualPrecOperator(string szOp1, string szOp2)
        {
            return Precedence(szOp1) == Precedence(szOp2);
        }

        /// <summary>
        /// A pattern whose one group captures each operator, so Regex.Split keeps them as tokens.
        /// </summary>
        public static string GetOperatorsRegEx(ExpressionType exType)
        {
            // Parentheses are always in the pattern, whatever flags are set; each flag that passes
            // the bitwise AND adds its whole table, so a combined value adds several tables.
            var ops = new List<string> { @"\(", @"\)" };
            if ((exType & ExpressionType.ET_ARITHMETIC) != 0)
                ops.AddRange(Operators.Arithmetic.Select(Regex.Escape));
            if ((exType & ExpressionType.ET_COMPARISON) != 0)
                ops.AddRange(Operators.Comparison.Select(Regex.Escape));
            if ((exType & ExpressionType.ET_LOGICAL) != 0)
                ops.AddRange(Operators.Logical.Select(op => @"\b" + op + @"\b"));
            return "(" + string.Join("|", ops) + ")";
        }
    }
}
