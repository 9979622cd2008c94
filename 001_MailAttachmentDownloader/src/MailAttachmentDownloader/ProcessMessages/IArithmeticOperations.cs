/*
 * Arithmetic on operands: the implementing object is the left side, and each method takes the
 * right side and yields an IOperand.
 */
namespace MailAttachmentDownloader.ProcessMessages
{
    public interface IArithmeticOperations
    {
        IOperand Plus(IOperand rhs);
        IOperand Minus(IOperand rhs);
        IOperand Multiply(IOperand rhs);
        IOperand Divide(IOperand rhs);
        IOperand Modulo(IOperand rhs);
    }
}
