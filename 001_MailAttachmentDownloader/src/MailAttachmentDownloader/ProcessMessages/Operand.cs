namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// This class represents the RPN operand.
    /// </summary>
    public abstract class Operand : IOperand
    {
        /// <summary>
        /// Name of an operand that holds an intermediate result.
        /// </summary>
        public const string InternalOperand = "InternalOperand";

        /// <summary>
        /// Name of this variable.
        /// </summary>
        protected string m_szVarName = string.Empty;

        /// <summary>
        /// Value of this variable.
        /// </summary>
        protected object m_VarValue;

        /// <summary>
        /// This method is used to Extract the value from a string
        /// and sets the value based on what it finds (See derived classes
        /// LongOperand, BoolOperand etc.)
        /// </summary>
        public abstract void ExtractAndSetValue(string szValue,
                                                    bool bFormula);

        /// <summary>
        /// Constructor.
        /// </summary>
        public Operand(string szVarName, object varValue)
        {
            // Value is stored untyped; derived classes decide how to read it.
            m_szVarName = szVarName;
            m_VarValue = varValue;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Operand(string szVarName)
        {
            // Value stays null until it is set or ExtractAndSetValue fills it.
            m_szVarName = szVarName;
        }

        /// <summary>
        /// this method returns the string representation of this class.
        /// </summary>
        public override string ToString()
        {
            // Returns the name, not the value, so a printed expression shows its variable names.
            return m_szVarName;
        }

        /// <summary>
        /// Name of this operand.
        /// </summary>
        public string Name
        {
            get { return m_szVarName; }
            set { m_szVarName = value; }
        }

        /// <summary>
        /// Value of this operand.
        /// </summary>
        public object Value
        {
            get { return m_VarValue; }
            set { m_VarValue = value; }
        }
    }
}
