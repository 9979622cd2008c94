/*
 * Evaluates AND, OR and NOT, matched case-insensitively, by delegating to the left operand's
 * ILogicalOperations. A null left operand is allowed when the right operand is a BoolOperand. In
 * that case AND and OR return the right operand's value unchanged, and NOT returns its negation,
 * each in a new BoolOperand.
 */
using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class LogicalOperator : Operator
    {
        public LogicalOperator( char cOperator ) : base( cOperator ) { }
        public LogicalOperator( string szOperator ) : base( szOperator ) { }

        public override IOperand Eval( IOperand lhs, IOperand rhs )
        {
            if( lhs != null && lhs is ILogicalOperations == false )
                    throw new RPN_Exception( "Left hand operand does not support logical operations: " + lhs );

            if (lhs == null && rhs is BoolOperand == false)
                throw new RPN_Exception("Right hand operand does not match: " + rhs);

            switch( m_szOperator.ToUpperInvariant() )
            {
                case "AND":
                    return lhs != null ? (lhs as ILogicalOperations).AND(rhs) : new BoolOperand(InternalOperand, (bool)((Operand)rhs).Value);

                case "OR":
                    return lhs != null ? (lhs as ILogicalOperations).OR( rhs ) : new BoolOperand(InternalOperand, (bool)((Operand)rhs).Value);

                // Example: NOT with no left operand and a right operand holding true gives a
                // BoolOperand holding false.
                case "NOT":
                    return lhs != null ? (lhs as ILogicalOperations).NOT(rhs) : new BoolOperand(InternalOperand, !(bool)((Operand)rhs).Value);
              }

            throw new RPN_Exception( "Illegal Operator: " + m_szOperator );
        }
    }
}
