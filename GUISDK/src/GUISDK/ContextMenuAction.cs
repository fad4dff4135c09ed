namespace GUISDK
{
    /// <summary>The commands of the trees' and lists' context menus.</summary>
    public enum ContextMenuAction
    {
        Edit,
        Delete,
        Rename,
        Copy,
        Cut,
        Paste,
        Save,
        MoveUp,
        MoveDown,
        AddChannel,
        AddObject,
        AddUser,
        AddDefaultPlan,
        AddCopyBinding,
        AttachChannel,
        Detach,
        DetachChannel,
        DeleteChannelOrServerBinding,
        EditChannelSettings,
        EditAttachmentAddresses,
        EnableSecChannel,
        DisableSecChannel,
        ExpandTreeItemChildren,
        CollapseTreeItemChildren,
        GoToArchive,
        MakeMainServer,
        SetMainServer,
        UnbindServer,
        SaveConfiguratorSettings,
        PasteConfiguratorSettings,
        /// <summary>The menus name Delete so too (a menu item of one name is handled under the other).</summary>
        Remove = Delete,
        /// <summary>The renaming that the lists start with Edit.</summary>
        ChangeName = Edit
    }
}
