/*
 * Describes one detected configuration difference: its settings category and stage, whether an
 * item was added, removed or changed, and the item's id and display name. Its properties raise
 * change notifications through the base view model, and IsEqual decides whether two entries stand
 * for the same change.
 */
using System;
using GUISDK.Helpers;

namespace Configurator.MainMenu.SettingsChange
{
    internal class ModificationInfo : BaseViewModel
    {
        public Guid Id { get; }

        public ConfigStages Stage
        {
            get => NotifyPropertyGet(() => Stage);
            set => NotifyPropertySet(() => Stage, value);
        }

        public SettingsCategory Category
        {
            get => NotifyPropertyGet(() => Category);
            set => NotifyPropertySet(() => Category, value);
        }

        public ModificationType Type
        {
            get => NotifyPropertyGet(() => Type);
            set => NotifyPropertySet(() => Type, value);
        }

        public string SourceName
        {
            get => NotifyPropertyGet(() => SourceName);
            set => NotifyPropertySet(() => SourceName, value);
        }

        public ModificationInfo(SettingsCategory category, ConfigStages stage, ModificationType type, Guid id = default(Guid), string sourceNameOfSource = null)
        {
            Category = category;
            Stage = stage;
            Type = type;
            Id = id;
            SourceName = sourceNameOfSource;
        }

        /// <summary>
        /// Stage is not part of the comparison, so two entries that differ only in stage count as
        /// equal. SourceName uses ordinal string equality, so a renamed item yields an entry that
        /// does not match its earlier one.
        /// </summary>
        public bool IsEqual(ModificationInfo anotherItem)
        {
            return Id == anotherItem.Id && Category == anotherItem.Category && Type == anotherItem.Type && SourceName == anotherItem.SourceName;
        }
    }
}
