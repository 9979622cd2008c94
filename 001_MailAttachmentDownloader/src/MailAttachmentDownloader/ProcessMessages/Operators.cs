namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// The operator symbols the tokenizer knows, logical ones upper case.
    /// </summary>
    public class Operators
    {
        public const string otLeftParaen = "(";
        public const string otRightParen = ")";
        public static readonly string[] Arithmetic = { "+", "-", "*", "/", "%" };
        public static readonly string[] Comparison = { "<=", ">=", "!=", "=", "<", ">" };
        public static readonly string[] Logical = { "AND", "OR", "NOT" };
    }
}
