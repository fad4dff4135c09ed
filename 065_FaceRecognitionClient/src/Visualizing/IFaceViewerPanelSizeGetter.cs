namespace FaceRecognition.Client.Visualizing
{
    /// <summary>
    /// The sizes that the live face panel lays its items out in.
    /// </summary>
    internal interface IFaceViewerPanelSizeGetter
    {
        double ItemWidth { get; }

        bool ShowAdditionalInfo { get; }

        double AdditionalInfoWidth { get; }

        double OneItemHeight { get; }

        int MaxItemsCount { get; }
    }
}
