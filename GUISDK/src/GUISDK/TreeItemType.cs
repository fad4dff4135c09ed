namespace GUISDK
{
    /// <summary>What a node of a tree stands for. Item is a channel under the name that older trees use.</summary>
    public enum TreeItemType
    {
        None = 0,
        Object,
        Channel,
        Item = Channel,
        Camera,
        CameraChannel,
        Profile,
        GardalorDomainUser,
        Bkvk,
        Bkzk,
        Nunit
    }
}
