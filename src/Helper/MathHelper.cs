using System;

namespace ElraBex.Helper;

public static class MathHelper
{
    /// <summary>
    ///     Compares two double values to a certain level of precision.
    /// </summary>
    /// <param name="valueA">One of the values to be compared.</param>
    /// <param name="valueB">One of the values to be compared.</param>
    /// <param name="digitsOfPrecision">
    ///     Number of digits of precision to compare the values. Negative numbers are less
    ///     precise while positive numbers are more precise.
    /// </param>
    /// <returns>
    ///     True if the difference between the values is less than 1 divided by 10 to the power of the number of digits of
    ///     precision.
    /// </returns>
    public static bool AreEquivalent(double valueA, double valueB, int digitsOfPrecision)
    {
        // The digits value sets the tolerance: 2 gives 0.01, and -1 gives 10.
        var threshold = 1.0 / Math.Pow(10, digitsOfPrecision);

        // The comparison is strict, so a difference exactly equal to the threshold counts as not
        // equivalent.
        return Math.Abs(valueA - valueB) < threshold;
    }

    /// <summary>
    /// Only the first numberElements items are scanned; a negative or too-large count means the
    /// whole array. A count of 0 or 1 still returns array[0] for both.
    /// </summary>
    public static (T min, T max) GetMinMax<T>(T[] array, int numberElements = -1) where T : IComparable
    {
        if (array.Length == 0)
        {
            throw new InvalidOperationException("Array cannot be empty");
        }

        var elements = numberElements; // we only want to search within and not loop entire sized array.
        if (numberElements < 0 || array.Length < numberElements)
        {
            elements = array.Length;
        }

        var min = array[0];
        var max = array[0];

        for (var i = 1; i < elements; i++)
        {
            if (array[i].CompareTo(min) < 0)
            {
                min = array[i];
            }

            if (array[i].CompareTo(max) > 0)
            {
                max = array[i];
            }
        }
        return (min, max);
    }
}
