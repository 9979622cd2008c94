/*
 * Callback signatures for trace text and for warnings paired with response text.
 */
namespace Pop3Tools {
    public delegate void TraceHandler(string TraceText);
    public delegate void WarningHandler(string WarningText, string Response);
}
