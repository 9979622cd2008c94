/*
 * Splits an expression string into tokens for the RPN parser by running Regex.Split with an
 * operator pattern built by OperatorHelper from the chosen expression types. Regex.Split includes
 * captured text in its result, so whether the operators appear among the tokens depends on the
 * pattern having capture groups. The pieces are computed once, when the tokenizer is built, and
 * TokenEnumerator then hands them out one at a time. Empty or whitespace-only pieces can occur
 * between adjacent matches.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class Token
    {
        private string m_szValue;

        public Token(string szValue)
        {
            m_szValue = szValue;
        }

        public string Value
        {
            get { return m_szValue; }
        }
    }

    public class TokenEnumerator : IEnumerator
    {
        private Token m_Current;
        private int m_nIndex;
        private string[] m_pTokens;

        public TokenEnumerator(string[] strarrTokens)
        {
            m_pTokens = strarrTokens;
            // Called here so that enumeration starts at the first piece; Current stays null until
            // the first MoveNext.
            Reset();
        }

        public object Current
        {
            get { return m_Current; }
        }

        /// <summary>
        /// Wraps the next piece in a Token; after the last piece it returns false and Current keeps
        /// the last token.
        /// </summary>
        public bool MoveNext()
        {
            if (m_nIndex >= m_pTokens.Length)
            {
                return false;
            }

            // get the current token
            m_Current = new Token(m_pTokens[m_nIndex]);
            m_nIndex++;

            return true;
        }

        public void Reset()
        {
            m_nIndex = 0;
        }
    }

    public class Tokenizer : IEnumerable
    {
        private ExpressionType m_ExpressionType;
        private string m_szExpression;
        private string[] m_strArrTokens;
        private Regex m_Regex;

        public Tokenizer(string szExpression) :
                this(szExpression, ExpressionType.ET_ARITHMETIC | ExpressionType.ET_COMPARISON | ExpressionType.ET_LOGICAL)
        { }

        /// <summary>
        /// The pattern is matched ignoring case, so word operators split in any letter case.
        /// </summary>
        public Tokenizer(string szExpression, ExpressionType exType)
        {
            m_szExpression = szExpression;
            m_ExpressionType = exType;

            // populate the operator regular expression
            m_Regex = new Regex(OperatorHelper.GetOperatorsRegEx(m_ExpressionType), RegexOptions.IgnoreCase);

            // Split once here; every later enumeration reads the same array.
            m_strArrTokens = SplitExpression(szExpression);
        }

        #region Helper method

        /// <summary>
        /// Each call creates a new enumerator, so several foreach loops over one tokenizer do not
        /// disturb each other.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new TokenEnumerator(m_strArrTokens);
        }

        public string[] SplitExpression(string szExpression)
        {
            // Use a regular expression to split the input string
            // The Split method (of the Regex class) splits a string of characters 
            // at the positions defined by the regular expression ( m_Regex ).
            return m_Regex.Split(szExpression);
        }

        #endregion
    }
}
