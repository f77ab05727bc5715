// Stand-in: the C runtime functions the err module calls. The memory functions work on
// unmanaged memory for real; the FILE functions call the C library of the machine; EncodePointer
// and DecodePointer obscure a pointer with a per-process cookie as the Windows ones do.
using System;
using System.Runtime.InteropServices;

internal partial class Module1 {
    private static readonly long pointerCookie = new Random().Next(1, int.MaxValue);

    internal static unsafe void* malloc(uint size) {
        // When AllocHGlobal cannot get the memory it throws OutOfMemoryException, so this malloc,
        // and calloc and realloc built on it, never return null the way C malloc and realloc do on
        // failure.
        return Marshal.AllocHGlobal((IntPtr) Math.Max(size, 1u)).ToPointer();
    }

    internal static unsafe void* calloc(uint count, uint size) {
        byte* memory = (byte*) malloc(count * size);
        for (uint i = 0; i < count * size; i++) {
            memory[i] = 0;
        }
        return memory;
    }

    internal static unsafe void* realloc(void* memory, uint size) {
        return memory == null ? malloc(size) : Marshal.ReAllocHGlobal((IntPtr) memory, (IntPtr) Math.Max(size, 1u)).ToPointer();
    }

    internal static unsafe void free(void* memory) {
        if (memory != null) {
            Marshal.FreeHGlobal((IntPtr) memory);
        }
    }

    internal static unsafe void free(int memory) {
        free((void*) memory);
    }

    internal static unsafe void* @new(uint size) {
        return malloc(size);
    }

    internal static unsafe void delete(void* memory) {
        free(memory);
    }

    internal static unsafe void delete(int memory) {
        free(memory);
    }

    // Placement delete: the storage belongs to the caller, so nothing is freed.
    internal static unsafe void delete(void* memory, void* place) {
    }

    internal static unsafe void* NewArray(uint size) {
        return malloc(size);
    }

    internal static unsafe void DeleteArray(void* memory) {
        free(memory);
    }

    internal static void ThrowBadAlloc() {
        throw new OutOfMemoryException("bad allocation");
    }

    internal static unsafe void* memmove(void* destination, void* source, uint count) {
        Buffer.MemoryCopy(source, destination, count, count);
        return destination;
    }

    internal static unsafe void* memchr(void* memory, int value, uint count) {
        byte* bytes = (byte*) memory;
        for (uint i = 0; i < count; i++) {
            if (bytes[i] == (byte) value) {
                return bytes + i;
            }
        }
        return null;
    }

    internal static unsafe sbyte* strrchr(sbyte* text, int character) {
        sbyte* found = null;
        for (; ; text++) {
            if (*text == (sbyte) character) {
                found = text;
            }
            if (*text == 0) {
                return found;
            }
        }
    }

    internal static unsafe void* EncodePointer(void* pointer) {
        return (void*) ((long) pointer ^ pointerCookie);
    }

    internal static unsafe void* DecodePointer(void* pointer) {
        return (void*) ((long) pointer ^ pointerCookie);
    }

    [DllImport("libc", EntryPoint = "fgets")]
    internal static extern unsafe sbyte* fgets(sbyte* buffer, int count, _iobuf* file);

    [DllImport("libc", EntryPoint = "ungetc")]
    internal static extern unsafe int ungetc(int character, _iobuf* file);

    [DllImport("libc", EntryPoint = "setvbuf")]
    internal static extern unsafe int setvbuf(_iobuf* file, sbyte* buffer, int mode, uint size);

    [DllImport("libc", EntryPoint = "flockfile")]
    internal static extern unsafe void _lock_file(_iobuf* file);

    [DllImport("libc", EntryPoint = "funlockfile")]
    internal static extern unsafe void _unlock_file(_iobuf* file);
}
