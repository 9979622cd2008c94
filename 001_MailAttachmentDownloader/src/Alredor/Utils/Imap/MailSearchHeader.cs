/*
 * Slot numbers used as indexes; no member has the value 3, so the numbers are not contiguous.
 */
namespace Alredor.Utils.Imap
{
    /// <summary>
    /// Slots of AdvancedSearchSettings.MailSearchHeaderSettings.
    /// </summary>
    public enum MailSearchHeader
    {
        FROM_ADDR = 0,
        TO_ADDR = 1,
        CC_ADDR = 2,
        SUBJECT_TEXT = 4,
        BODY_TEXT = 5,
        START_DATE = 6,
        END_DATE = 7
    }
}
