/*
 * Abbreviates a long for display as K, M or B, scaling by powers of a thousand with
 * invariant-culture formatting.
 */
using System.Globalization;

public static class Extensions
{
    public static string ToKMB(this long num)
    {
        if (num > 999999999 || num < -999999999)
        {
            return num.ToString("0,,,.###B", CultureInfo.InvariantCulture);
        }
        if (num > 999999 || num < -999999)
        {
            // Each comma before the decimal point divides by 1000, so 1234567 prints as 1.23M.
            return num.ToString("0,,.##M", CultureInfo.InvariantCulture);
        }
        if (num > 999 || num < -999)
        {
            return num.ToString("0,.#K", CultureInfo.InvariantCulture);
        }

        return num.ToString(CultureInfo.InvariantCulture);
    }
}
