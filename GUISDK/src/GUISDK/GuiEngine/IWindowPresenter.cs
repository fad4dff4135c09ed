namespace GUISDK.GuiEngine
{
    /// <summary>Shows a view model in a window of its own, with OK and Cancel buttons as the options ask.</summary>
    public interface IWindowPresenter
    {
        void ShowOkCancel(ViewModelWithOkCancelOptions viewModel, WindowPresenterOptions options);
    }
}
