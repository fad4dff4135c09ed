/*
 * A named, checkable stage that saves and reinitializes its state.
 */
namespace Configurator.TabPermissions
{
    public interface IStage
    {
        string Name { get; }

        bool IsStageChecked { get; set; }

        void SaveChanges();

        void Reinitialize();
    }
}
