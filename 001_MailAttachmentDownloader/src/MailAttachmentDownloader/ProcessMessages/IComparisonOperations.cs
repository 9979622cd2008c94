/*
 * Comparison operators with the implementing object as the left side; each takes the right operand
 * and returns an IOperand rather than a bool.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    public interface IComparisonOperations
    {
        IOperand EqualTo(IOperand rhs);
        IOperand NotEqualTo(IOperand rhs);
        IOperand LessThan(IOperand rhs);
        IOperand LessThanOrEqualTo(IOperand rhs);
        IOperand GreaterThan(IOperand rhs);
        IOperand GreaterThanOrEqualTo(IOperand rhs);
    }
}
