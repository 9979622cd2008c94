using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class BoolOperand : Operand, ILogicalOperations
    {
        public BoolOperand( string szVarName, object varValue ) : base( szVarName, varValue ) { }
        public BoolOperand( string szVarName ) : base( szVarName ) { }

        /// <summary>
        /// ToString() - Retrieve the contents of the operand
        /// </summary>
        /// <returns>The value of the operand</returns>
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// ExtractAndSetValue( string szValue ) - 
        /// The PostFixConverter uses this method to set the Operand
        /// to the value specified.
        /// </summary>
        /// <param name="szValue">The value of the operand</param>
        public override void ExtractAndSetValue( string szValue, bool bFormula )
        {
            bool  bValue = false;

            if( !bFormula && bool.TryParse( szValue, out bValue ) == false )
                throw new Exception( "Unable to convert " + szValue + " to a boolean value" );

            m_VarValue = bValue;
        }

        /// <summary>
        /// AND( className ) - If both operands are true, result is true.
        /// </summary>
        /// <param name="rhs">right hand operand</param>
        /// <returns>true if both operands are true</returns>
        public IOperand AND( IOperand rhs )
        {
            if ( rhs is BoolOperand == false )
                throw new RPN_Exception( "Left hand operand is not a BoolOperand; invalid argument." );

            return new BoolOperand( InternalOperand ) { Value = Value != null && (bool)Value == false || (bool)( rhs as Operand ).Value == false ? false : true };
        }

        /// <summary>
        /// OR( className ) - Return true if either operand is true
        /// </summary>
        /// <param name="rhs">right hand operand</param>
        /// <returns>true if either operand is true</returns>
        public IOperand OR( IOperand rhs )
        {
            if ( rhs is BoolOperand == false )
                throw new RPN_Exception( "Left hand operand is not a BoolOperand; invalid argument." );

            return new BoolOperand( InternalOperand ) { Value = ( Value == null || (bool)Value == false ) && (bool)( rhs as Operand ).Value == false ? false : true };
        }

        /// <summary>
        /// NOT( className ) - Return true if the right hand operand is false
        /// </summary>
        /// <param name="rhs">right hand operand</param>
        /// <returns>true if the right hand operand is false</returns>
        public IOperand NOT( IOperand rhs )
        {
            if ( rhs is BoolOperand == false )
                throw new RPN_Exception( "Left hand operand is not a BoolOperand; invalid argument." );

            return new BoolOperand( InternalOperand ) { Value = Value == null || (bool)Value == false || (bool)( rhs as Operand ).Value == true ? false : true };
        }
    }
}
