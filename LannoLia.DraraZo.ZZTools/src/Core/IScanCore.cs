/*
 * Contract for the scan engine that the scanning workers share. Three task queues, Chief, Sw and
 * Face, each have a pause token source, a cancellation token source and a task factory, and Chief
 * has a second factory. Work enters through AddTaskToScanCore with a CorePriority, and the load
 * members select and hold the current LoadPerformance.
 */
using System.Threading;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.TaskPause;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.ZZTools.Core
{
    /// <summary>
    /// The scan engine: prioritised task queues for the import, system-watcher and face work, with pause, stop and load control.
    /// </summary>
    public interface IScanCore
    {
        bool IsChiefCoreWork { get; set; }
        bool IsSwCoreWork { get; set; }
        bool IsSystemWatcher { get; set; }
        bool IsFaceCoreWork { get; set; }
        PauseTokenSource PauseChiefTokenSource { get; set; }
        CancellationTokenSource CancelChiefTokenSource { get; set; }
        TaskFactory FactoryChief { get; set; }
        TaskFactory FactoryChiefAssist { get; set; }
        PauseTokenSource PauseSwTokenSource { get; set; }
        CancellationTokenSource CancelSwTokenSource { get; set; }
        TaskFactory FactorySw { get; set; }
        PauseTokenSource PauseFaceTokenSource { get; set; }
        CancellationTokenSource CancelFaceTokenSource { get; set; }
        TaskFactory FactoryFace { get; set; }
        LoadPerformance CurentLoadPerformance { get; set; }
        bool LoadHard { get; set; }
        bool LoadCPU { get; set; }
        bool IsImportingNow { get; set; }
        bool IsImportingFacebookNow { get; set; }
        bool IsImportingInstagramNow { get; set; }
        bool IsImportingFlickrNow { get; set; }
        /// <summary>
        /// An int, not a flag, despite its name.
        /// </summary>
        int IsPauseFaceTime { get; set; }
        bool IsCheckedForSize { get; set; }
        bool IsPause { get; set; }
        bool IsStop { get; set; }
        void StopChiefCore();
        void StartCore();
        void PauseCore(bool isPause);
        void Start();
        void Stop();
        void Pause(bool isPause);
        /// <summary>
        /// The Detective hands over tasks created but not started, so starting them is left to the
        /// scan core.
        /// </summary>
        void AddTaskToScanCore(Task task, CorePriority corePriority);
        void SelectScanPerformance(LoadPerformance loadPerformance);
        /// <summary>
        /// Two overloads, one with a LoadPerformance and one without.
        /// </summary>
        void InitCurentLoadPerformance(LoadPerformance loadPerformance);
        void InitCurentLoadPerformance();
    }
}
