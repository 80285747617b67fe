// Stand-in for the back-office host's background-task API (Brarovo.BackApi.Core.BackgroundTask): the
// context a background task (a save, a server call) runs in.
namespace Brarovo.BackApi.Core.BackgroundTask
{
    public interface IBackgroundTaskContext
    {
        /// <summary>The user may no longer cancel the task from the screen.</summary>
        void DisableUiCancellation();
    }
}
