namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// Marks an RPN operand (a variable or a value) in a postfix expression.
    /// </summary>
    public interface IOperand
    {
    }
}
