/*
 * IsGreaterThan is true only when left is larger and the two are not within a tolerance that grows
 * with their size.
 */
using System;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// Comparisons of layout sizes that ignore rounding differences.
    /// </summary>
    internal static class NumericExtensions
    {
        public static bool IsGreaterThan(double left, double right)
        {
            return left > right && !AreClose(left, right);
        }

        /// <summary>
        /// 100 and 100.0001 differ by 1E-04, under 1.53E-06 × 210.0001 ≈ 3.2E-04, so they count as
        /// close and neither is greater.
        /// </summary>
        private static bool AreClose(double left, double right)
        {
            return left == right || Math.Abs(left - right) < 1.53E-06 * (Math.Abs(left) + Math.Abs(right) + 10.0);
        }
    }
}
