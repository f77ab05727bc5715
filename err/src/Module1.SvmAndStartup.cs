/*
 * Computes kernel values and class predictions for sparse support-vector models, and supports
 * native module startup and shutdown. Sparse vectors are arrays of index/value nodes ending at
 * index -1. The startup half shares several static fields: GC handle slots that hold the current
 * load-failure message, a reference-counted lock object, at-exit function lists stored as encoded
 * pointers, and counters and flags that decide when exit callbacks run. Callers must follow a
 * fixed order: allocate a handle before setting or reading its target, and create the lock object
 * before registering at-exit functions. Small wrapper types copy and release native structs or
 * hold unmanaged memory until disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal partial class Module1 {
    /// <summary>
    /// Dispatches on kernel_type: 0 is the dot product, 1 is polynomial, 2 is the Gaussian of
    /// squared distance, 3 is tanh, 4 reads a precomputed value, and 5 to 7 build on
    /// ChiSquareDistance or HarmonicSum. Any other type gives 0.
    /// </summary>
    internal static unsafe double KernelValue(svm_node* x, svm_node* y, svm_parameter* param) {
        double squaredDistance;
        switch (param->kernel_type) {
            case 0:
                return Dot(x, y);

            // Computes (gamma·dot + coef0)^degree by binary exponentiation. Example for degree 3
            // with base b: exponent 3 is odd, so power is b and base is b²; exponent 1 makes power
            // b·b² = b³ and exponent becomes 0. A degree of 0 or below returns 1.
            case 1:
                double power;
                int degree = param->degree;
                double powerBase = Dot(x, y) * param->gamma + param->coef0;
                power = 1.0;
                int exponent = degree;
                if (degree > 0) {
                    do {
                        if ((exponent % 2) == 1) {
                            power *= powerBase;
                        }
                        powerBase *= powerBase;
                        exponent /= 2;
                    }
                    while (exponent > 0);
                }
                return power;

            // Walks both index-sorted vectors at once, like a merge, so an index present in only
            // one vector adds its value squared. Example: x = {1:2, 3:1} and y = {1:1, 2:4} give 1
            // at index 1, 16 for y's index 2 and 1 for x's index 3, a total of 18, then
            // exp(-gamma·18).
            case 2:
                squaredDistance = 0.0;
                while (x->index != -1 && y->index != -1) {
                    if (x->index == y->index) {
                        double diff = x->value - y->value;
                        squaredDistance += diff * diff;
                        x++;
                        y++;
                    } else if (x->index > y->index) {
                        squaredDistance += y->value * y->value;
                        y++;
                    } else {
                        squaredDistance += x->value * x->value;
                        x++;
                    }
                }
                // Only one of these two tail loops can run, since the merge loop stops when either
                // vector reaches -1.
                while (x->index != -1) {
                    squaredDistance += x->value * x->value;
                    x++;
                }
                while (y->index != -1) {
                    squaredDistance += y->value * y->value;
                    y++;
                }
                return Math.Exp(-(param->gamma * squaredDistance));

            case 3:
                return Math.Tanh((Dot(x, y) * param->gamma) + param->coef0);

            // The first node of y carries a position in its value, truncated to int. The kernel
            // returns the value stored at that position in x, with no bounds check against x's
            // length.
            case 4:
                return x[(int) y[0].value].value;

            case 5:
                // Computes one minus twice the chi-square distance; the helper is called twice
                // with the same arguments.
                return ((1.0 - ChiSquareDistance(x, y)) - ChiSquareDistance(x, y));

            case 6:
                return HarmonicSum(x, y);

            case 7:
                return Math.Exp(-(ChiSquareDistance(x, y) * param->gamma));

            default:
                return 0.0;
        }
    }

    /// <summary>
    /// Each of these three accessors returns the struct's QD pointer itself, so writes through the
    /// result change the struct's data.
    /// </summary>
    internal static unsafe double* GetSvcQBuffer(SVC_Q* q) {
        return q->QD;
    }

    internal static unsafe double* GetOneClassQBuffer(ONE_CLASS_Q* q) {
        return q->QD;
    }

    internal static unsafe double* GetSvrQBuffer(SVR_Q* q) {
        return q->QD;
    }

    internal static double SigmoidPredict(double decision_value, double A, double B) {
        double fApB = (decision_value * A) + B;
        // Branching on the sign keeps the argument of Math.Exp at or below zero, so it cannot
        // overflow. Both branches equal 1 / (1 + exp(fApB)). Example: decision_value 2, A -1, B 0
        // give fApB -2 and about 0.881.
        if (fApB >= 0.0) {
            double expTerm = Math.Exp(-fApB);
            return (expTerm / (expTerm + 1.0));
        }
        return (1.0 / (Math.Exp(fApB) + 1.0));
    }

    /// <summary>
    /// One-class and regression types (2, 3, 4) need a single decision value. Classification needs
    /// one per class pair, nr_class·(nr_class−1)/2, so 4 classes need 6 doubles. The buffer exists
    /// only for the svm_predict_values call and is freed before returning.
    /// </summary>
    internal static unsafe double svm_predict(svm_model* model, svm_node* x) {
        double* decisionValues;
        int nr_class = model->nr_class;
        switch (model->param.svm_type) {
            case 2:
            case 3:
            case 4:
                decisionValues = (double*) Module1.malloc((uint) sizeof(double));
                break;

            default:
                decisionValues = (double*) Module1.malloc((uint) (sizeof(double) * ((nr_class * (nr_class - 1)) / 2)));
                break;
        }
        double prediction = Module1.svm_predict_values(model, x, decisionValues);
        Module1.free(decisionValues);
        return prediction;
    }

    /// <summary>
    /// The returned pointer is the shared buffer, so the next call overwrites it and a realloc can
    /// move it. Callers must copy the text they need to keep.
    /// </summary>
    internal static unsafe sbyte* ReadLine(_iobuf* input) {
        // Reads into the shared buffer readLineBuffer of capacity readLineBufferSize. Null is returned only when the first
        // read gets nothing.
        if (Module1.fgets(Module1.readLineBuffer, Module1.readLineBufferSize, input) == null) {
            return null;
        }
        // Until the text holds a newline (byte 10), the buffer doubles and fgets appends after the
        // current content. If input ends mid-line, the loop stops and the partial line is
        // returned. Example: with 1024 bytes and a 3000-character line, the buffer grows to 2048
        // and then to 4096 bytes.
        while (Module1.strrchr(Module1.readLineBuffer, 10) == null) {
            Module1.readLineBufferSize = Module1.readLineBufferSize << 1;
            Module1.readLineBuffer = (sbyte*) Module1.realloc(Module1.readLineBuffer, (uint) Module1.readLineBufferSize);
            // Finds the end of the text already read, so the next fgets continues from there and
            // gets only the space that is left.
            sbyte* end = Module1.readLineBuffer;
            while (*end != 0) {
                end++;
            }
            int length = (int) (end - Module1.readLineBuffer);
            if (Module1.fgets(Module1.readLineBuffer + length, Module1.readLineBufferSize - length, input) == null) {
                break;
            }
        }
        return Module1.readLineBuffer;
    }

    /// <summary>
    /// Frees the model's contents before the struct itself, then clears the caller's pointer so a
    /// second call does nothing.
    /// </summary>
    internal static unsafe void svm_free_and_destroy_model(svm_model** model_ptr_ptr) {
        if ((model_ptr_ptr != null) && (*model_ptr_ptr != null)) {
            Module1.svm_free_model_content(*model_ptr_ptr);
            Module1.free(*model_ptr_ptr);
            *model_ptr_ptr = null;
        }
    }

    /// <summary>
    /// Joins two arrays of row pointers by moving the pointers, without copying rows. The two old
    /// pointer arrays are deleted, and the rows now belong to the returned array.
    /// </summary>
    internal static unsafe double** GetDataConcat(double** data_1, int ndata_1, double** data_2, int ndata_2) {
        uint size;
        int count = ndata_2 + ndata_1;
        // One row pointer each. A total too large for the size, or a negative one, saturates to
        // uint.MaxValue instead of wrapping to a small size. Example: 3 + 5 rows give 64 bytes
        // with 8-byte pointers.
        if ((uint) count <= uint.MaxValue / (uint) sizeof(double*)) {
            size = (uint) (count * sizeof(double*));
        } else {
            size = uint.MaxValue;
        }
        double** joined = (double**) Module1.NewArray(size);
        // Indices below ndata_1 come from data_1 and the rest from data_2, shifted down by
        // ndata_1. Example: with 3 and 5 rows, index 4 takes data_2[1].
        for (int i = 0; i < count; i++) {
            if (i < ndata_1) {
                joined[i] = data_1[i];
            } else {
                joined[i] = data_2[i - ndata_1];
            }
        }
        Module1.DeleteArray(data_1);
        Module1.DeleteArray(data_2);
        return joined;
    }

    /// <summary>
    /// Keeps the first nlabels_1 labels and zero-fills nlabels_2 more slots. The old array is
    /// deleted. 0x1fffffff is uint.MaxValue / 8, the same saturation rule as in GetDataConcat; for
    /// example, 3 + 2 labels need 40 bytes.
    /// </summary>
    internal static unsafe double* GetLabelsConcat(double* labels, int nlabels_1, int nlabels_2) {
        uint size;
        int count = nlabels_2 + nlabels_1;
        if ((uint) count <= 0x1fffffff) {
            size = (uint) (count << 3);
        } else {
            size = uint.MaxValue;
        }
        double* joined = (double*) Module1.NewArray(size);
        for (int i = 0; i < count; i++) {
            if (i < nlabels_1) {
                joined[i] = labels[i];
            } else {
                joined[i] = 0.0;
            }
        }
        Module1.DeleteArray(labels);
        return joined;
    }

    /// <summary>
    /// Returns false only when the recorded reason is 0 or 1. The value uint.MaxValue and every
    /// other value give true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CheckDllMainState() {
        if (__native_dllmain_reason == uint.MaxValue) {
            return true;
        }
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Wraps both the exception that first stopped the load and the one raised while cleaning up
    /// after it.
    /// </summary>
    internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException) {
        throw new c.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new c.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) {
        throw new c.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterUninitializeHandler(EventHandler handler) {
        c.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reads the 16 bytes of the native GUID in place: a uint at offset 0, ushorts at 4 and 6, and
    /// single bytes 8 to 15. All values are taken in the machine's byte order.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid ToGuid(_GUID* guid) {
        byte* bytes = (byte*) guid;
        return new Guid(*(uint*) bytes, *(ushort*) (bytes + 4), *(ushort*) (bytes + 6), bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
    }

    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie) {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunUninitialize() {
        // True in the default domain when no app exit is pending, or when the module is
        // initialized but startup never finished and the native startup state is still
        // uninitialized.
        return (IsDefaultDomain() && !appExitPending) || (IsModuleInitialized() && !startupFinished && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInitFlag() {
        return isInitialized;
    }

    /// <summary>
    /// These reset helpers each put one shared flag or progress state back to its starting value.
    /// Clearing unloadStarted lets OnDomainUnload run its callbacks again.
    /// </summary>
    internal static void ResetUnloadPending() {
        unloadPending = 0;
    }

    internal static void ResetUnloadStarted() {
        unloadStarted = 0;
    }

    internal static void ResetUnloadHandled() {
        unloadHandled = false;
    }

    internal static void ResetWriteProgressState() {
        writeProgressState = c.Progress.State.Uninitialized;
    }

    internal static void ResetReadProgressState() {
        readProgressState = c.Progress.State.Uninitialized;
    }

    internal static void ResetParseProgressState() {
        parseProgressState = c.Progress.State.Uninitialized;
    }

    internal static void ResetLoadProgressState() {
        loadProgressState = c.Progress.State.Uninitialized;
    }

    [SecurityCritical]
    internal static unsafe void InitializeDefaultAppDomain(c.LanguageSupport* support) {
        SetGcHandleTarget((gcroot*) support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        RunDefaultDomainInitializers();
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void RegisterUnloadEvents(c.LanguageSupport* support) {
        SetGcHandleTarget((gcroot*) support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializeHandler(new EventHandler(OnDomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallback() {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal static unsafe int RunExitCallbacks(void* cookie) {
        _exit_callback();
        appExitPending = false;
        if (needsCExit) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            needsCExit = false;
        }
        startupFinished = false;
        return 0;
    }

    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static void OnDomainUnload(object source, EventArgs arguments) {
        // Runs only when an unload is pending. Only the first caller gets past the exchange, so
        // the exit callbacks run once until unloadStarted is reset. RunAtexitFunctions runs only if this caller
        // also brought activeThreadCount to zero.
        if (unloadPending != 0 && Interlocked.Exchange(ref unloadStarted, 1) == 0) {
            bool lastThread = Interlocked.Decrement(ref activeThreadCount) == 0;
            RunAppExitCallback();
            if (lastThread) {
                RunAtexitFunctions();
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void HandleUnloadException(c.LanguageSupport* support, Exception innerException) {
        try {
            bool lastThread = Interlocked.Decrement(ref activeThreadCount) == 0;
            RunAppExitCallback();
            if (lastThread) {
                RunAtexitFunctions();
            }
        } catch (Exception nestedException) {
            ThrowNestedLoadException(innerException, nestedException);
        }
    }

    [SecurityCritical]
    internal static unsafe c.LanguageSupport* CreateGcHandleRef(c.LanguageSupport* support) {
        AllocGcHandle((gcroot*) support);
        return support;
    }

    [SecurityCritical]
    internal static unsafe void FreeGcHandleRef(c.LanguageSupport* support) {
        FreeGcHandle((gcroot*) support);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void InitializeModule(c.LanguageSupport* support) {
        // Set only once the active-thread count has really been raised, so the failure path
        // decrements the count only when it was incremented.
        bool incremented = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetGcHandleTarget((gcroot*) support, "The C++ module failed to load.\n");
            // The increment and the flag sit in a finally block inside a constrained region, so a
            // thread abort cannot land between raising the count and recording it.
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                Interlocked.Increment(ref activeThreadCount);
                incremented = true;
            }
            InitializeLanguageSupport(support);
        } catch (Exception ex) {
            if (incremented) {
                HandleUnloadException(support, ex);
            }
            ThrowModuleLoadException(GetGcHandleTarget((gcroot*) support), ex);
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe gcroot* AllocGcHandle(gcroot* handleRef) {
        *(IntPtr*) handleRef = (IntPtr) GCHandle.Alloc(null);
        return handleRef;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(gcroot* handleRef) {
        GCHandle handle = (GCHandle) (*(IntPtr*) handleRef);
        handle.Free();
        *(IntPtr*) handleRef = IntPtr.Zero;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe gcroot* SetGcHandleTarget(gcroot* handleRef, string text) {
        GCHandle handle = (GCHandle) (*(IntPtr*) handleRef);
        handle.Target = text;
        return handleRef;
    }

    [SecuritySafeCritical]
    internal static unsafe string GetGcHandleTarget(gcroot* handleRef) {
        GCHandle handle = (GCHandle) (*(IntPtr*) handleRef);
        return (string) handle.Target;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe ValueType GetStoredValue() {
        if (storedValueHandle != null) {
            return GCHandle.FromIntPtr(new IntPtr(storedValueHandle));
        }
        return null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetStoredValue(object value) {
        storedValueHandle = null;
        StoreValue(value);
    }

    [SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject() {
        return LoadStoredValue() != null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void IncrementLockDepth() {
        // The lock object is created on first use and the depth restarts from zero. Each increment
        // must be matched by DecrementLockDepth, which calls FreeStoredValue when the depth returns to zero.
        if (!HasLockObject()) {
            SetStoredValue(new object());
            lockDepth = 0;
        }
        lockDepth = lockDepth + 1;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void DecrementLockDepth() {
        // When the depth reaches zero, the stored lock object is freed, and the next
        // IncrementLockDepth creates a new one.
        lockDepth = lockDepth - 1;
        if (lockDepth == 0) {
            FreeStoredValue();
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void EnterLock() {
        Monitor.Enter(LoadStoredValue());
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock() {
        Monitor.Exit(LoadStoredValue());
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        // Enters the monitor only when a lock object exists and reports whether it did, so callers
        // can skip work when there is no lock. Exit with TryExitLock.
        bool entered = false;
        if (HasLockObject()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock() {
        bool exited = false;
        if (HasLockObject()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AcquireLockDepth() {
        // Raises the depth, creating the lock object if needed, and reports whether an object is
        // now stored.
        IncrementLockDepth();
        return HasLockObject();
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLockDepth() {
        DecrementLockDepth();
    }

    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e) {
        delegate*<void> registered = null;
        if (func == null) {
            return -1;
        }
        if (TryEnterLock()) {
            try {
                try {
                    delegate*<void>* begin = (delegate*<void>*) DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* end = (delegate*<void>*) DecodePointer(*__ponexitend_e);
                    // The size arithmetic counts 4 bytes per entry, so used / 4 is the number of
                    // registered entries. Growth starts once the entry count reaches the capacity.
                    int used = (int) ((byte*) end - (byte*) begin);
                    if (*__pexit_list_size - 1 < (uint) (used >> 2)) {
                        try {
                            // Grows by min(capacity, 512) entries. Example: a full list of 32
                            // entries gets a 256-byte block and a capacity of 64, while a capacity
                            // of 1024 grows to 1536.
                            uint bytes = *__pexit_list_size * 4;
                            uint grow = bytes < 2048u ? bytes : 2048u;
                            IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int) (bytes + grow)));
                            // The block may move, so end is rebuilt from the new base plus the old
                            // byte offset before anything is written.
                            end = (delegate*<void>*) ((byte*) block.ToPointer() + used);
                            begin = (delegate*<void>*) block.ToPointer();
                            uint size = *__pexit_list_size;
                            *__pexit_list_size = size + (512u < size ? 512u : size);
                        } catch (OutOfMemoryException) {
                            // The fallback adds room for the four entries the capacity gains.
                            IntPtr block = Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr((int) (*__pexit_list_size * 4 + 16)));
                            end = (delegate*<void>*) ((byte*) block.ToPointer() + used);
                            begin = (delegate*<void>*) block.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }
                    *end = func;
                    end++;
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*) EncodePointer(begin);
                    *__ponexitend_e = (delegate*<void>*) EncodePointer(end);
                } catch (OutOfMemoryException) {
                }
            } finally {
                TryExitLock();
            }
            if (registered != null) {
                return 0;
            }
        }
        return -1;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        // Sets up the module list with 128 bytes, room for 32 entries. It returns 1 only if a lock
        // object exists after the depth is raised, and 0 otherwise.
        int result = 0;
        if (AcquireLockDepth()) {
            IntPtr block = Marshal.AllocHGlobal(128);
            atexitBegin = (delegate*<void>*) EncodePointer(block.ToPointer());
            atexitEnd = atexitBegin;
            atexitListSize = 32u;
            result = 1;
        }
        return result;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain() {
        // Unlike _initatexit_m, returns 1 even when no lock object exists and the app-domain list
        // was not set up.
        if (AcquireLockDepth()) {
            IntPtr block = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    internal static unsafe void FreeFacetNodes(std._Fac_tidy_reg_t* registration) {
        // Pops nodes from the head. The first word of each node is the next pointer, read before
        // the node is destroyed and deleted.
        while (facetNodeList != null) {
            std._Fac_node* node = facetNodeList;
            facetNodeList = *(std._Fac_node**) node;
            DestroyFacetNode(node);
            delete(node);
        }
    }

    internal static unsafe void RegisterFacetCleanup() {
        // Registers FreeFacetNodesAtExit through the module at-exit list, so the facet list is
        // released at exit.
        _atexit_m(&FreeFacetNodesAtExit);
    }

    /// <summary>
    /// Pushes _This at the head of facetNodeList in an 8-byte node. The next pointer goes at offset
    /// 0 and the facet pointer at offset 4.
    /// </summary>
    internal static unsafe void AddFacetNode(std._Facet_base* _This) {
        std._Fac_node* node = (std._Fac_node*) @new(8u);
        std._Fac_node* result;
        bool constructed = false;
        try {
            if (node != null) {
                *(std._Fac_node**) node = facetNodeList;
                *(std._Facet_base**) ((byte*) node + 4) = _This;
                result = node;
            } else {
                result = null;
            }
            constructed = true;
        } finally {
            // This path runs only if the block above throws before setting the flag, and it
            // deletes the freshly allocated node.
            if (!constructed) {
                delete(node);
            }
        }
        facetNodeList = result;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() {
        return typeof(c.ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
        ModuleHandle moduleHandle = GetThisModuleHandle();
        RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int) (void*) methodToken);
        IntPtr pointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>) pointer.ToPointer();
    }
}


namespace err {
    using System;

    /// <summary>
    /// Holds a single static error flag that any code can read or set.
    /// </summary>
    public class errorHelper {
        public static bool _isError;
    }
}


namespace msclr.interop {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Shared by the marshaling helpers below; the static flag starts out true.
    /// </summary>
    internal class context_node_base {
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Keeps the objects created during marshaling so that they can be released together.
    /// </summary>
    internal class marshal_context : IDisposable {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp() {
            // Disposes every IDisposable in the list in insertion order and skips items that are
            // not disposable. The list itself is not cleared.
            LinkedList<object>.Enumerator enumerator = this._clean_up_list.GetEnumerator();
            if (enumerator.MoveNext()) {
                do {
                    IDisposable current = enumerator.Current as IDisposable;
                    if (current != null) {
                        current.Dispose();
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Only explicit disposal cleans up. Dispose(false) does nothing for this class.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.CleanUp();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Owns a native character buffer. Both disposal paths delete the same _ptr.
    /// </summary>
    internal class NativeBuffer : context_node_base, IDisposable {
        private unsafe sbyte* _ptr;

        private unsafe void DisposeBuffer() {
            Module1.DeleteArray(this._ptr);
        }

        private unsafe void FinalizeBuffer() {
            Module1.DeleteArray(this._ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                Module1.DeleteArray(this._ptr);
            } else {
                this.FinalizeBuffer();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class UnmanagedUnicodeString : context_node_base, IDisposable {
        private IntPtr _ip;

        /// <summary>
        /// Copies the string into unmanaged UTF-16 memory and writes its address into the caller's
        /// slot. That address stays valid until this object frees the memory.
        /// </summary>
        public unsafe UnmanagedUnicodeString(char** _to_object, string _from_object) {
            this._ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*) this._ip.ToPointer();
        }

        private void DisposeString() {
            this.FreeString();
        }

        /// <summary>
        /// A zero pointer is skipped. _ip keeps its value after the memory is freed.
        /// </summary>
        private void FreeString() {
            if (this._ip != IntPtr.Zero) {
                Marshal.FreeHGlobal(this._ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.FreeString();
            } else {
                this.FreeString();
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}


namespace std {
    [StructLayout(LayoutKind.Sequential, Size=0x18), UnsafeValueType, NativeCppClass]
    internal struct StdVectorBase {
        /// <summary>
        /// Zeroes the two ints at offsets 16 and 20, tidies target, then assigns source from offset
        /// 0 with uint.MaxValue as the count.
        /// </summary>
        [SpecialName]
        public static unsafe void CopyFromVector(StdVectorBase* target, StdVectorBase* source) {
            *(int*) ((byte*) target + 16) = 0;
            *(int*) ((byte*) target + 20) = 0;
            Module1.StringTidy(target, false, 0u);
            Module1.StringAssign(target, source, 0u, uint.MaxValue);
        }

        [SpecialName]
        public static unsafe void DestroyVector(StdVectorBase* target) {
            // Passing true tells StringTidy to release the target's storage.
            Module1.StringTidy(target, true, 0u);
        }
    }

    [NativeCppClass]
    internal struct AssignNoOpHolder {
        /// <summary>
        /// Copy assignment for this type does nothing, so there is no state to copy.
        /// </summary>
        [SpecialName]
        public static unsafe void AssignNoOp(AssignNoOpHolder* target, AssignNoOpHolder* source) {
        }
    }
}


namespace cv {
    [StructLayout(LayoutKind.Sequential, Size=0x38), NativeCppClass, UnsafeValueType]
    internal struct Mat {
        [SpecialName]
        public static unsafe void CopyFromMat(Mat* target, Mat* source) {
            Module1.MatConstruct(target, source);
        }

        [SpecialName]
        public static unsafe void ReleaseMat(Mat* target) {
            Module1.MatRelease(target);
            // The pointer at offset 44 either points at the inline storage at offset 48 inside
            // target, which needs no freeing, or at a separate block that FastFree releases.
            void* allocated = *(void**) ((byte*) target + 44);
            if (allocated != (void*) ((byte*) target + 48)) {
                Module1.FastFree(allocated);
            }
        }
    }
}


namespace json {
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size=8)]
    internal struct Object {
        [SpecialName]
        public static unsafe void CopyFromObject(Object* target, Object* source) {
            Module1.ObjectCopyConstruct(target, source);
        }
    }
}


[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0xd8)]
internal struct CppDetectorSettings {
    [SpecialName]
    public static unsafe void CopyFromDetectorSettings(CppDetectorSettings* target, CppDetectorSettings* source) {
        Module1.DetectorSettingsCopy(target, source);
    }
}


[StructLayout(LayoutKind.Sequential, Size=0xa8), NativeCppClass, UnsafeValueType]
internal struct FaceStruct {
    [SpecialName]
    public static unsafe void CopyFromFaceStruct(FaceStruct* target, FaceStruct* source) {
        Module1.FaceStructCopy(target, source);
    }

    [SpecialName]
    public static unsafe void ReleaseFaceStruct(FaceStruct* target) {
        Module1.FaceStructRelease(target);
    }
}


[UnsafeValueType, NativeCppClass, StructLayout(LayoutKind.Sequential, Size=80)]
internal struct FaceData {
    [SpecialName]
    public static unsafe void CopyFromFaceData(FaceData* target, FaceData* source) {
        Module1.FaceDataCopy(target, source);
    }

    [SpecialName]
    public static unsafe void ReleaseFaceData(FaceData* target) {
        Module1.StringTidy((std.StdVectorBase*) ((byte*) target + 0x34), true, 0u);
    }
}


[NativeCppClass, UnsafeValueType, StructLayout(LayoutKind.Sequential, Size=0x10c)]
internal struct DetectMode {
    [UnsafeValueType, NativeCppClass, CLSCompliant(false), StructLayout(LayoutKind.Sequential, Size=0x6c)]
    public struct InputDataDetect {
        [SpecialName]
        public static unsafe void CopyFromInputData(DetectMode.InputDataDetect* target, DetectMode.InputDataDetect* source) {
            Module1.InputDataDetectCopy(target, source);
        }

        [SpecialName]
        public static unsafe void ReleaseInputData(DetectMode.InputDataDetect* target) {
            Module1.InputDataDetectRelease(target);
        }
    }
}
