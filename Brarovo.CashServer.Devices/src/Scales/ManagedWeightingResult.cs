/*
 * Immutable weight reading whose value, stability state and unit are set only by the constructor
 * and combined by ToString for display.
 */
using System.Globalization;

namespace Brarovo.CashServer.Devices.Scales
{
    public enum ManagedWeightingState
    {
        Stable,
        Unstable,
        /// <summary>
        /// NciEcrSerializer reports this for a wrong unit or an unparsable number.
        /// </summary>
        Unverfified
    }

    public enum ManagedUnitweight
    {
        Kilogramm
    }

    /// <summary>
    /// A weight as a scale driver reports it.
    /// </summary>
    public sealed class ManagedWeightingResult
    {
        public ManagedWeightingResult(double weight, ManagedWeightingState state, ManagedUnitweight unit)
        {
            Weight = weight;
            State = state;
            Unit = unit;
        }

        public double Weight { get; private set; }

        public ManagedWeightingState State { get; private set; }

        public ManagedUnitweight Unit { get; private set; }

        /// <summary>
        /// For example "1.25 Kilogramm, Stable".
        /// </summary>
        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal separator, so 1.25 never prints as 1,25
            // under another locale.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}, {2}", Weight, Unit, State);
        }
    }
}
