using GUISDK;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// вьюмодель дерева видов
    /// </summary>
    internal class ViewTreeViewModel : TreeViewModel
    {
        /// <summary>
        /// Конструктор ViewTreeViewModel
        /// </summary>
        public ViewTreeViewModel(NamedEditableItemVm itemContentVm, TreeItemType treeItemType) : base(treeItemType)
        {
            // Wraps an editable item so it can appear in tree and search lists while sharing the
            // same item instance.
            ItemContentVm = itemContentVm;
        }

        /// <summary>
        /// Набор данных
        /// </summary>
        public NamedEditableItemVm ItemContentVm { get; }
    }
}
