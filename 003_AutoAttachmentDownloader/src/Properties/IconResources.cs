/*
 * Answers every icon request with a new blank 16 by 16 bitmap from Resources.Placeholder, made
 * again on each call or property read, so a caller that keeps one owns it and may dispose it.
 */
using System.Drawing;

/// <summary>
/// The icons the windows show; blank placeholders.
/// </summary>
public static class IconResources
{
    public static Bitmap Information_16xLG { get { return AutoAttachmentDownloader.Properties.Resources.Placeholder(); } }

    public static Bitmap GetImageEmail() { return AutoAttachmentDownloader.Properties.Resources.Placeholder(); }

    public static Bitmap GetImageEmailWithFile() { return AutoAttachmentDownloader.Properties.Resources.Placeholder(); }

    public static Bitmap GetImageInfo() { return AutoAttachmentDownloader.Properties.Resources.Placeholder(); }

    public static Bitmap ld() { return AutoAttachmentDownloader.Properties.Resources.Placeholder(); }
}
