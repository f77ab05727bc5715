using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The libsvm and detector value types of this module. Only the fields the code reads are
// declared; the others stay opaque.

[StructLayout(LayoutKind.Sequential, Size=16), NativeCppClass]
internal struct svm_node {
    public int index;
    public double value;
}

[NativeCppClass]
internal struct svm_parameter {
    public int svm_type;
    public int kernel_type;
    public int degree;
    public double gamma;
    public double coef0;
}

[NativeCppClass]
internal struct svm_model {
    public svm_parameter param;
    public int nr_class;
}

[NativeCppClass]
internal unsafe struct SVC_Q {
    public double* QD;
}

[NativeCppClass]
internal unsafe struct ONE_CLASS_Q {
    public double* QD;
}

[NativeCppClass]
internal unsafe struct SVR_Q {
    public double* QD;
}

// Sized for the pointers that InitCache writes: a head is four pointers' worth.
[StructLayout(LayoutKind.Sequential), NativeCppClass]
internal unsafe struct Cache {
    public int l;
    public int size;
    public head_t* head;
    public head_t lru_head;

    [StructLayout(LayoutKind.Sequential), NativeCppClass]
    internal unsafe struct head_t {
        public head_t* prev;
        public head_t* next;
        public void* data;
        public int len;
    }
}

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
internal struct PetValidator {
}
