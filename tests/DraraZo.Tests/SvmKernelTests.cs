using System;
using Xunit;

namespace DraraZo.Tests
{
    public unsafe class SvmKernelTests
    {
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
            Assert.Equal(49.0, Kernel(1), 12);
            Assert.Equal(Math.Exp(-13.0), Kernel(2), 12);
            Assert.Equal(Math.Tanh(7.0), Kernel(3), 12);
            Assert.Equal(1.0 - 2 * 6.0, Kernel(5), 12);
            Assert.Equal(1.5, Kernel(6), 12);
            Assert.Equal(Math.Exp(-3.0), Kernel(7), 12);
            Assert.Equal(0.0, Kernel(8), 12);
        }

        [Fact]
        public void PrecomputedKernelReadsTheRowAtTheSerialNumber()
        {
            // y[0].value = 2 picks x[2], the third node of the precomputed row.
            Assert.Equal(7.0, Kernel(4, new double[] { 0, 1, 1, 5.5, 2, 7 }, new double[] { 0, 2 }), 12);
        }

        [Fact]
        public void PolynomialOfDegreeZeroOrBelowIsOne()
        {
            Assert.Equal(1.0, Kernel(1, degree: 0), 12);
            Assert.Equal(1.0, Kernel(1, degree: -2), 12);
            Assert.Equal(343.0, Kernel(1, degree: 3), 12);
        }
    }
}
