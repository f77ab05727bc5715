// Stand-in: the MSVC runtime, MSVC STL, OpenCV 2.x, SuperEasyJSON and C++/CLI start-up types that
// the err module names. The native originals are not available; each type here is an
// opaque value type (or, for the start-up, a small managed class) so that the module compiles.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass] internal struct _iobuf { }
[NativeCppClass] internal struct _GUID { }
[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass] internal struct CvRect { }
[NativeCppClass] internal struct gcroot { }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

namespace std {
    /// <summary>
    /// These std types have no fields and no size here, so each is a one-byte value type, while the
    /// native string, vector and map hold pointers and sizes. They are usable only through
    /// pointers.
    /// </summary>
    [NativeCppClass] internal struct basic_string { }
    [NativeCppClass] internal struct vector_string { }
    [NativeCppClass] internal struct vector_Value { }
    [NativeCppClass] internal struct map_string_Value { }
    [NativeCppClass] internal struct _Tree_val { }
    [NativeCppClass] internal struct map { }
    [NativeCppClass] internal struct _Tree { }
    [NativeCppClass] internal struct _Tree_node { }
    [NativeCppClass] internal struct ih { }
    [NativeCppClass] internal struct allocator_Value { }
    [NativeCppClass] internal struct vector_Value_iterator { }
    [NativeCppClass] internal struct vector { }
    [NativeCppClass] internal struct bo { }
    [NativeCppClass] internal struct pair_byte_pointers { }
    [NativeCppClass] internal struct less_byte { }
    [NativeCppClass] internal struct dq { }
    [NativeCppClass] internal struct br { }
    [NativeCppClass] internal struct im { }
    [NativeCppClass] internal struct allocator_Mat { }
    [NativeCppClass] internal struct basic_filebuf {
        internal enum _Initfl { _Newfl, _Openfl, _Closefl }
    }
    [NativeCppClass] internal struct basic_streambuf { }
    [NativeCppClass] internal struct codecvt { }
    [NativeCppClass] internal struct codecvt_base { }
    [NativeCppClass] internal struct locale { }
    [NativeCppClass] internal struct basic_fstream { }
    [NativeCppClass] internal struct basic_ios { }
    [NativeCppClass] internal struct _Fac_node { }
    [NativeCppClass] internal struct _Fac_tidy_reg_t { }
    [NativeCppClass] internal struct _Facet_base { }
    [NativeCppClass] internal struct _Container_base0 { }
    [NativeCppClass] internal struct _Container_base12 { }
    [NativeCppClass] internal struct _Iterator_base12 { }
    [NativeCppClass] internal struct _Scalar_ptr_iterator_tag { }
    [NativeCppClass] internal struct _Nonscalar_ptr_iterator_tag { }
    [NativeCppClass] internal struct ig { }
    [NativeCppClass] internal struct ii { }
    [NativeCppClass] internal struct ik { }
    [NativeCppClass] internal struct ij { }
}

namespace cv {
    [StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass] internal struct Size { }
    [StructLayout(LayoutKind.Sequential, Size=32), NativeCppClass] internal struct Scalar { }
    [StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass] internal struct Rect { }
    [StructLayout(LayoutKind.Sequential, Size=0x38), NativeCppClass] internal struct Mat_float { }
    [StructLayout(LayoutKind.Sequential, Size=20), NativeCppClass] internal struct hw { }
    [NativeCppClass] internal struct MatConstIterator { }
    [NativeCppClass] internal struct Ptr { }
}

namespace json {
    [StructLayout(LayoutKind.Sequential, Size=72), NativeCppClass] internal struct Value { }
    [NativeCppClass] internal struct Array { }
    internal enum StackDepthType { InObject, InArray }
}

namespace c {
    [NativeCppClass] internal struct LanguageSupport { }

    internal class ThisModule { }

    internal class ModuleLoadException : Exception {
        public ModuleLoadException(string message) : base(message) { }
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, object nestedException)
            : base(message, innerException) {
            NestedException = nestedException;
        }

        public object NestedException { get; }
    }

    internal class ModuleUninitializer {
        internal static class _ModuleUninitializer {
            // The C++/CLI module runs its uninitializers when the domain unloads or the process exits.
            internal static void AddHandler(EventHandler handler) {
                AppDomain.CurrentDomain.DomainUnload += handler;
                AppDomain.CurrentDomain.ProcessExit += handler;
            }
        }
    }

    internal class Progress {
        internal enum State { Uninitialized, Started, Completed }
    }
}
