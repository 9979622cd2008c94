/*
 * Tags each token as an operator (value 0) or an operand (value 1).
 */
namespace MailAttachmentDownloader.ProcessMessages {
    public enum TokenType {
        TT_OPERATOR = 0,
        TT_OPERAND
    } ;
}
