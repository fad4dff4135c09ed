namespace FaceRecognition.Client.Visualizing
{
    /// <summary>
    /// The information shown beside each face of the live face panel.
    /// </summary>
    internal enum FacePanelAdditionalInfoTypes
    {
        AllInfo,
        OwnerInfo,
        TimeInfo,
        OnlyFace,
    }
}
