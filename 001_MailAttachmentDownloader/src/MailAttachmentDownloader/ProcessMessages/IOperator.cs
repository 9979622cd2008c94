/*
 * Declares a binary operator that evaluates two operands into one result operand.
 */
namespace MailAttachmentDownloader.ProcessMessages {
    public interface IOperator {
        IOperand Eval(IOperand lhs, IOperand rhs);
    }
}
