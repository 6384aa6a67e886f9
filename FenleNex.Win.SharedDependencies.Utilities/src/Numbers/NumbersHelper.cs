/*
 * Tests integers against a range and strings against a positive-integer pattern, and draws random
 * integers; every helper shares the ref branch, status and reserved triple, and the range test
 * comes in separate steps that pick a branch from the lower bound, check the upper bound, or
 * return false.
 */
using System;
using System.Text.RegularExpressions;

namespace FenleNex.Win.SharedDependencies.Utilities.Numbers;

public static class NumbersHelper
{
    /// <summary>
    /// Accepts only digits with no leading zero, so "42" matches while "0", "007" and "-5" do not.
    /// </summary>
    private static readonly Regex _regex = new Regex(@"^[1-9][0-9]*$");

    private static nint[] DispatchTable;

    private static bool ReturnOutOfRange(ref int branch, ref int status, ref int reserved, int value, int min, int max)
    {
        status = 0;
        return false;
    }

    private static bool CheckUpperBound(ref int branch, ref int status, ref int reserved, int value, int min, int max)
    {
        bool b = value <= max;
        status = 0;
        return b;
    }

    private static bool SelectLowerBoundBranch(ref int branch, ref int status, ref int reserved, int value, int min, int max)
    {
        branch = value < min ? 3 : 2;
        return default;
    }

    private static bool IsNotPositiveNumber(ref int branch, ref int status, ref int reserved, string text)
    {
        bool result = !_regex.IsMatch(text);
        status = 0;
        return result;
    }

    private static int NextRandom(ref int branch, ref int status, ref int reserved, int min, int max)
    {
        // The upper bound is exclusive, so Next(1, 6) yields 1 to 5.
        int value = new Random().Next(min, max);
        status = 2;
        return value;
    }
}
