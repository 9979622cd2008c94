/*
 * Evaluates a binary comparison by mapping the operator text (=, !=, <, <=, >, >=) to the matching
 * IComparisonOperations method on the left operand, which builds the result operand.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    public class ComparisonOperator : Operator
    {
        public ComparisonOperator( char cOperator ) : base( cOperator ) { }
        public ComparisonOperator( string szOperator ) : base( szOperator ) { }

        public override IOperand Eval( IOperand lhs, IOperand rhs )
        {
            // Only the left operand's type is checked; the right operand goes unchecked to the
            // comparison method.
            if( lhs is IComparisonOperations == false )
                throw new RPN_Exception( "Left hand operand does not support comparison operations" );

            // The match is exact and case-sensitive, so text such as "==" or "<>" falls through to
            // the Illegal Operator exception.
            switch( m_szOperator )
            {
                case "=":
                    return (lhs as IComparisonOperations).EqualTo( rhs );

                case "!=":
                    return (lhs as IComparisonOperations).NotEqualTo( rhs );

                case "<":
                    return (lhs as IComparisonOperations).LessThan( rhs );

                case "<=":
                    return (lhs as IComparisonOperations).LessThanOrEqualTo( rhs );

                case ">":
                    return (lhs as IComparisonOperations).GreaterThan( rhs );

                case ">=":
                    return (lhs as IComparisonOperations).GreaterThanOrEqualTo( rhs );
            }

            throw new RPN_Exception( "Illegal Operator: " + m_szOperator );
        }
     }
}
