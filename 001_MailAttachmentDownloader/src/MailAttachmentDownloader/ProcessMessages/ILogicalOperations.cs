/*
 * Declares logical combinators an operand exposes, each returning a new operand.
 */
namespace MailAttachmentDownloader.ProcessMessages {
    public interface ILogicalOperations {
        IOperand OR(IOperand rhs);
        IOperand AND(IOperand rhs);
        IOperand NOT(IOperand rhs);
    }
}
