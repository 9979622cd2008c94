namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// This class represents the generic operator
    /// </summary>
    public abstract class Operator : IOperator
    {
        /// <summary>
        /// Value of this operator.
        /// </summary>
        protected string m_szOperator = string.Empty;

        protected const string InternalOperand = Operand.InternalOperand;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Operator(char cOperator)
        {
            // A one-character string, so '+' and "+" give the same Value.
            m_szOperator = new string(cOperator, 1);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Operator(string szOperator)
        {
            m_szOperator = szOperator;
        }

        /// <summary>
        /// this method returns the string representation of this class.
        /// </summary>
        public override string ToString()
        {
            // The symbol text is what appears when an expression is printed.
            return m_szOperator;
        }

        /// <summary>
        /// Value of this operator.
        /// </summary>
        public string Value
        {
            get { return m_szOperator; }
            set { m_szOperator = value; }
        }

        /// <summary>
        /// The operator's symbol.
        /// </summary>
        public string OperatorType
        {
            get { return m_szOperator; }
        }

        /// <summary>
        /// This function is called by the Evaluation class in order to Evaluate the
        /// two operands and return the result.
        /// </summary>
        public abstract IOperand Eval(IOperand lhs, IOperand rhs);
    }
}
