/*
 * Runs queued, not-yet-started Tasks on four long-lived background workers, and raises a pause
 * flag on two of them when processor or disk load stays high. Callers hand tasks to
 * AddTaskToScanCore with a priority. The three general priorities alternate between the chief and
 * chief-assist pools, and the six Sw and Face priorities go to their own pools. Each worker takes
 * high, then medium, then low work from its pool and runs one task at a time, waiting for each to
 * finish. A one-second timer counts ticks over the active profile's thresholds, sets the chief and
 * Sw pause tokens once a count reaches its limit, and lifts them through LoadOff unless the user
 * pause is on. State changes are written to numbered settings keys and several are pushed to the
 * client through the notification service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.Settings;
using LannoLia.DraraZo.Applications.Common.TaskPause;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using Environment = System.Environment;

namespace LannoLia.DraraZo.ZZTools.Core
{
    /// <summary>
    /// Shared creation policy gives one instance per MEF container, so every importer of IScanCore
    /// adds to the same pools and sees the same timer and workers.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IScanCore))]
    public class ScanCore : IScanCore
    {
        /// <summary>
        /// Used by the state setters below to push scan state and processor/disk load state to the
        /// client whenever those flags actually change.
        /// </summary>
        private readonly INotificationZZToolsService _notificationZzToolsService;
        #region variable

        /// <summary>
        /// Read and written from the worker threads, the timer callback and caller threads, hence
        /// volatile; the property setters below add persistence and notifications on top of these
        /// fields.
        /// </summary>
        private volatile bool _isChiefCoreWork;
        private volatile bool _isSwCoreWork;
        /// <summary>
        /// Loaded from settings key 3 straight into the field in the constructor, so the value read
        /// is not written back.
        /// </summary>
        private volatile bool _isSystemWatcher;
        /// <summary>
        /// Set by the face worker when it takes a task or finds its pool empty; unlike the chief
        /// and Sw flags it is neither saved nor sent to the client.
        /// </summary>
        private volatile bool _isFaceCoreWork;

        /// <summary>
        /// The chief pause token is shared by both the chief and chief-assist workers; PauseCore,
        /// LoadOff and the timer tick all set its IsPaused flag.
        /// </summary>
        private PauseTokenSource _pauseChiefTokenSource;
        private CancellationTokenSource _cancelChiefTokenSource;
        /// <summary>
        /// Both chief factories carry the token of _cancelChiefTokenSource, but the workers read
        /// only their Scheduler when starting queued tasks, so the factory token and options are
        /// not applied to those tasks.
        /// </summary>
        private TaskFactory _factoryChief;
        private TaskFactory _factoryChiefAssist;

        private PauseTokenSource _pauseSwTokenSource;
        private CancellationTokenSource _cancelSwTokenSource;
        private TaskFactory _factorySw;

        private PauseTokenSource _pauseFaceTokenSource;
        private CancellationTokenSource _cancelFaceTokenSource;
        private TaskFactory _factoryFace;

        /// <summary>
        /// Worker gate flags: each worker clears its own flag while it takes and runs one item and
        /// restores it in a finally block; each flag is read and written only by its own worker
        /// loop.
        /// </summary>
        private volatile bool _chiefCoreWork = true;
        private volatile bool _chiefCoreWorkAssist = true;

        private volatile bool _swCoreWorkAssist = true;

        private volatile bool _faceCoreWork = true;

        /// <summary>
        /// Queue locks guard the pool collections; AddTaskToScanCore takes them before pushing, the
        /// workers take them before popping, and StopChiefCore takes them before swapping in new
        /// collections.
        /// </summary>
        private object _chiefCore_Lock;
        private object _chiefCoreAssist_Lock;
        private object _swCore_Lock;
        private object _faceCore_Lock;

        /// <summary>
        /// Run locks are held while a worker starts and waits on a task; they are separate from the
        /// queue locks so producers can keep adding work while a long task runs.
        /// </summary>
        private object _lockChiefThread = new object();
        private object _lockChiefAssistThread = new object();
        private object _lockSWThread = new object();
        private object _lockFaceThread = new object();


        /// <summary>
        /// High and Medium pools are stacks, so the most recently added task runs first; Low pools
        /// are queues, so they run in arrival order. Example: pushing A then B onto ChiefCore_High
        /// runs B before A.
        /// </summary>
        private Stack<Task> ChiefCore_High;
        private Stack<Task> ChiefCore_Medium;
        private Queue<Task> ChiefCore_Low;

        private Stack<Task> ChiefCoreAssist_High;
        private Stack<Task> ChiefCoreAssist_Medium;
        private Queue<Task> ChiefCoreAssist_Low;

        private Stack<Task> SwCore_High;
        private Stack<Task> SwCore_Medium;
        private Queue<Task> SwCore_Low;

        private Stack<Task> FaceCore_High;
        private Stack<Task> FaceCore_Medium;
        private Queue<Task> FaceCore_Low;

        #region CPU and Hard
        /// <summary>
        /// Stays null if InitPerformanceCounters cannot create it, in which case every timer tick
        /// calls LoadOff and no automatic pause happens.
        /// </summary>
        private PerformanceCounter cpuCounter;
        /// <summary>
        /// MaximumValue is the percentage NextValue must exceed for a tick to count;
        /// MaximumOverloade is the count that triggers the pause; MaximumDelta is extra headroom,
        /// capping the count at Overloade plus Delta. These CPU defaults equal the Normal
        /// profile's.
        /// </summary>
        private float cpuCounterMaximumValue = 80f;
        private int cpuCounterMaximumOverloade = 5;
        private int cpuCounterMaximumDelta = 5;
        /// <summary>
        /// Tick counter that rises by one per tick above cpuCounterMaximumValue, falls by one per
        /// tick at or below it, and never goes under zero.
        /// </summary>
        private int cpuNeedOverload;

        private PerformanceCounter hardCounter;
        /// <summary>
        /// Disk defaults apply only until a profile is loaded; note the Normal profile later uses
        /// 15 ticks for both overload and delta, not the 5 given here.
        /// </summary>
        private float hardCounterMaximumValue = 100.0f;
        private int hardCounterMaximumOverloade = 5;
        private int hardCounterMaximumDelta = 5;
        private int hardNeedOverload;

        /// <summary>
        /// Holding the timer in a field keeps it referenced, so it is not collected and keeps
        /// firing for the life of this instance.
        /// </summary>
        private Timer performanceTimer;

        private volatile bool _loadHard = false;
        private volatile bool _loadCPU = false;
        /// <summary>
        /// User pause, persisted under key 12; while it is true, LoadOff leaves the pause tokens
        /// paused even after load drops.
        /// </summary>
        private volatile bool _isPause;
        private volatile bool _isStop;
        private volatile bool _isImportingNow;
        private volatile bool _isCheckedForSize;
        /// <summary>
        /// True sends the next general-priority task to the chief pool and false to the
        /// chief-assist pool; it flips after every accepted task.
        /// </summary>
        private bool _changePool;

        #endregion
        #endregion
        #region constructors
        /// <summary>
        /// MEF calls this constructor and supplies the notification service; everything the workers
        /// and timer touch is created here before they start.
        /// </summary>
        [ImportingConstructor]
        public ScanCore(INotificationZZToolsService notificationZzToolsService)
        {
            _notificationZzToolsService = notificationZzToolsService;
            // The queue locks must exist before InitializeComponent starts the worker threads,
            // which lock on them immediately.
            _chiefCore_Lock = new object();
            _chiefCoreAssist_Lock = new object();
            _swCore_Lock = new object();
            _faceCore_Lock = new object();

            ChiefCore_High = new Stack<Task>();
            ChiefCore_Medium = new Stack<Task>();
            ChiefCore_Low = new Queue<Task>();

            ChiefCoreAssist_High = new Stack<Task>();
            ChiefCoreAssist_Medium = new Stack<Task>();
            ChiefCoreAssist_Low = new Queue<Task>();

            SwCore_High = new Stack<Task>();
            SwCore_Medium = new Stack<Task>();
            SwCore_Low = new Queue<Task>();

            FaceCore_High = new Stack<Task>();
            FaceCore_Medium = new Stack<Task>();
            FaceCore_Low = new Queue<Task>();

            _pauseChiefTokenSource = new PauseTokenSource();
            _cancelChiefTokenSource = new CancellationTokenSource();

            _pauseSwTokenSource = new PauseTokenSource();
            _cancelSwTokenSource = new CancellationTokenSource();

            _pauseFaceTokenSource = new PauseTokenSource();
            _cancelFaceTokenSource = new CancellationTokenSource();

            // TaskScheduler.Current is TaskScheduler.Default when the constructor is not itself
            // running inside a task, so queued work then runs on the thread pool.
            _factoryChief = new TaskFactory(
                _cancelChiefTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.LongRunning, TaskScheduler.Current);

            _factoryChiefAssist = new TaskFactory(
                _cancelChiefTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.LongRunning, TaskScheduler.Current);

            _factorySw = new TaskFactory(
                _cancelSwTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.LongRunning, TaskScheduler.Current);

            _factoryFace = new TaskFactory(
                _cancelFaceTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.LongRunning, TaskScheduler.Current);

            // The backing fields already hold false, so these setters see no change: nothing is
            // saved under keys 9 or 10 and nothing is sent to the client.
            this.IsChiefCoreWork = false;
            this.IsSwCoreWork = false;
            // The first general-priority task therefore goes to the chief pool.
            _changePool = true;

            // Restores the user pause from key 12 and copies it to the chief token only; the Sw
            // token starts unpaused. A missing or unparsable value reads as false.
            this.IsPause = GetSettings(12);
            _pauseChiefTokenSource.IsPaused = this.IsPause;
            this.IsCheckedForSize = GetSettings(7);

            // The saved profile is applied before the timer exists, so the first tick already
            // compares against the saved thresholds.
            InitCurentLoadPerformance();

            // Creates the counters, starts the timer and launches the four workers, which begin
            // polling their pools at once.
            InitializeComponent();

            // Written to the field directly rather than through IsSystemWatcher, so the loaded
            // value is not saved back under key 3.
            _isSystemWatcher = GetSettings(3);
        }
        #endregion
        #region public property

        /// <summary>
        /// Busy state of the chief workers; set by both chief workers and by StartCore and
        /// StopChiefCore.
        /// </summary>
        public bool IsChiefCoreWork
        {
            get { return _isChiefCoreWork; }
            set
            {
                // The workers assign this on every item they take or every empty poll, so the
                // change check keeps key 9 from being saved and the client from being notified
                // unless the value really flips.
                if (_isChiefCoreWork!=value)
                {
                    _isChiefCoreWork = value;
                    SetSettings(9, value.ToString());
                    // The client gets the OR of the chief and Sw busy states. Example: chief turns
                    // false while Sw is still true, so true is sent; chief turns false with Sw
                    // false, so false is sent.
                    if (!_isChiefCoreWork)
                    {
                        if (!this.IsSwCoreWork)
                        {
                            _notificationZzToolsService.SendCoreScanStateToClient(false);
                        }
                        else
                        {
                           _notificationZzToolsService.SendCoreScanStateToClient(true);
                        }
                    }
                    else
                    {
                        _notificationZzToolsService.SendCoreScanStateToClient(true);
                    }
                    
                }
              
            }
        }

        /// <summary>
        /// Mirror of IsChiefCoreWork for the Sw worker, persisted under key 10; the value sent is
        /// again true unless both workers are idle.
        /// </summary>
        public bool IsSwCoreWork
        {
            get { return _isSwCoreWork; }
            set
            {
                if (_isSwCoreWork != value)
                {
                    _isSwCoreWork = value;
                    SetSettings(10, value.ToString());
                    if (!this.IsSwCoreWork)
                    {
                        if (!_isChiefCoreWork)
                        {
                            _notificationZzToolsService.SendCoreScanStateToClient(false);
                        }
                        else
                        {
                            _notificationZzToolsService.SendCoreScanStateToClient(true);
                        }
                    }
                    else
                    {
                        _notificationZzToolsService.SendCoreScanStateToClient(true);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other flags, this setter saves key 3 on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public bool IsSystemWatcher
        {
            get { return _isSystemWatcher; }
            set
            {
                _isSystemWatcher = value;
                SetSettings(3, value.ToString());
            }
        }

        public bool IsFaceCoreWork
        {
            get { return _isFaceCoreWork; }
            set { _isFaceCoreWork = value; }
        }

        /// <summary>
        /// The workers read these properties on each loop pass, so a replaced token source or
        /// factory takes effect on their next item.
        /// </summary>
        public PauseTokenSource PauseChiefTokenSource
        {
            get { return _pauseChiefTokenSource; }
            set { _pauseChiefTokenSource = value; }
        }

        public CancellationTokenSource CancelChiefTokenSource
        {
            get { return _cancelChiefTokenSource; }
            set { _cancelChiefTokenSource = value; }
        }

        public TaskFactory FactoryChief
        {
            get { return _factoryChief; }
            set { _factoryChief = value; }
        }

        public TaskFactory FactoryChiefAssist
        {
            get { return _factoryChiefAssist; }
            set { _factoryChiefAssist = value; }
        }

        public PauseTokenSource PauseSwTokenSource
        {
            get { return _pauseSwTokenSource; }
            set { _pauseSwTokenSource = value; }
        }

        public CancellationTokenSource CancelSwTokenSource
        {
            get { return _cancelSwTokenSource; }
            set { _cancelSwTokenSource = value; }
        }

        public TaskFactory FactorySw
        {
            get { return _factorySw; }
            set { _factorySw = value; }
        }

        public PauseTokenSource PauseFaceTokenSource
        {
            get { return _pauseFaceTokenSource; }
            set { _pauseFaceTokenSource = value; }
        }

        public CancellationTokenSource CancelFaceTokenSource
        {
            get { return _cancelFaceTokenSource; }
            set { _cancelFaceTokenSource = value; }
        }

        public TaskFactory FactoryFace
        {
            get { return _factoryFace; }
            set { _factoryFace = value; }
        }

        /// <summary>
        /// Set by SelectScanPerformance; the timer compares it with NoPause on every tick.
        /// </summary>
        public LoadPerformance CurentLoadPerformance { get; set; }

        /// <summary>
        /// Raised by the timer tick and lowered by LoadOff; on each real change it logs and sends
        /// both load flags to the client together.
        /// </summary>
        public bool LoadHard
        {
            get { return _loadHard; }
            set
            {
                if (_loadHard != value)
                {
                    _loadHard = value;
                    EventLogs.WriteLog("Hard Overloade: Pause " + value, ELS.SystemWatcher);
                    _notificationZzToolsService.SendCpuAndHddStateToClient(LoadCPU, LoadHard);
                }
            }
        }

        public bool LoadCPU
        {
            get { return _loadCPU; }
            set
            {
                if (_loadCPU != value)
                {
                    _loadCPU = value;
                    EventLogs.WriteLog("CPU Overloade: Pause " + value, ELS.SystemWatcher);
                    _notificationZzToolsService.SendCpuAndHddStateToClient(LoadCPU, LoadHard);
                }
            }
        }

        /// <summary>
        /// The field changes only when different, but key 15 is written on every assignment. While
        /// it is true, the chief and Sw workers report themselves busy even when their pools are
        /// empty.
        /// </summary>
        public bool IsImportingNow
        {
            get { return _isImportingNow; }
            set
            {
                if (_isImportingNow != value)
                { 
                    _isImportingNow = value;
                }
                SetSettings(15, value.ToString());
            }
        }

        public bool IsImportingFacebookNow { get; set; }
        public bool IsImportingInstagramNow { get; set; }
        public bool IsImportingFlickrNow { get; set; }

        /// <summary>
        /// Set by SelectScanPerformance to 60, 40 or 20 depending on the profile.
        /// </summary>
        public int IsPauseFaceTime { get; set; }

        /// <summary>
        /// Saves key 7 on change by calling ZZSettings directly rather than SetSettings, so an
        /// exception from Save reaches the caller.
        /// </summary>
        public bool IsCheckedForSize
        {
            get { return _isCheckedForSize; }
            set
            {
                if (_isCheckedForSize!=value)
                {
                    _isCheckedForSize = value;
                    ZZSettings.Instance.Save(7, _isCheckedForSize.ToString());
                }
            }
        }

        /// <summary>
        /// Only persists the flag under key 12; PauseCore also sets the chief pause token.
        /// </summary>
        public bool IsPause
        {
            get { return _isPause; }
            set
            {
                if (_isPause != value)
                {
                    _isPause = value;
                    SetSettings(12, value.ToString());
                }
            }
        }

        /// <summary>
        /// While true, AddTaskToScanCore drops general-priority tasks; the value is saved under key
        /// 15 on each change.
        /// </summary>
        public bool IsStop
        {
            get { return _isStop; }
            set
            {
                     if (_isStop != value)
                    {
                        _isStop = value;
                        SetSettings(15, value.ToString());
                    }
            }
        }
        #endregion

        #region public method

         /// <summary>
         /// Cancelling first marks the chief token source as cancelled, which is what makes
         /// StartCore build a fresh source and factories. A task a worker has already taken keeps
         /// running; only queued tasks are discarded.
         /// </summary>
         public void StopChiefCore()
         {
             CancelChiefTokenSource.Cancel();
             IsChiefCoreWork = false;
             IsStop = true;
             IsImportingNow = false;
             if (IsStop)
             {
                 // Fresh collections are swapped in under each queue lock, so a worker never sees
                 // a half-cleared pool; tasks left in the old collections are never started.
                 lock (_chiefCore_Lock)
                 {
                     ChiefCore_High = new Stack<Task>();
                     ChiefCore_Medium = new Stack<Task>();
                     ChiefCore_Low = new Queue<Task>();
                 }
                 lock (_chiefCoreAssist_Lock)
                 {
                     ChiefCoreAssist_High = new Stack<Task>();
                     ChiefCoreAssist_Medium = new Stack<Task>();
                     ChiefCoreAssist_Low = new Queue<Task>();
                 }
                 // Lifts the chief token's pause even if the user paused, so the pools restart
                 // unpaused. IsPause keeps its value, and later timer ticks do not re-pause the
                 // token from it.
                 this.PauseChiefTokenSource.IsPaused = false;
                 MediaTaskKeeper.Instance.CleanAllTask();
             }
         }

         /// <summary>
         /// Clears IsStop so AddTaskToScanCore accepts general-priority work again; the Sw and Face
         /// tokens and factories are left unchanged.
         /// </summary>
         public void StartCore()
         {
             this.IsStop = false;
             this.IsChiefCoreWork = true;
             // Only a cancelled source is replaced, so calling StartCore twice in a row keeps the
             // existing factories.
             if (this.CancelChiefTokenSource.IsCancellationRequested)
             {
                 this.CancelChiefTokenSource = new CancellationTokenSource();
                 var scheduler = TaskScheduler.Current;
                 // Both new factories take TaskScheduler.Current of the calling thread; the
                 // workers use only their Scheduler property when starting tasks.
                 this.FactoryChief = new TaskFactory(this.CancelChiefTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.ExecuteSynchronously, scheduler);
                 this.FactoryChiefAssist = new TaskFactory(this.CancelChiefTokenSource.Token, TaskCreationOptions.LongRunning, TaskContinuationOptions.ExecuteSynchronously, scheduler);
             }
         }

         /// <summary>
         /// Sets both the persisted user pause and the chief token; the Sw token is not touched
         /// here. While IsPause is true, LoadOff will not lift the chief token after a load spike.
         /// </summary>
         public void PauseCore(bool isPause)
         {
             if (isPause)
             {
                 this.IsPause = true;
                 this.PauseChiefTokenSource.IsPaused = true;
             }
             else
             {
                 this.IsPause = false;
                 this.PauseChiefTokenSource.IsPaused = false;
             }
         }

         public void Start()
         {
             this.StartCore();
             EventLogs.WriteLog("StartFullScan", ELS.NetServices);
         }

         /// <summary>
         /// Acts as a restart: queued chief and assist tasks are discarded, then StartCore leaves
         /// IsStop false, IsChiefCoreWork true and a fresh cancellation source.
         /// </summary>
         public void Stop()
         {
             this.StopChiefCore();
             this.Start();
         }

         public void Pause(bool isPause)
         {
             this.PauseCore(isPause);
         }

         /// <summary>
         /// Tasks must not be started yet, because the worker calls Start on them; Start throws for
         /// an already started task and the worker logs that. A null task is stored, then popped
         /// and treated like an empty level, so it is dropped.
         /// </summary>
         public void AddTaskToScanCore(Task task, CorePriority corePriority)
         {
             try
             {
                 switch (corePriority)
                 {
                     case CorePriority.High:
                         // While IsStop is true, general-priority tasks are dropped without
                         // logging and the caller gets no signal.
                         if (!this.IsStop)
                         {
                             // The pool flag is shared by all three general priorities. Example:
                             // starting with true, High, High, Low, Medium go to chief, assist,
                             // chief, assist.
                             if (_changePool)
                             {
                                 lock (_chiefCore_Lock)
                                 {
                                     ChiefCore_High.Push(task);
                                     _changePool = !_changePool;
                                 }
                             }
                             else
                             {
                                 lock (_chiefCoreAssist_Lock)
                                 {
                                     ChiefCoreAssist_High.Push(task);
                                     _changePool = !_changePool;
                                 }                          
                             }
                         }
                         break;
                     case CorePriority.Medium:
                         if (!this.IsStop)
                         {
                             if (_changePool)
                             {
                                 lock (_chiefCore_Lock)
                                 {
                                     ChiefCore_Medium.Push(task);
                                     _changePool = !_changePool;
                                 }
                             }
                             else
                             {
                                 lock (_chiefCoreAssist_Lock)
                                 {
                                     ChiefCoreAssist_Medium.Push(task);
                                     _changePool = !_changePool;
                                 }
                             }
                         }
                         break;

                     case CorePriority.Low:
                         if (!this.IsStop)
                         {
                             if (_changePool)
                             {
                                 lock (_chiefCore_Lock)
                                 {
                                     ChiefCore_Low.Enqueue(task);
                                     _changePool = !_changePool;
                                 }
                             }
                             else
                             {
                                 lock (_chiefCoreAssist_Lock)
                                 {
                                     ChiefCoreAssist_Low.Enqueue(task);
                                     _changePool = !_changePool;
                                 }
                             }
                         }
                         break;
                     // Sw and Face priorities are accepted even while IsStop is true.
                     case CorePriority.SwCore_High:
                         lock (_swCore_Lock)
                         {
                             this.SwCore_High.Push(task);
                         }
                         break;
                     case CorePriority.SwCore_Medium:
                          lock (_swCore_Lock)
                         {
                             this.SwCore_Medium.Push(task);
                         }
                        break;
                     case CorePriority.SwCore_Low:
                           lock (_swCore_Lock)
                         {
                             this.SwCore_Low.Enqueue(task);
                         }
                        break;
                     case CorePriority.FaceCore_High:
                         lock (_faceCore_Lock)
                         {
                             this.FaceCore_High.Push(task);
                         }
                         break;
                     case CorePriority.FaceCore_Medium:
                         lock (_faceCore_Lock)
                         {
                             this.FaceCore_Medium.Push(task);
                         }
                         break;
                     case CorePriority.FaceCore_Low:
                         lock (_faceCore_Lock)
                         {
                             this.FaceCore_Low.Enqueue(task);
                         }
                         break;
                 }
             }
             catch (Exception ex)
             {
                 EventLogs.WriteLog(ex, ELS.ScanCoreAddTaskToScanCore);
             }
         }

         /// <summary>
         /// The profile is saved under key 11, which start-up reads. Only the thresholds change;
         /// current overload counters keep their values and are re-evaluated on the next tick.
         /// </summary>
         public void SelectScanPerformance(LoadPerformance loadPerformance)
         {
             this.CurentLoadPerformance = loadPerformance;
             SetSettings(11, loadPerformance.ToString());
             switch (loadPerformance)
             {
                 // While NoPause is active, the timer calls LoadOff without reading the counters,
                 // so these thresholds are not compared on ticks.
                 case LoadPerformance.NoPause:
                     this.cpuCounterMaximumValue=2500;
                     this.cpuCounterMaximumOverloade = 1;
                     this.cpuCounterMaximumDelta = 1;

                     this.hardCounterMaximumValue = 10000;
                     this.hardCounterMaximumOverloade = 1;
                     this.hardCounterMaximumDelta = 1;
                     this.IsPauseFaceTime = 60;
                     break;
                 // Normal example: CPU above 80% for 5 ticks raises the pause, and the count is
                 // capped at 10. After a long spike, 6 quieter ticks bring it from 10 to 4, below
                 // 5. Disk needs 15 ticks over 100% and can climb to 30.
                 case LoadPerformance.Normal:
                     this.cpuCounterMaximumValue = 80;
                     this.cpuCounterMaximumOverloade = 5;
                     this.cpuCounterMaximumDelta = 5;

                     this.hardCounterMaximumValue = 100.0f;
                     this.hardCounterMaximumOverloade = 15;
                     this.hardCounterMaximumDelta = 15;
                     this.IsPauseFaceTime = 40;
                     break;
                 // Same tick counts as Normal CPU, but lower percentages, so the pause triggers
                 // under lighter load. Any other enum value leaves the thresholds unchanged,
                 // though it is still saved and stored.
                 case LoadPerformance.HardPause:
                     this.cpuCounterMaximumValue = 50;
                     this.cpuCounterMaximumOverloade = 5;
                     this.cpuCounterMaximumDelta = 5;

                     this.hardCounterMaximumValue = 50.0f;
                     this.hardCounterMaximumOverloade = 5;
                     this.hardCounterMaximumDelta =5;
                     this.IsPauseFaceTime = 20;
                     break;
             }
         }

        /// <summary>
        /// Applies a profile, logging any exception instead of passing it to the caller.
        /// </summary>
        public void InitCurentLoadPerformance(LoadPerformance loadPerformance)
         {
             try
             {
                 this.SelectScanPerformance(loadPerformance);
             }
             catch (Exception ex)
             {
                 EventLogs.WriteLog(ex, ELS.ScanCoreInitCurentLoadPerformance);
             }
         }

         /// <summary>
         /// Creates the counters first, then the timer, then the workers; each step logs its own
         /// failure, so later steps still run.
         /// </summary>
         private void InitializeComponent()
        {
            InitPerformanceCounters();
            InitPerformanceTimer();
            InitTaskCore();
        }

        /// <summary>
        /// Tries the same construction twice; if both fail, the counters stay null and load-based
        /// pausing never happens.
        /// </summary>
        private void InitPerformanceCounters()
        {
            try
            {
                // For a rate counter like this, the first NextValue returns 0, so the first tick
                // never counts as overload.
                cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                hardCounter = new PerformanceCounter("PhysicalDisk", "% Disk Time", "_Total");
                Program.WriteLog("InitCounters Complected");
            }
            catch (Exception)
            {
                Program.WriteLog("Unable to access computer");
                try
                {
                    cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                    hardCounter = new PerformanceCounter("PhysicalDisk", "% Disk Time", "_Total");
                    Program.WriteLog("InitCounters Complected");
                }
                catch (Exception)
                {
                    Program.WriteLog("Unable to access computer");
                }
            }
        }

        private void InitPerformanceTimer()
        {
            try
            {
                TimerCallback timerDelegate = new TimerCallback(PerformanceTimerTick);
                // The first tick fires after 10 seconds, then every second on a thread-pool
                // thread; a tick that takes longer than a second can overlap the next one.
                performanceTimer = new Timer(timerDelegate, null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(1));
                Program.WriteLog("InitPerformanceTimer Complected");
            }
            catch (Exception)
            {
                Program.WriteLog("PerformanceTimer error");
            }

        }

        /// <summary>
        /// Hysteresis: each counter moves one step per tick toward overload or back toward zero,
        /// and pausing depends on the count rather than a single sample, so brief spikes do not
        /// toggle the pause.
        /// </summary>
        private void PerformanceTimerTick(object sender)
        {
            try
            {
                if (cpuCounter != null && hardCounter != null)
                {
                    if (CurentLoadPerformance==LoadPerformance.NoPause)
                    { 
                        LoadOff();
                    }
                    else
                    {
                        // Example with Normal: readings of 85, 90, 82, 88, 95 take cpuNeedOverload
                        // from 0 to 5, so this tick pauses.
                        if (cpuCounter.NextValue() > cpuCounterMaximumValue)
                        {
                            // The cap of Overloade plus Delta bounds how long recovery takes after
                            // a long spike: at most Delta plus one quiet ticks to fall below the
                            // limit.
                            if (cpuNeedOverload < cpuCounterMaximumOverloade + cpuCounterMaximumDelta)
                            {
                                ++cpuNeedOverload;
                            }
                        }
                        else if (cpuNeedOverload > 0)
                        {
                            --cpuNeedOverload;
                        }

                        if (hardCounter.NextValue() > hardCounterMaximumValue)
                        {
                            if (hardNeedOverload < hardCounterMaximumOverloade + hardCounterMaximumDelta)
                            {
                                ++hardNeedOverload;
                            }
                        }
                        else if (hardNeedOverload > 0)
                        {
                            --hardNeedOverload;
                        }

                        // Either counter at its limit pauses both the chief and Sw tokens; the
                        // face token is never touched by the timer.
                        if (cpuNeedOverload >= cpuCounterMaximumOverloade || hardNeedOverload >= hardCounterMaximumOverloade)
                        {
                            if (!PauseChiefTokenSource.IsPaused)
                            {
                                this.PauseChiefTokenSource.IsPaused = true;
                            }
                            if (!PauseSwTokenSource.IsPaused)
                            {
                                this.PauseSwTokenSource.IsPaused = true;
                            }
                            // Flags are only raised here. A raised flag stays true until LoadOff
                            // runs, and LoadOff runs only once both counts are below their limits;
                            // CPU recovering while the disk is still overloaded leaves LoadCPU
                            // true.
                            if (cpuNeedOverload >= cpuCounterMaximumOverloade)
                            {
                                LoadCPU = true;
                            }

                            if (hardNeedOverload >= hardCounterMaximumOverloade)
                            {
                                LoadHard = true;
                            }
                        }
                        else
                        {
                            // Both counts are below their limits, so the load flags clear and the
                            // tokens unpause unless the user paused.
                            LoadOff();
                        }
                    }
                }
                else
                {
                    LoadOff();
                }
            }
            catch (Exception ex)
            {
                // An exception, for example from NextValue, ends this tick without changing the
                // counts or flags; the next tick tries again.
                EventLogs.WriteLog(ex, ELS.PerformanceTimerTick);
            }
        }

        /// <summary>
        /// Clears both load flags, which notifies the client only on a real change, and unpauses
        /// the chief and Sw tokens unless the user pause is on.
        /// </summary>
        private void LoadOff()
        {
            LoadHard = false;
            LoadCPU = false;
            if (!IsPause)
            {
                if (this.PauseChiefTokenSource.IsPaused)
                {
                    this.PauseChiefTokenSource.IsPaused = false;
                }
                if (this.PauseSwTokenSource.IsPaused)
                {
                    this.PauseSwTokenSource.IsPaused = false;
                }
            }
        }

        /// <summary>
        /// Each worker loop has no exit condition and runs until the process ends; these are called
        /// only once, from the constructor.
        /// </summary>
        private void InitTaskCore()
        {
            this.ChiefCore();
            this.ChiefCoreAssist();
            this.SwCore();
            this.FaceCore();

        }

        /// <summary>
        /// Dedicated background thread for the chief pool. It polls every millisecond, takes the
        /// highest-priority item under the queue lock, and then runs it under the run lock.
        /// </summary>
        private void ChiefCore()
        {
        try
        {
                // Declared outside the lambda and captured, so it holds the taken task across the
                // step from the queue lock to the run lock.
                var temp = (Task)null;

                ThreadStart ts = new ThreadStart(() =>
                    {
                        while (true)
                        {
                            if (_chiefCoreWork)
                            {
                                _chiefCoreWork = false;
                                try
                                {
                                    // Priority order: High, then Medium, then Low. Lower levels
                                    // are only looked at when every higher level is empty.
                                    lock (_chiefCore_Lock)
                                    {
                                        try
                                        {
                                            temp = null;
                                            if (ChiefCore_High.Count > 0)
                                            {
                                                temp = ChiefCore_High.Pop();
                                            }

                                            if (temp != null)
                                            {
                                                this.IsChiefCoreWork = true;
                                                // When paused, the worker sleeps one millisecond
                                                // while holding the queue lock and then goes on to
                                                // start the task.
                                                if (PauseChiefTokenSource.IsPaused)
                                                {
                                                    Thread.Sleep(1);
                                                }
                                            }
                                            else
                                            {
                                                if (ChiefCore_Medium.Count > 0)
                                                {
                                                    temp = ChiefCore_Medium.Pop();
                                                }
                                                if (temp != null)
                                                {
                                                    this.IsChiefCoreWork = true;
                                                    if (PauseChiefTokenSource.IsPaused)
                                                    {
                                                        Thread.Sleep(1);
                                                    }
                                                }
                                                else
                                                {
                                                    if (ChiefCore_Low.Count > 0)
                                                    {
                                                        temp = ChiefCore_Low.Dequeue();
                                                    }
                                                    if (temp!=null)
                                                    {
                                                        this.IsChiefCoreWork = true;
                                                        if (PauseChiefTokenSource.IsPaused)
                                                        {
                                                            Thread.Sleep(1);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With all three levels empty, the busy state stays
                                                        // true during an import and turns false otherwise.
                                                        // The sleep happens inside the queue lock, so
                                                        // producers may wait up to that millisecond.
                                                        if (_isImportingNow)
                                                        {
                                                            this.IsChiefCoreWork = true;
                                                        }
                                                        else
                                                        {
                                                            this.IsChiefCoreWork = false;
                                                        }
                                                        Thread.Sleep(1);
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            EventLogs.WriteLog(ex, ELS.ScanCoreChiefCoreQueue);
                                        }
                                    }

                                    // Running outside the queue lock lets AddTaskToScanCore keep
                                    // adding work during a long task. Wait blocks this worker
                                    // until the task ends, and it throws AggregateException for a
                                    // faulted or cancelled task, which the catch below logs.
                                    lock (_lockChiefThread)
                                    {
                                        if (temp!=null)
                                        {
                                        // Only the factory's Scheduler is used; Start throws
                                        // InvalidOperationException if the task was already
                                        // started.
                                        temp.Start(FactoryChief.Scheduler);
                                        temp.Wait();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                               EventLogs.WriteLog(ex,ELS.ScanCoreChiefCoreAssist);
                                }
                                finally
                                {
                                    // Restoring the gate in finally keeps the loop taking work
                                    // after a failed or faulted task.
                                    _chiefCoreWork = true;
                                }
                            }
                            else
                            {
                                Thread.Sleep(1);
                            }
                        }
                    });

            // A background thread does not keep the process alive at shutdown.
            var networkThread = new Thread(ts) { IsBackground = true };
            networkThread.Start();

            }
        catch (Exception ex)
        {
                EventLogs.WriteLog(ex, ELS.ScanCoreChiefCore);
        }
        }

        /// <summary>
        /// Mirror of ChiefCore for the chief-assist pool. It shares the chief pause token and busy
        /// flag, but it only sets IsChiefCoreWork true; clearing it is left to the chief worker.
        /// </summary>
        private void ChiefCoreAssist()
        {
            try
            {
                var temp = (Task)null;

                ThreadStart ts = new ThreadStart(() =>
                {
                    while (true)
                    {
                        if (_chiefCoreWorkAssist)
                        {
                            _chiefCoreWorkAssist = false;
                            try
                            {
                                lock (_chiefCoreAssist_Lock)
                                {
                                    try
                                    {
                                        temp = null;
                                        if (ChiefCoreAssist_High.Count > 0)
                                        {
                                            temp = ChiefCoreAssist_High.Pop();
                                        }
                                        if (temp != null)
                                        {
                                            this.IsChiefCoreWork = true;
                                            if (PauseChiefTokenSource.IsPaused)
                                            {
                                                Thread.Sleep(1);
                                            }
                                        }
                                        else
                                        {
                                            if (ChiefCoreAssist_Medium.Count > 0)
                                            {
                                                temp = ChiefCoreAssist_Medium.Pop();
                                            }
                                            if (temp != null)
                                            {
                                                this.IsChiefCoreWork = true;
                                                if (PauseChiefTokenSource.IsPaused)
                                                {
                                                    Thread.Sleep(1);
                                                }
                                            }
                                            else
                                            {
                                                if (ChiefCoreAssist_Low.Count > 0)
                                                {
                                                    temp = ChiefCoreAssist_Low.Dequeue();
                                                }
                                                if (temp != null)
                                                {
                                                    this.IsChiefCoreWork = true;
                                                    if (PauseChiefTokenSource.IsPaused)
                                                    {
                                                        Thread.Sleep(1);
                                                    }
                                                }
                                                else
                                                {
                                                    Thread.Sleep(1);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogs.WriteLog(ex, ELS.ScanCoreChiefCoreAssist);
                                    }
                                }
                                // The run lock is taken only when a task was popped; an empty poll
                                // goes straight back around the loop.
                                if (temp != null)
                                {
                                    lock (_lockChiefAssistThread)
                                    {
                                        temp.Start(FactoryChiefAssist.Scheduler);
                                        temp.Wait();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogs.WriteLog(ex, ELS.ScanCoreChiefCoreAssist);
                            }
                            finally
                            {
                                _chiefCoreWorkAssist = true;
                            }
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }
                });

                var networkThread = new Thread(ts) { IsBackground = true };
                networkThread.Start();

            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.ScanCoreChiefCoreAssist);
            }
        }

        /// <summary>
        /// Runs as a pool task rather than a dedicated thread, through Task.Factory with its
        /// current scheduler, so it occupies a thread-pool thread for as long as the process runs.
        /// </summary>
        private void SwCore()
        {
            try
            {
                var temp = (Task)null;
                TaskFactory factorySwCore = Task.Factory;
                factorySwCore.StartNew(() =>
                {
                    while (true)
                    {
                        if (_swCoreWorkAssist)
                        {
                            _swCoreWorkAssist = false;
                            try
                            {
                                lock (_swCore_Lock)
                                {
                                    try
                                    {
                                        temp = null;
                                        if (SwCore_High.Count > 0)
                                        {
                                            temp = SwCore_High.Pop();
                                        }

                                        if (temp!=null)
                                        {
                                            this.IsSwCoreWork = true;
                                            if (PauseSwTokenSource.IsPaused)
                                            {
                                                Thread.Sleep(1);
                                            }
                                        }
                                        else
                                        {
                                            if (SwCore_Medium.Count > 0)
                                            {
                                                temp = SwCore_Medium.Pop();
                                            }
                                            if (temp!=null)
                                            {
                                                this.IsSwCoreWork = true;
                                                if (PauseSwTokenSource.IsPaused)
                                                {
                                                    Thread.Sleep(1);
                                                }
                                            }
                                            else
                                            {
                                                if (SwCore_Low.Count > 0)
                                                {
                                                    temp = SwCore_Low.Dequeue();
                                                }
                                                if (temp!=null)
                                                {
                                                    this.IsSwCoreWork = true;
                                                    if (PauseSwTokenSource.IsPaused)
                                                    {
                                                        Thread.Sleep(1);
                                                    }
                                                }
                                                else
                                                {
                                                    // Same rule as the chief worker: during an import,
                                                    // the Sw worker reports busy even with an empty
                                                    // pool.
                                                    if (_isImportingNow)
                                                    {
                                                        this.IsSwCoreWork = true;
                                                    }
                                                    else
                                                    {
                                                        this.IsSwCoreWork = false;
                                                    }
                                                    Thread.Sleep(1);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogs.WriteLog(ex, ELS.ScanCoreSwCore);
                                    }
                                }
                                if (temp != null)
                                {
                                    lock (_lockSWThread)
                                    {
                                        temp.Start(FactorySw.Scheduler);
                                        temp.Wait();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogs.WriteLog(ex, ELS.ScanCoreSwCore);
                            }
                            finally
                            {
                                _swCoreWorkAssist = true;
                            }
                        }
                        // Unlike the other workers, this loop also sleeps one millisecond after
                        // every pass, including passes that ran a task.
                        Thread.Sleep(1);
                    }
                }, TaskCreationOptions.AttachedToParent);

            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex,ELS.ScanCoreSwCore);
            }
        }


        /// <summary>
        /// Face pool worker, with the same pick-and-run pattern. It has no import check, clears
        /// IsFaceCoreWork whenever its pool is empty, and waits on the face pause token, which only
        /// callers of PauseFaceTokenSource can set.
        /// </summary>
        private void FaceCore()
        {
            try
            {
                var temp = (Task)null;

                ThreadStart ts = new ThreadStart(() =>
                {
                    while (true)
                    {
                        if (_faceCoreWork)
                        {
                            _faceCoreWork = false;
                            try
                            {
                                lock (_faceCore_Lock)
                                {
                                    try
                                    {

                                        temp = null;
                                        if (FaceCore_High.Count > 0)
                                        {
                                            temp = FaceCore_High.Pop();
                                        }
                                        if (temp != null)
                                        {
                                            this.IsFaceCoreWork = true;
                                            if (PauseFaceTokenSource.IsPaused)
                                            {
                                                Thread.Sleep(1);
                                            }
                                        }
                                        else
                                        {
                                            if (FaceCore_Medium.Count > 0)
                                            {
                                                temp = FaceCore_Medium.Pop();
                                            }
                                            if (temp != null)
                                            {
                                                this.IsFaceCoreWork = true;
                                                if (PauseFaceTokenSource.IsPaused)
                                                {
                                                    Thread.Sleep(1);
                                                }
                                            }
                                            else
                                            {
                                                if (FaceCore_Low.Count > 0)
                                                {
                                                    temp = FaceCore_Low.Dequeue();
                                                }
                                                if (temp != null)
                                                {
                                                    this.IsFaceCoreWork = true;
                                                    if (PauseFaceTokenSource.IsPaused)
                                                    {
                                                        Thread.Sleep(1);
                                                    }
                                                }
                                                else
                                                {
                                                    this.IsFaceCoreWork = false;
                                                    Thread.Sleep(1);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLogs.WriteLog(ex, ELS.ScanCoreSwCore);
                                    }
                                }

                                if (temp != null)
                                {
                                    lock (_lockFaceThread)
                                    {
                                        temp.Start(FactoryFace.Scheduler);
                                        temp.Wait();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogs.WriteLog(ex, ELS.ScanCoreFaceCore);
                            }
                            finally
                            {
                                _faceCoreWork = true;
                            }
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                    }
                });

                var networkThread = new Thread(ts) { IsBackground = true };
                networkThread.Start();

            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.ScanCoreFaceCore);
            }
        }

        /// <summary>
        /// bool.Parse accepts "True" or "False" in any case, which is what the ToString calls in
        /// this class save. A missing, null or other value throws and reads as false, so "true"
        /// gives true and "yes" gives false.
        /// </summary>
        private bool GetSettings(int key)
        {
            try
            {
                var value = ZZSettings.Instance.Load(key);
                return bool.Parse(value);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the result of Save, or false if Save throws; the callers in this class ignore
        /// the result.
        /// </summary>
        private bool SetSettings(int key, string value)
        {
            try
            {
                return ZZSettings.Instance.Save(key, value);
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Reads the profile name that SelectScanPerformance saved under key 11 and parses it
        /// through the enum's type converter. If nothing is saved, the field defaults and the
        /// default CurentLoadPerformance stay; an unknown name throws, is logged, and also leaves
        /// the defaults.
        /// </summary>
        public void InitCurentLoadPerformance()
        {
            try
            {
                System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(LoadPerformance));
                string converteLoadPerformanceStr = ZZSettings.Instance.Load(11);
                if (!string.IsNullOrWhiteSpace(converteLoadPerformanceStr))
                {
                    // Key 11 is loaded a second time here for the conversion, rather than reusing
                    // the string checked above.
                    LoadPerformance converteLoadPerformance = (LoadPerformance)converter.ConvertFromString(ZZSettings.Instance.Load(11));
                    this.SelectScanPerformance(converteLoadPerformance);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.ScanCoreInitCurentLoadPerformance);
            }
        }
        #endregion

    }
}
