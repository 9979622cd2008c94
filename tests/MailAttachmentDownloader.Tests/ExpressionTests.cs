/*
 * Checks the boolean expression parser behind rule conditions: operator precedence, parentheses,
 * and failure on malformed input.
 */
using System;
using MailAttachmentDownloader.ProcessMessages;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    public class ExpressionTests
    {
        // EMailRule.checkBoolean replaces each %(...) group with True/False, lower-cases the text
        // and hands it to RPNParser this way.
        private static object Evaluate(string expression)
        {
            return new RPNParser().EvaluateExpression(expression, Type.GetType("System.Boolean"), false, null);
        }

        [Fact]
        public void BooleanRuleExpressionFollowsPrecedence()
        {
            // "and" binds tighter than "or": true or (false and false) is true. Grouping the "or"
            // first gives false.
            Assert.Equal(true, Evaluate("true or false and false"));
            Assert.Equal(false, Evaluate("(true or false) and false"));
            Assert.Equal(true, Evaluate("true and not false"));
        }

        [Fact]
        public void MalformedExpressionIsRefused()
        {
            // An unclosed parenthesis must raise RPN_Exception specifically. An unknown word like
            // "maybe" only has to fail somehow.
            Assert.Throws<RPN_Exception>(() => Evaluate("(true and false"));
            Assert.ThrowsAny<Exception>(() => Evaluate("true and maybe"));
        }
    }
}
