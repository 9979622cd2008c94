/*
 * Evaluates a binary arithmetic operator for the postfix evaluator. It maps the operator text (+,
 * -, *, /, %) to the matching IArithmeticOperations method on the left operand, which computes and
 * returns the result operand.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    public class ArithmeticOperator : Operator
    {
        public ArithmeticOperator( char cOperator ) : base( cOperator ) { }
        public ArithmeticOperator( string szOperator ) : base( szOperator ) { }

        public override IOperand Eval( IOperand lhs, IOperand rhs )
        {
            // Only the left operand's type is checked here. Whether the right operand is
            // compatible is left to the left operand's implementation.
            if( lhs is IArithmeticOperations == false )
                throw new RPN_Exception( "Left hand operand does not support arithmetic operations" );

            switch( m_szOperator )
            {
                case "+":
                    return (lhs as IArithmeticOperations).Plus( rhs );

                case "-":
                    return (lhs as IArithmeticOperations).Minus( rhs );

                case "*":
                    return (lhs as IArithmeticOperations).Multiply( rhs );

                case "/":
                    return (lhs as IArithmeticOperations).Divide( rhs );

                case "%":
                    return (lhs as IArithmeticOperations).Modulo( rhs );
            }

            // The match is exact, so any other text, including surrounding spaces, ends here.
            throw new RPN_Exception( "Illegal Operator: " + m_szOperator );
        }
    }
}
