// Stand-in: the C++/CLI start-up state and the msvcm helpers of the err module (module
// initialisation flags, the atexit lists, the global lock object and the readline buffer). The
// native start-up code is not available; the flags start as a module that has not yet been
// initialised, and the lock and atexit helpers do their work in managed code.
using System;
using System.Runtime.InteropServices;

internal partial class Module1 {
    internal static unsafe sbyte* readLineBuffer;
    internal static int readLineBufferSize;
    internal static int initialConversionState;
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool appExitPending, startupFinished, isInitialized, unloadHandled, needsCExit;
    internal static int unloadPending, unloadStarted, activeThreadCount, lockDepth;
    internal static c.Progress.State writeProgressState, readProgressState, parseProgressState, loadProgressState;
    internal static unsafe void* storedValueHandle;
    internal static unsafe delegate*<void>* atexitBegin, atexitEnd, __onexitbegin_app_domain, __onexitend_app_domain;
    internal static uint atexitListSize, __exit_list_size_app_domain;
    internal static unsafe std._Fac_node* facetNodeList;

    internal static bool IsDefaultDomain() {
        return AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    internal static bool IsModuleInitialized() {
        return isInitialized;
    }

    internal static void RunDefaultDomainInitializers() {
    }

    internal static unsafe void InitializeLanguageSupport(c.LanguageSupport* support) {
        isInitialized = true;
    }

    // Runs the functions registered through _atexit_m, newest first.
    internal static unsafe void RunAtexitFunctions() {
        if (atexitBegin == null) {
            return;
        }
        delegate*<void>* begin = (delegate*<void>*) DecodePointer(atexitBegin);
        delegate*<void>* end = (delegate*<void>*) DecodePointer(atexitEnd);
        while (end > begin) {
            end--;
            (*end)();
        }
        atexitEnd = atexitBegin;
    }

    internal static void _app_exit_callback() {
    }

    internal static void _exit_callback() {
    }

    internal static void _cexit() {
        RunAtexitFunctions();
    }

    internal static unsafe int _atexit_m(delegate*<void> func) {
        if (atexitBegin == null) {
            _initatexit_m();
        }
        fixed (uint* size = &atexitListSize)
        fixed (delegate*<void>** end = &atexitEnd)
        fixed (delegate*<void>** begin = &atexitBegin) {
            return _atexit_helper(func, size, end, begin);
        }
    }

    internal static unsafe void FreeFacetNodesAtExit() {
        FreeFacetNodes(null);
    }

    // The facets themselves are native objects of the MSVC library; only the node is released.
    internal static unsafe void DestroyFacetNode(std._Fac_node* node) {
    }

    internal static unsafe void StoreValue(object value) {
        storedValueHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static unsafe object LoadStoredValue() {
        return storedValueHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(storedValueHandle)).Target;
    }

    internal static unsafe void FreeStoredValue() {
        if (storedValueHandle != null) {
            GCHandle.FromIntPtr(new IntPtr(storedValueHandle)).Free();
            storedValueHandle = null;
        }
    }
}
