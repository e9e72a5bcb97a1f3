/*
 * Turns the fixed-length weight reply into a ManagedWeightingResult, which is always in kilograms.
 */
using System;
using System.Globalization;
using System.Text;

namespace Brarovo.CashServer.Devices.Scales.NciEcr
{
    public static class NciEcrSerializer
    {
        public static readonly byte[] GetWeightCmd = new byte[] {0x57, 0x0D}; // W<CR> 
        public const int GetWeightResponseLength = 16;
        
        /// <summary>
        /// A '.' at index 3 marks a readable weight: bytes 1 to 6 are parsed as the number and
        /// bytes 7 to 8 as the unit, so "01.234" followed by "KG" gives 1.234, Stable. Without the
        /// dot the state is Unstable, while another unit or a parse failure gives Unverfified. The
        /// weight stays 0 in every case except Stable.
        /// </summary>
        public static ManagedWeightingResult Deserialize(byte[] data)
        {
            var curWeight = 0.0;
            var state = ManagedWeightingState.Unverfified;

            if (data[3] == 0x2E)
            {
                var unit = Encoding.ASCII.GetString(data, 7, 2);

                if (unit == "KG")
                {
                    try
                    {
                        curWeight = Convert.ToDouble(Encoding.ASCII.GetString(data, 1, 6), CultureInfo.InvariantCulture);

                        state = ManagedWeightingState.Stable;
                    }
                    catch (FormatException)
                    {
                        state = ManagedWeightingState.Unverfified;
                    }
                    catch (OverflowException)
                    {
                        state = ManagedWeightingState.Unverfified;
                    }
                }
            }
            else
            {
                state = ManagedWeightingState.Unstable;
            }

            return new ManagedWeightingResult(curWeight, state, ManagedUnitweight.Kilogramm);
        }
    }
}
