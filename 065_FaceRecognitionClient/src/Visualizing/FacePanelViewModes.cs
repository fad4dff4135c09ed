namespace FaceRecognition.Client.Visualizing
{
    /// <summary>
    /// What the live face panel shows: nothing, the faces, or the faces with their information.
    /// </summary>
    internal enum FacePanelViewModes
    {
        ShowNone,
        ShowAll,
        ShowAdditionalInfo,
    }
}
