namespace GUISDK
{
    /// <summary>What a tree node stands for (TreeViewModel.ModelContent): the base of the editors' node contents.</summary>
    public class TreeViewModelContent
    {
    }
}
