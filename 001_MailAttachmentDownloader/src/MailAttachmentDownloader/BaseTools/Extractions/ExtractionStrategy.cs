/*
 * Sets how far an extracted value runs: to line end, to message end, by words, or by character
 * count.
 */
namespace MailAttachmentDownloader.BaseTools.Extractions
{
    public enum ExtractionStrategy
    {
        END_OF_LINE,
        END_OF_MESSAGE,
        ANY_WORDS,
        NUM_CHARACTERS
    }
}
