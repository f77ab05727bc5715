/*
 * Checks native SVM routines reached through Module1. The tests cover each kernel type's value for
 * two small sparse vectors, the precomputed kernel, joining two row-pointer arrays, a kernel
 * cache's layout and teardown, and a partition around a guessed median. Inputs are built in
 * managed arrays, pinned with fixed and passed as raw pointers. The tests therefore also pin down
 * native layouts the managed side relies on, such as fields that are each a whole pointer wide.
 */
using System;
using Xunit;

namespace DraraZo.Tests
{
    public unsafe class SvmKernelTests
    {
        /// <summary>
        /// Both node arrays stay pinned for the call. The parameter struct lives on the stack and
        /// is passed by address, so the pointer is valid only inside this block.
        /// </summary>
        private static double Kernel(int kernelType, double[] xs, double[] ys, int degree = 2, double gamma = 0.5, double coef0 = 1.0)
        {
            fixed (svm_node* x = Nodes(xs), y = Nodes(ys))
            {
                svm_parameter param = new svm_parameter { kernel_type = kernelType, degree = degree, gamma = gamma, coef0 = coef0 };
                return Module1.KernelValue(x, y, &param);
            }
        }

        // Sparse nodes from index/value pairs, ended by index -1.
        private static svm_node[] Nodes(double[] pairs)
        {
            // One node per index/value pair plus the end marker; a trailing odd number is dropped
            // by the integer division.
            var nodes = new svm_node[pairs.Length / 2 + 1];
            for (int i = 0; i < pairs.Length / 2; i++)
            {
                nodes[i] = new svm_node { index = (int)pairs[2 * i], value = pairs[2 * i + 1] };
            }
            nodes[pairs.Length / 2].index = -1;
            return nodes;
        }

        // x = {1:2, 2:1}, y = {1:6, 3:3}: they overlap at index 1 only.
        private static double Kernel(int kernelType, int degree = 2) =>
            Kernel(kernelType, new double[] { 1, 2, 2, 1 }, new double[] { 1, 6, 3, 3 }, degree);

        [Fact]
        public void EachKernelTypeGivesItsFormula()
        {
            // dot = 2*6 = 12; squared distance = (2-6)^2 + 1 + 9 = 26;
            // chi-square = (2-6)^2/8 + 1 + 3 = 6; harmonic = 2*6/8 = 1.5.
            Assert.Equal(12.0, Kernel(0), 12);
            // Polynomial: (gamma * dot + coef0)^degree = (0.5 * 12 + 1)^2 = 49.
            Assert.Equal(49.0, Kernel(1), 12);
            // A polynomial of degree zero or below is one.
            Assert.Equal(1.0, Kernel(1, degree: 0), 12);
            // RBF: exp(-gamma * squared distance) = exp(-0.5 * 26) = exp(-13).
            Assert.Equal(Math.Exp(-13.0), Kernel(2), 12);
            // Sigmoid: tanh(gamma * dot + coef0) = tanh(0.5 * 12 + 1) = tanh(7).
            Assert.Equal(Math.Tanh(7.0), Kernel(3), 12);
            // Type 5 is expected at 1 minus twice the chi-square sum of 6.
            Assert.Equal(1.0 - 2 * 6.0, Kernel(5), 12);
            Assert.Equal(1.5, Kernel(6), 12);
            // Type 7 is exp(-gamma * chi-square) = exp(-0.5 * 6) = exp(-3).
            Assert.Equal(Math.Exp(-3.0), Kernel(7), 12);
            // Type 8 gives zero for this pair.
            Assert.Equal(0.0, Kernel(8), 12);
        }

        /// <summary>
        /// The x nodes are {0:1, 1:5.5, 2:7}, so x[2] holds 7.
        /// </summary>
        [Fact]
        public void PrecomputedKernelReadsTheRowAtTheSerialNumber()
        {
            // y[0].value = 2 picks x[2], the third node of the precomputed row.
            Assert.Equal(7.0, Kernel(4, new double[] { 0, 1, 1, 5.5, 2, 7 }, new double[] { 0, 2 }), 12);
        }

        [Fact]
        public void TheRowsOfTwoDataSetsAreJoinedWithAWholePointerEach()
        {
            var values = new double[8];
            fixed (double* value = values)
            {
                // Both arrays are sized in whole pointers with sizeof(double*), so the joined
                // result can be compared entry by entry.
                double** first = (double**)Module1.NewArray((uint)(3 * sizeof(double*)));
                double** second = (double**)Module1.NewArray((uint)(5 * sizeof(double*)));
                // Writing through second - 3 puts rows 3 to 7 at second[0] to second[4].
                for (int i = 0; i < 8; i++)
                {
                    (i < 3 ? first : second - 3)[i] = value + i;
                }

                // The result holds first's three rows followed by second's five, in order, and is
                // freed below with DeleteArray.
                double** joined = Module1.GetDataConcat(first, 3, second, 5);

                for (int i = 0; i < 8; i++)
                {
                    Assert.True(joined[i] == value + i);
                }
                Module1.DeleteArray(joined);
            }
        }

        [Fact]
        public void AKernelCacheKeepsItsHeadsAndItsListInWholePointersAndFreesThem()
        {
            byte* cache = (byte*)Module1.malloc((uint)sizeof(Cache));
            // With 10 rows and 4000 bytes, the int at offset 0 holds the row count.
            Module1.InitCache((Cache*)cache, 10, 4000);
            Assert.Equal(10, *(int*)cache);
            // The second int is the space left: for these arguments, 1000 less 10 times the
            // pointer size.
            Assert.Equal(1000 - 10 * sizeof(void*), *(int*)(cache + 4));
            // The list head comes after the two ints and the heads pointer; an empty list links to
            // itself in both directions.
            byte* list = cache + 8 + sizeof(void*);
            Assert.True(*(byte**)list == list && *(byte**)(list + sizeof(void*)) == list);
            // A column in use: the first head, linked into the list, with its data.
            byte* head = *(byte**)(cache + 8);
            *(byte**)head = list;
            *(byte**)(head + sizeof(void*)) = list;
            *(void**)(head + 2 * sizeof(void*)) = Module1.malloc(64);
            *(byte**)list = head;
            *(byte**)(list + sizeof(void*)) = head;

            // The linked column gives DestroyCache one data block to free besides the heads. The
            // cache block itself came from malloc here and is freed with free.
            Module1.DestroyCache((Cache*)cache);
            Module1.free(cache);
        }

        [Fact]
        public void APartitionAroundTheGuessedMedianGivesTheRunEqualToThePivot()
        {
            // Repeated 5s allow an equal run longer than one byte; result receives the run's start
            // and end pointers.
            byte[] bytes = { 5, 1, 5, 9, 3, 5, 7, 5, 0 };
            byte** result = stackalloc byte*[2];
            fixed (byte* first = bytes)
            {
                Module1.PartitionByMedianGuess((std.pair_byte_pointers*)result, first, first + bytes.Length, default(std.less_byte));

                Assert.True(first <= result[0] && result[0] < result[1] && result[1] <= first + bytes.Length);
                byte pivot = *result[0];
                for (byte* b = first; b < first + bytes.Length; b++)
                {
                    // Bytes before the run must be below the pivot, bytes inside it equal to it,
                    // and bytes after it above it.
                    Assert.True(b < result[0] ? *b < pivot : b < result[1] ? *b == pivot : *b > pivot);
                }
            }
        }

    }
}
