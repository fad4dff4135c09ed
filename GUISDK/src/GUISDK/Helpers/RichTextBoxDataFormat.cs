namespace GUISDK.Helpers
{
    /// <summary>What a help view's rich text source holds: an RTF stream or a ready paragraph.</summary>
    public enum RichTextBoxDataFormat
    {
        Rtf,
        Paragraph
    }
}
