/*
 * Holds one conversion's settings for DocConversionAction: ConvertFromType is compared with the
 * bracketed type keys (or ALL_KEY), ConvertToType becomes the output extension, SaveFilenameFormat
 * names the result and RunRules reruns all rules on it. Instances also serve as keys of
 * tState.m_convertedFilesForPrintAction.
 */
using System;

namespace MailAttachmentDownloader.BaseTools.Rules.Actions
{
    [Serializable]
    public class ConversionDetail
    {

        public ConversionDetail()
        {
        }

        public string ConvertFromType { get; set; }
        public string ConvertToType { get; set; }

        public bool RunRules { get; set; }

        public string SaveFilenameFormat { get; set; }

        public SecurityInfo Security { get; set; }

        public int ImageResolution { get; set; }
        public int ImageQuality { get; set; }

        public bool AutofitRowsColumns { get; set; }
        public bool FitToPage { get; set; }

        public string ImageCompression { get; set; }
        public bool Margins { get; set; }
        public bool EmailSkipAttachments { get; set; }
        public bool EmailSkipHeader { get; set; }

    }
}
