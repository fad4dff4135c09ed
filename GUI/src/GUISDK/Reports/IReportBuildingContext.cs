using System;

namespace GUISDK.Reports
{
    /// <summary>What a report building in the background can ask of the report window.</summary>
    public interface IReportBuildingContext
    {
        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        void InvokeUiSync(Action action);

        /// <summary>Ends the building with an OperationCanceledException once the user cancelled it.</summary>
        void ThrowIfCancellationRequested();
    }
}
