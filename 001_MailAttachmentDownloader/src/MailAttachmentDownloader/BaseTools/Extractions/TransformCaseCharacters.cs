/*
 * Scopes a case transform to all characters, the first character, or the first character of each
 * word.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum TransformCaseCharacters
    {
        ALL_CHARACTERS,
        FIRST_CHARACTER,
        FIRST_CHARACTER_OF_ALL_WORDS
    }
}
