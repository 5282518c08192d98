/*
 * Computes a read resolution test circle code from meter size, units, dial count and endpoint
 * type. CalculateMultiplier looks up a power in a table indexed by meter size and units and turns
 * it into a power of ten adjusted by the dial count. DetermineTestCircleCode chooses one of three
 * lookup maps by endpoint type and uses the multiplier, together with the units for two of them,
 * as the key.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    using System;
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.Orion;

    /// <summary>
    /// Read resolution test circle code calculator
    /// </summary>
    public static class ReadResolutionCalculator
    {
        /// <summary>
        /// 40 rows indexed by meter size and 6 columns indexed by units; every entry in row 0 is
        /// the sentinel -128.
        /// </summary>
        private static sbyte[,] testCircleMap
            = {
                  { -128, -128, -128, -128, -128, -128 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -1 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 3, 4, 4, 4, 0 }, 
                  { 1, 3, 4, 4, 4, 0 }, 
                  { 1, 3, 4, 4, 4, 0 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { 1, 3, 4, 4, 4, -1 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { -1, 0, 1, 1, 2, -1 }, 
                  { 0, 1, 2, 2, 3, -2 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { 0, 1, 2, 2, 3, -1 }, 
                  { -1, 0, 1, 1, 2, -3 }, 
                  { 1, 2, 3, 3, 4, -1 }, 
                  { -1, 0, 1, 1, 2, -3 }
              };

        /// <summary>
        /// Built with a factory that yields -1 for a key, the value DetermineTestCircleCode returns
        /// when no code is found.
        /// </summary>
        private static LazyDictionary<MultiplerUnitKey, int> adeCodeMap
            = new LazyDictionary<MultiplerUnitKey, int>(key => -1)
                  {
                      { new MultiplerUnitKey(10, 2), 48 }, 
                      { new MultiplerUnitKey(100, 2), 49 }, 
                      { new MultiplerUnitKey(1000, 2), 50 }, 
                      { new MultiplerUnitKey(10000, 2), 51 }, 
                      { new MultiplerUnitKey(1, 1), 65 }, 
                      { new MultiplerUnitKey(10, 1), 66 }, 
                      { new MultiplerUnitKey(100, 1), 67 }, 
                      { new MultiplerUnitKey(1000, 1), 68 }, 
                      { new MultiplerUnitKey(.1, 0), 96 }, 
                      { new MultiplerUnitKey(1, 0), 97 }, 
                      { new MultiplerUnitKey(10, 0), 98 }, 
                      { new MultiplerUnitKey(100, 0), 99 }, 
                  };

        public static LazyDictionary<MultiplerUnitKey, int> rtrCodeMap
            = new LazyDictionary<MultiplerUnitKey, int>(key => -1)
                  {
                      { new MultiplerUnitKey(1, 2), 1 }, 
                      { new MultiplerUnitKey(10, 2), 2 }, 
                      { new MultiplerUnitKey(100, 2), 3 }, 
                      { new MultiplerUnitKey(1000, 2), 4 }, 
                      { new MultiplerUnitKey(.1, 1), 5 }, 
                      { new MultiplerUnitKey(1, 1), 6 }, 
                      { new MultiplerUnitKey(10, 1), 7 }, 
                      { new MultiplerUnitKey(100, 1), 8 }, 
                      { new MultiplerUnitKey(.001, 0), 9 }, 
                      { new MultiplerUnitKey(.01, 0), 10 }, 
                      { new MultiplerUnitKey(.1, 0), 11 }, 
                      { new MultiplerUnitKey(1, 0), 12 }, 
                      { new MultiplerUnitKey(10, 0), 13 }, 
                  };

        public static LazyDictionary<double, int> electronicCodeMap
            = new LazyDictionary<double, int>(key => -1)
                  {
                      { 0.001, 52 }, 
                      { 0.01, 53 }, 
                      { 0.1, 54 }, 
                      { 1, 55 }, 
                      { 10, 56 }, 
                      { 100, 57 }, 
                      { 1000, 58 }, 
                      { 10000, 59 }, 
                  };

        /// <summary>
        /// Calculates the multipler.
        /// </summary>
        /// <param name="meterSize">Size of the meter.</param>
        /// <param name="units">The units.</param>
        /// <param name="dials">The dials.</param>
        /// <returns>the multipler</returns>
        public static double CalculateMultiplier(int meterSize, int units, int dials)
        {
            // Meter sizes of 40 or more, or units above 5, fall outside the table and give a
            // multiplier of 1.
            if (meterSize >= testCircleMap.GetLength(0) || units > 5)
            {
                return 1;
            }

            var power = testCircleMap[meterSize, units];
            if (power == -128)
            {
                return 1;
            }

            // Example: meterSize 17, units 1 gives power 3; with 6 dials, 10^(3+6-6) = 1000.
            return Math.Pow(10, power + 6 - dials);
        }

        /// <summary>
        /// Determines the test circle code.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="meterSize">Size of the meter.</param>
        /// <param name="units">The units.</param>
        /// <param name="dials">The dials.</param>
        /// <returns>Test circle code</returns>
        public static int DetermineTestCircleCode(EndpointType type, int meterSize, int units, int? dials)
        {
            int testCircle = -1;
            double multipler;
            // CellularV5 and IQES take this branch only with exactly 6 dials; with any other
            // non-null dial count they fall through to the electronic map below. Example:
            // meterSize 17, units 1, 6 dials gives 1000, and the key (1000, 1) maps to 68.
            if ((type == EndpointType.OrionCellularV5 || type == EndpointType.OrionIQES) && dials == 6)
            {
                multipler = CalculateMultiplier(meterSize, units, dials.Value);
                testCircle = adeCodeMap[new MultiplerUnitKey(multipler, units)];
            }
            else if (type == EndpointType.OrionMTR || type == EndpointType.OrionME)
            {
                // The dial count is fixed at 7 for these types, whatever dials holds. Example:
                // meterSize 14, units 2 gives 10^(3+6-7) = 100, and the key (100, 2) maps to 3.
                multipler = CalculateMultiplier(meterSize, units, 7);
                testCircle = rtrCodeMap[new MultiplerUnitKey(multipler, units)];
            }
            else if (dials != null)
            {
                // Keyed on the multiplier alone, without units. Example: meterSize 8, units 0, 4
                // dials gives 10^(0+6-4) = 100, which maps to 57.
                return electronicCodeMap[ReadResolutionCalculator.CalculateMultiplier(meterSize, units, dials.Value)];
            }

            // Still -1 when dials is null for a type outside the MTR and ME branch.
            return testCircle;
        }
    }

    /// <summary>
    /// A lookup key pairing a multiplier (Type) with a unit code (Name); the constructor assigns
    /// its "type" argument to Type and its "name" argument to Name.
    /// </summary>
    public class MultiplerUnitKey : IEquatable<MultiplerUnitKey>
    {
        public MultiplerUnitKey(double type, int name)
        {
            this.Name = name;
            this.Type = type;
        }

        public int Name { get; private set; }

        public double Type { get; private set; }

        public bool Equals(MultiplerUnitKey other)
        {
            // Equal when it is the same reference, or when other is non-null and both Type and
            // Name match exactly.
            return other == this || (other != null && other.Type == this.Type && Equals(other.Name, this.Name));
        }

        public override int GetHashCode()
        {
            // Hashes the text "Type;Name", so two keys with equal Type and Name produce the same
            // hash.
            return string.Format("{0};{1}", this.Type, this.Name).GetHashCode();
        }
    }
}
