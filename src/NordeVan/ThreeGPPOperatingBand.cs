/*
 * Converts between operating-band numbers, frequency ranges and five 16-bit bit-mask fields, which
 * the trace output labels 0x3, 0x8, 0x9, 0xA and 0xB. Every method reads the one static bandTable.
 * A row's band number decides which field it belongs to, and its bitValue decides the bit within
 * that field. When a later field is non-zero, the builders set a chaining bit in an earlier one:
 * ExtB sets 0x8000 in ExtA, ExtA sets 0x8000 in Ext9, Ext9 sets 0x8000 in the first field, and
 * Ext8 sets 0x4000 in the first field. GetLowHighFreqForOperatingBand walks the table by fixed
 * index ranges, so it depends on the row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows;

namespace NordeVan
{
    internal class ThreeGPPOperatingBand
    {
        /// <summary>
        /// One row of the band table. The UL and DL edges use the same unit as the frequencies
        /// passed to GetOperatingBandBitValue. bitValue only has meaning within the field chosen by
        /// bandNumber.
        /// </summary>
        private struct OP_BAND_TABLE
        {
            public string bandUTRA;
            public int bandNumber;
            public double UL_Low;
            public double UL_High;
            public double DL_Low;
            public double DL_High;
            public uint bitValue;


        }
        /// <summary>
        /// Row order matters. Indices 0–13 hold bands 1–14, indices 14–27 hold bands 17–30, and
        /// indices 28–42 hold bands 31–44 and then 65. Rows with UL 0 are matched on their DL range
        /// alone. The same bitValue repeats across groups, for example 0x0004 for bands 4, 17, 35,
        /// 45 and 52.
        /// </summary>
        private static OP_BAND_TABLE[] bandTable = new OP_BAND_TABLE[] { 
            new OP_BAND_TABLE { bandUTRA = "I", bandNumber = 1, UL_Low = 1920.0, UL_High = 1980.0,DL_Low = 2110.0, DL_High = 2170.0,bitValue = (uint)0x0020 },
            new OP_BAND_TABLE { bandUTRA = "II", bandNumber = 2, UL_Low = 1850.0, UL_High = 1910.0,DL_Low = 1930.0, DL_High = 1990.0,bitValue = (uint)0x0010 },
            new OP_BAND_TABLE { bandUTRA = "III", bandNumber = 3, UL_Low = 1710.0, UL_High = 1785.0,DL_Low = 1805.0, DL_High = 1880.0,bitValue = (uint)0x0008 },
            new OP_BAND_TABLE { bandUTRA = "IV", bandNumber = 4, UL_Low = 1710.0, UL_High = 1755.0,DL_Low = 2110.0, DL_High = 2155.0,bitValue = (uint)0x0004 },
            new OP_BAND_TABLE { bandUTRA = "V", bandNumber = 5, UL_Low = 824.0, UL_High = 849.0,DL_Low = 869.0, DL_High = 894.0,bitValue = (uint)0x0002 },
            new OP_BAND_TABLE { bandUTRA = "VI", bandNumber = 6, UL_Low = 830.0, UL_High = 840.0,DL_Low = 875.0, DL_High = 885.0,bitValue = (uint)0x0001 },
            new OP_BAND_TABLE { bandUTRA = "VII", bandNumber = 7, UL_Low = 2500.0, UL_High = 2570.0,DL_Low = 2620.0, DL_High = 2690.0,bitValue = (uint)0x0040 },
            new OP_BAND_TABLE { bandUTRA = "VIII", bandNumber = 8, UL_Low = 880.0, UL_High = 915.0,DL_Low = 925.0, DL_High = 960.0,bitValue = (uint)0x0080 },
            new OP_BAND_TABLE { bandUTRA = "IX", bandNumber = 9, UL_Low = 1749.9, UL_High = 1784.9,DL_Low = 1844.9, DL_High = 1879.9,bitValue = (uint)0x0100 },
            new OP_BAND_TABLE { bandUTRA = "X", bandNumber = 10, UL_Low = 1710.0, UL_High = 1770.0,DL_Low = 2110.0, DL_High = 2170.0,bitValue = (uint)0x0200 },
            new OP_BAND_TABLE { bandUTRA = "XI", bandNumber = 11, UL_Low = 1427.9, UL_High = 1447.9,DL_Low = 1475.9, DL_High = 1495.9,bitValue = (uint)0x0400 },
            new OP_BAND_TABLE { bandUTRA = "XII", bandNumber = 12, UL_Low = 699.0, UL_High = 716.0,DL_Low = 729.0, DL_High = 746.0,bitValue = (uint)0x0800 },
            new OP_BAND_TABLE { bandUTRA = "XIII", bandNumber = 13, UL_Low = 777.0, UL_High = 787.0,DL_Low = 746.0, DL_High = 756.0,bitValue = (uint)0x1000 },
            new OP_BAND_TABLE { bandUTRA = "XIV", bandNumber = 14, UL_Low = 788.0, UL_High = 798.0,DL_Low = 758.0, DL_High = 768.0,bitValue = (uint)0x2000 },
            new OP_BAND_TABLE { bandUTRA = "XVII", bandNumber = 17, UL_Low = 704.0, UL_High = 716.0,DL_Low = 734.0, DL_High = 746.0,bitValue = (uint)0x0004 },
            new OP_BAND_TABLE { bandUTRA = "XVIII", bandNumber = 18, UL_Low = 815.0, UL_High = 830.0,DL_Low = 860.0, DL_High = 875.0,bitValue = (uint)0x0008 },
            new OP_BAND_TABLE { bandUTRA = "XIX", bandNumber = 19, UL_Low = 830.0, UL_High = 845.0,DL_Low = 875.0, DL_High = 890.0,bitValue = (uint)0x0010 },
            new OP_BAND_TABLE { bandUTRA = "XX", bandNumber = 20, UL_Low = 832.0, UL_High = 862.0,DL_Low = 791.0, DL_High = 821.0,bitValue = (uint)0x0020 },
            new OP_BAND_TABLE { bandUTRA = "XXI", bandNumber = 21, UL_Low = 1447.9, UL_High = 1462.9,DL_Low = 1495.9, DL_High = 1510.9,bitValue = (uint)0x0040 },
            new OP_BAND_TABLE { bandUTRA = "XXII", bandNumber = 22, UL_Low = 3410.0, UL_High = 3490.0,DL_Low = 3510.0, DL_High = 3590.0,bitValue = (uint)0x0080 },
            new OP_BAND_TABLE { bandUTRA = "23", bandNumber = 23, UL_Low = 2000.0, UL_High = 2020.0,DL_Low = 2180.0, DL_High = 2200.0,bitValue = (uint)0x0100 },
            new OP_BAND_TABLE { bandUTRA = "24", bandNumber = 24, UL_Low = 1626.5, UL_High = 1660.5,DL_Low = 1525.0, DL_High = 1559.0,bitValue = (uint)0x0200 },
            new OP_BAND_TABLE { bandUTRA = "XXV", bandNumber = 25, UL_Low = 1850.0, UL_High = 1915.0,DL_Low = 1930.0, DL_High = 1995.0,bitValue = (uint)0x0400 },
            new OP_BAND_TABLE { bandUTRA = "XXVI", bandNumber = 26, UL_Low = 814.0, UL_High = 849.0,DL_Low = 859.0, DL_High = 894.0,bitValue = (uint)0x0800 },
            new OP_BAND_TABLE { bandUTRA = "27", bandNumber = 27, UL_Low = 807.0, UL_High = 824.0,DL_Low = 852.0, DL_High = 869.0,bitValue = (uint)0x1000 },
            new OP_BAND_TABLE { bandUTRA = "28", bandNumber = 28, UL_Low = 703.0, UL_High = 748.0,DL_Low = 758.0, DL_High = 803.0,bitValue = (uint)0x2000 },
            new OP_BAND_TABLE { bandUTRA = "29", bandNumber = 29, UL_Low = 0, UL_High = 0,DL_Low = 717.0, DL_High = 728.0,bitValue = (uint)0x4000 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "30", bandNumber = 30, UL_Low = 2305.0, UL_High = 2315.0,DL_Low = 2350.0, DL_High = 2360.0,bitValue = (uint)0x8000 },
            new OP_BAND_TABLE { bandUTRA = "31", bandNumber = 31, UL_Low = 452.5, UL_High= 457.5,DL_Low = 462.5, DL_High = 467.5,bitValue = (uint)0x1000 },
            new OP_BAND_TABLE { bandUTRA = "32", bandNumber = 32, UL_Low = 0.0, UL_High = 0.0,DL_Low = 1452.0, DL_High = 1496.0,bitValue = (uint)0x2000 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "33", bandNumber = 33, UL_Low = 1900.0, UL_High = 1920.0,DL_Low = 1900.0, DL_High = 1920.0,bitValue = (uint)0x0001 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "34", bandNumber = 34, UL_Low = 2010.0, UL_High = 2025.0,DL_Low = 2010.0, DL_High = 2025.0,bitValue = (uint)0x0002 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "35", bandNumber = 35, UL_Low = 1850.0, UL_High = 1910.0,DL_Low = 1850.0, DL_High = 1910.0,bitValue = (uint)0x0004 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "36", bandNumber = 36, UL_Low = 1930.0, UL_High = 1990.0,DL_Low = 1930.0, DL_High = 1990.0,bitValue = (uint)0x0008 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "37", bandNumber = 37, UL_Low = 1910.0, UL_High = 1930.0,DL_Low = 1910.0, DL_High = 1930.0,bitValue = (uint)0x0010 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "38", bandNumber = 38, UL_Low = 2570.0, UL_High = 2620.0,DL_Low = 2570.0, DL_High = 2620.0,bitValue = (uint)0x0020 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "39", bandNumber = 39, UL_Low = 1880.0, UL_High = 1920.0,DL_Low = 1880.0, DL_High = 1920.0,bitValue = (uint)0x0040 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "40", bandNumber = 40, UL_Low = 2300.0, UL_High = 2400.0,DL_Low = 2300.0, DL_High = 2400.0,bitValue = (uint)0x0080 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "41", bandNumber = 41, UL_Low = 2496.0, UL_High = 2690.0,DL_Low = 2496.0, DL_High = 2690.0,bitValue = (uint)0x0100 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "42", bandNumber = 42, UL_Low = 3400.0, UL_High = 3600.0,DL_Low = 3400.0, DL_High = 3600.0,bitValue = (uint)0x0200 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "43", bandNumber = 43, UL_Low = 3600.0, UL_High = 3800.0,DL_Low = 3600.0, DL_High = 3800.0,bitValue = (uint)0x0400 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "44", bandNumber = 44, UL_Low = 703.0, UL_High = 803.0,DL_Low = 703.0, DL_High = 803.0,bitValue = (uint)0x0800 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "65", bandNumber = 65, UL_Low = 1920.0, UL_High = 2010.0,DL_Low = 2110.0, DL_High = 2200.0,bitValue = (uint)0x4000 },
            new OP_BAND_TABLE { bandUTRA = "66", bandNumber = 66, UL_Low = 1710.0, UL_High = 1780.0,DL_Low = 2110.0, DL_High = 2200.0,bitValue = (uint)0x0001 },
            new OP_BAND_TABLE { bandUTRA = "67", bandNumber = 67, UL_Low = 0, UL_High = 0,DL_Low = 738.0, DL_High = 758.0,bitValue = (uint)0x0002 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "45", bandNumber = 45, UL_Low = 1447.0, UL_High = 1467.0,DL_Low = 1447.0, DL_High = 1467.0,bitValue = (uint)0x0004 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "68", bandNumber = 68, UL_Low = 698.0, UL_High = 728.0,DL_Low = 753.0, DL_High = 783.0,bitValue = (uint)0x0008 },
            new OP_BAND_TABLE { bandUTRA = "46", bandNumber = 46, UL_Low = 5150.0, UL_High = 5925.0,DL_Low = 5150.0, DL_High = 5925.0,bitValue = (uint)0x0010 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "70", bandNumber = 70, UL_Low = 1695.0, UL_High = 1710.0,DL_Low = 1995.0, DL_High = 2020.0,bitValue = (uint)0x0020 },
            new OP_BAND_TABLE { bandUTRA = "69", bandNumber = 69, UL_Low = 0, UL_High = 0,DL_Low = 2570.0, DL_High = 2620.0,bitValue = (uint)0x0040 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "48", bandNumber = 48, UL_Low = 3550.0, UL_High = 3700.0,DL_Low = 3550.0, DL_High = 3700.0,bitValue = (uint)0x0080 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "50", bandNumber = 50, UL_Low = 1432.0, UL_High = 1517.0,DL_Low = 1432.0, DL_High = 1517.0,bitValue = (uint)0x0100 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "51", bandNumber = 51, UL_Low = 1427.0, UL_High = 1432.0,DL_Low = 1427.0, DL_High = 1432.0,bitValue = (uint)0x0200 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "49", bandNumber = 49, UL_Low = 0.0, UL_High = 0.0,DL_Low = 3550.0, DL_High = 3700.0,bitValue = (uint)0x0400 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "71", bandNumber = 71, UL_Low = 663.0, UL_High = 698.0,DL_Low = 617.0, DL_High = 652.0,bitValue = (uint)0x0800 },
            new OP_BAND_TABLE { bandUTRA = "72", bandNumber = 72, UL_Low = 451.0, UL_High= 456.0,DL_Low = 461.0, DL_High = 466.0,bitValue = (uint)0x1000 },
            new OP_BAND_TABLE { bandUTRA = "74", bandNumber = 74, UL_Low = 1427.0, UL_High = 1470.0,DL_Low = 1475.0, DL_High = 1518.0,bitValue = (uint)0x2000 },
            new OP_BAND_TABLE { bandUTRA = "75", bandNumber = 75, UL_Low = 0.0, UL_High = 0.0,DL_Low = 1432.0, DL_High = 1517.0,bitValue = (uint)0x4000 }, //No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "76", bandNumber = 76, UL_Low = 0.0, UL_High = 0.0,DL_Low = 1427.0, DL_High = 1432.0,bitValue = (uint)0x0001 },//No UL Frequency
            new OP_BAND_TABLE { bandUTRA = "73", bandNumber = 73, UL_Low = 450.0, UL_High = 455.0,DL_Low = 460.0, DL_High = 465.0,bitValue = (uint)0x0002 },
            new OP_BAND_TABLE { bandUTRA = "52", bandNumber = 52, UL_Low = 3300.0, UL_High = 3400.0,DL_Low = 3300.0, DL_High = 3400.0,bitValue = (uint)0x0004 }, //TDD
            new OP_BAND_TABLE { bandUTRA = "85", bandNumber = 85, UL_Low = 698.0, UL_High = 716.0,DL_Low = 728.0, DL_High = 746.0,bitValue = (uint)0x0008 } 
        };
        /// <summary>
        /// Same as the six-field overload, but the ExtB mask is discarded. A match in an ExtB band
        /// still leaves its trace through the 0x8000 bit set in ExtA, and that bit carries on into
        /// Ext9 and the first field.
        /// </summary>
        public static bool GetOperatingBandBitValue(Double lowFreq, Double highFreq, out ushort operBand, out ushort operBandExt8, out ushort operBandExt9, out ushort operBandExtA)
        {
            ushort operBandExtB;
            return  GetOperatingBandBitValue(lowFreq, highFreq, out operBand, out operBandExt8, out operBandExt9, out operBandExtA, out operBandExtB);
        }
        /// <summary>
        /// Builds all five fields from scratch for a frequency span. Every table band that fits
        /// wholly inside [lowFreq, highFreq] is set. Always returns true, even when no band
        /// matches.
        /// </summary>
        public static bool GetOperatingBandBitValue(Double lowFreq, Double highFreq, out ushort operBand, out ushort operBandExt8, out ushort operBandExt9, out ushort operBandExtA, out ushort operBandExtB)
        {
            ushort noBand = (ushort)0x0000;
            // All outputs start at zero, so the result reflects this span alone. The ref variant
            // below accumulates into its fields instead.
            operBand = operBandExt8 = operBandExt9 = operBandExtA = operBandExtB = noBand;

            // These strings collect the UTRA names of the matched bands, for the trace output
            // only.
            StringBuilder operBandString = new StringBuilder("OB(0x3): ");
            StringBuilder operBandExt8String = new StringBuilder("OB(0x8): ");
            StringBuilder operBandExt9String = new StringBuilder("OB(0x9): ");
            StringBuilder operBandExtAString = new StringBuilder("OB(0xA): ");
            StringBuilder operBandExtBString = new StringBuilder("OB(0xB): ");
            for (int cntr = 0; cntr < bandTable.Length; cntr++)
            {
                // A band with an uplink range matches only when the span covers both its UL and DL
                // ranges. A downlink-only band needs just its DL range covered. Example: span
                // 700–760 takes band 17 (704–746), band 29 (DL 717–728) and band 67 (DL 738–758).
                // Band 12 fails, because its UL_Low of 699 is below 700.
                if (((bandTable[cntr].UL_Low > 0.0) && (bandTable[cntr].UL_High > 0.0) &&
                      (lowFreq <= bandTable[cntr].UL_Low) && (lowFreq <= bandTable[cntr].DL_Low) && 
                      (highFreq >= bandTable[cntr].UL_High) && (highFreq >= bandTable[cntr].DL_High)) || 
                      ((bandTable[cntr].UL_Low == 0.0) && (bandTable[cntr].UL_High == 0.0) &&  (lowFreq <= bandTable[cntr].DL_Low) &&
                      (highFreq >= bandTable[cntr].DL_High)))
                {
                    // The band number picks the field. Bands 15 and 16 have no table row.
                    if ((bandTable[cntr].bandNumber >= 1) && (bandTable[cntr].bandNumber <= 14))
                    {
                        operBand = (ushort)(operBand | bandTable[cntr].bitValue);
                        operBandString.Append(bandTable[cntr].bandUTRA);
                        operBandString.Append(", ");
                    }
                    else if ((bandTable[cntr].bandNumber >= 17) && (bandTable[cntr].bandNumber <= 30))
                    {
                        // bitValue is a uint. OR-ing it into a ushort widens the result, so the
                        // cast back to ushort is needed.
                        operBandExt8 = (ushort)(operBandExt8 | (ushort)bandTable[cntr].bitValue);
                        operBandExt8String.Append(bandTable[cntr].bandUTRA);
                        operBandExt8String.Append(", ");
                    }
                    else if (((bandTable[cntr].bandNumber >= 31) && (bandTable[cntr].bandNumber <= 44)) ||
                              ((bandTable[cntr].bandNumber == 65)))
                    {
                        operBandExt9 = (ushort)(operBandExt9 | bandTable[cntr].bitValue);
                        operBandExt9String.Append(bandTable[cntr].bandUTRA);
                        operBandExt9String.Append(", ");
                    }


                    else if ((bandTable[cntr].bandNumber == 66) || (bandTable[cntr].bandNumber == 67) ||
                            (bandTable[cntr].bandNumber == 45) || (bandTable[cntr].bandNumber == 68) ||
                            (bandTable[cntr].bandNumber == 46) || (bandTable[cntr].bandNumber == 70) ||
                            (bandTable[cntr].bandNumber == 69) || (bandTable[cntr].bandNumber == 48) ||
                            (bandTable[cntr].bandNumber == 50) || (bandTable[cntr].bandNumber == 51) ||
                            (bandTable[cntr].bandNumber == 49) || (bandTable[cntr].bandNumber == 71) ||
                            (bandTable[cntr].bandNumber == 72) || (bandTable[cntr].bandNumber == 74) ||
                            (bandTable[cntr].bandNumber == 75))
                    {
                        operBandExtA = (ushort)(operBandExtA | bandTable[cntr].bitValue);
                        operBandExtAString.Append(bandTable[cntr].bandUTRA);
                        operBandExtAString.Append(", ");
                    }

                    else if ((bandTable[cntr].bandNumber == 76) || (bandTable[cntr].bandNumber == 73) || (bandTable[cntr].bandNumber == 52) || (bandTable[cntr].bandNumber == 85))
                    {
                        operBandExtB = (ushort)(operBandExtB | bandTable[cntr].bitValue);
                        operBandExtBString.Append(bandTable[cntr].bandUTRA);
                        operBandExtBString.Append(", ");
                    }

                }
            }
            // The chaining bits are applied from ExtB down to the first field, so that a band
            // found only in ExtB sets a flag at every level. In the 700–760 example, Ext8 = 0x4004
            // and ExtA = 0x0002. ExtA then sets Ext9 to 0x8000, Ext9 sets 0x8000 in the first
            // field, and Ext8 adds 0x4000, giving 0xC000.
            if (operBandExtB != 0)
            {
                operBandExtA = (ushort)(operBandExtA | 0x8000);
            }
            if (operBandExtA != 0)
            {
                operBandExt9 = (ushort)(operBandExt9 | 0x8000);
            }
            if (operBandExt9 != 0)
            {
                operBand = (ushort)(operBand | 0x8000);
            }
            if (operBandExt8 != 0)
            {
                operBand = (ushort)(operBand | 0x4000);
            }

            // These lines only trace the result. The outputs are already final.
            Trace.WriteLine(string.Format("Low Freq:[{0:F1}] High Freq: [{1:F1}]", lowFreq, highFreq));
            Trace.WriteLine(string.Format("Operating Band: Field 0x3[{0:X}] UTRA String: {1}", operBand, operBandString));
            Trace.WriteLine(string.Format("Operating Band: Field 0x8[{0:X}] UTRA String: {1}", operBandExt8, operBandExt8String));
            Trace.WriteLine(string.Format("Operating Band: Field 0x9[{0:X}] UTRA String: {1}", operBandExt9, operBandExt9String));
            Trace.WriteLine(string.Format("Operating Band: Field 0xA[{0:X}] UTRA String: {1}", operBandExtA, operBandExtAString));
            Trace.WriteLine(string.Format("Operating Band: Field 0xB[{0:X}] UTRA String: {1}", operBandExtB, operBandExtBString));

            return true;
        }
        /// <summary>
        /// ORs the bit of the single band whose number equals freqValue into the given fields. This
        /// lets repeated calls build masks for a list of bands. Example: calling with 17 and then
        /// 67 on zeroed fields leaves Ext8 = 0x0004, ExtA = 0x0002, Ext9 = 0x8000 and the first
        /// field = 0xC000. Always returns true.
        /// </summary>
        public static bool GetOperaBandFieldsForFreqBandValues(double freqValue, ref ushort operBand, ref ushort operBandExt8, ref ushort operBandExt9, ref ushort operBandExtA, ref ushort operBandExtB)
        {


            StringBuilder operBandString = new StringBuilder("OB(0x3): ");
            StringBuilder operBandExt8String = new StringBuilder("OB(0x8): ");
            StringBuilder operBandExt9String = new StringBuilder("OB(0x9): ");
            StringBuilder operBandExtAString = new StringBuilder("OB(0xA): ");
            StringBuilder operBandExtBString = new StringBuilder("OB(0xB): ");
            for (int cntr = 0; cntr < bandTable.Length; cntr++)
            {
                // A double is compared with an int band number, so only whole values such as 3.0
                // can match. The break in each branch stops after the first matching row.
                if (bandTable[cntr].bandNumber == freqValue)
                {
                    if ((bandTable[cntr].bandNumber >= 1) && (bandTable[cntr].bandNumber <= 14))
                    {
                        operBand = (ushort)(operBand | bandTable[cntr].bitValue);
                        operBandString.Append(bandTable[cntr].bandUTRA);
                        operBandString.Append(", ");
                        break;
                    }
                    else if ((bandTable[cntr].bandNumber >= 17) && (bandTable[cntr].bandNumber <= 30))
                    {
                        operBandExt8 = (ushort)(operBandExt8 | (ushort)bandTable[cntr].bitValue);
                        operBandExt8String.Append(bandTable[cntr].bandUTRA);
                        operBandExt8String.Append(", ");
                        break;
                    }
                    else if (((bandTable[cntr].bandNumber >= 31) && (bandTable[cntr].bandNumber <= 44)) ||
                              ((bandTable[cntr].bandNumber == 65)))
                    {
                        operBandExt9 = (ushort)(operBandExt9 | bandTable[cntr].bitValue);
                        operBandExt9String.Append(bandTable[cntr].bandUTRA);
                        operBandExt9String.Append(", ");
                        break;
                    }


                    else if ((bandTable[cntr].bandNumber == 66) || (bandTable[cntr].bandNumber == 67) ||
                            (bandTable[cntr].bandNumber == 45) || (bandTable[cntr].bandNumber == 68) ||
                            (bandTable[cntr].bandNumber == 46) || (bandTable[cntr].bandNumber == 70) ||
                            (bandTable[cntr].bandNumber == 69) || (bandTable[cntr].bandNumber == 48) ||
                            (bandTable[cntr].bandNumber == 50) || (bandTable[cntr].bandNumber == 51) ||
                            (bandTable[cntr].bandNumber == 49) || (bandTable[cntr].bandNumber == 71) ||
                            (bandTable[cntr].bandNumber == 72) || (bandTable[cntr].bandNumber == 74) ||
                            (bandTable[cntr].bandNumber == 75))
                    {
                        operBandExtA = (ushort)(operBandExtA | bandTable[cntr].bitValue);
                        operBandExtAString.Append(bandTable[cntr].bandUTRA);
                        operBandExtAString.Append(", ");
                        break;
                    }

                    else if ((bandTable[cntr].bandNumber == 76) || (bandTable[cntr].bandNumber == 73) || (bandTable[cntr].bandNumber == 52) || (bandTable[cntr].bandNumber == 85))
                    {
                        operBandExtB = (ushort)(operBandExtB | bandTable[cntr].bitValue);
                        operBandExtBString.Append(bandTable[cntr].bandUTRA);
                        operBandExtBString.Append(", ");
                        break;
                    }

                }
            }
            // The chaining bits are recomputed from the fields as they now stand. This happens
            // even when freqValue matched nothing, so fields passed in with data still get their
            // flags.
            if (operBandExtB != 0)
            {
                operBandExtA = (ushort)(operBandExtA | 0x8000);
            }
            if (operBandExtA != 0)
            {
                operBandExt9 = (ushort)(operBandExt9 | 0x8000);
            }
            if (operBandExt9 != 0)
            {
                operBand = (ushort)(operBand | 0x8000);
            }
            if (operBandExt8 != 0)
            {
                operBand = (ushort)(operBand | 0x4000);
            }

            Trace.WriteLine(string.Format("Freqency Value:[{0:F1}] ", freqValue));
            Trace.WriteLine(string.Format("Operating Band: Field 0x3[{0:X}] UTRA String: {1}", operBand, operBandString));
            Trace.WriteLine(string.Format("Operating Band: Field 0x8[{0:X}] UTRA String: {1}", operBandExt8, operBandExt8String));
            Trace.WriteLine(string.Format("Operating Band: Field 0x9[{0:X}] UTRA String: {1}", operBandExt9, operBandExt9String));
            Trace.WriteLine(string.Format("Operating Band: Field 0xA[{0:X}] UTRA String: {1}", operBandExtA, operBandExtAString));
            Trace.WriteLine(string.Format("Operating Band: Field 0xB[{0:X}] UTRA String: {1}", operBandExtB, operBandExtBString));

            return true;
        }
        /// <summary>
        /// The reverse mapping returns each band whose bit is fully set in its own field, listed in
        /// table order rather than sorted. No band in the first field, Ext9 or ExtA uses 0x4000 or
        /// 0x8000 there, so those chaining bits never decode as bands. Example: first field 0xC000,
        /// Ext8 0x4004, Ext9 0x8000, ExtA 0x0002 gives [17, 29, 67].
        /// </summary>
        public static int[] GetFreqBandValuesForOperaBandFields(ushort operBand, ushort operBandExt8, ushort operBandExt9, ushort operBandExtA, ushort operBandExtB)
        {
            List<int> freqValueList = new List<int>();

            for (int cntr = 0; cntr < bandTable.Length; cntr++)
            {
                if ((bandTable[cntr].bandNumber >= 1) && (bandTable[cntr].bandNumber <= 14))
                {
                    if ((operBand & bandTable[cntr].bitValue) == bandTable[cntr].bitValue)
                    {
                        freqValueList.Add(bandTable[cntr].bandNumber);
                    }
                }
                else if ((bandTable[cntr].bandNumber >= 17) && (bandTable[cntr].bandNumber <= 30))
                {
                    if ((operBandExt8 & bandTable[cntr].bitValue) == bandTable[cntr].bitValue)
                    {
                        freqValueList.Add(bandTable[cntr].bandNumber);
                    }
                }
                else if (((bandTable[cntr].bandNumber >= 31) && (bandTable[cntr].bandNumber <= 44))
                        || (bandTable[cntr].bandNumber == 65))
                {
                    if ((operBandExt9 & bandTable[cntr].bitValue) == bandTable[cntr].bitValue)
                    {
                        freqValueList.Add(bandTable[cntr].bandNumber);
                    }

                }

                else if ((bandTable[cntr].bandNumber == 66) || (bandTable[cntr].bandNumber == 67) ||
                            (bandTable[cntr].bandNumber == 45) || (bandTable[cntr].bandNumber == 68) ||
                            (bandTable[cntr].bandNumber == 46) || (bandTable[cntr].bandNumber == 70) ||
                            (bandTable[cntr].bandNumber == 69) || (bandTable[cntr].bandNumber == 48) ||
                            (bandTable[cntr].bandNumber == 50) || (bandTable[cntr].bandNumber == 51) ||
                            (bandTable[cntr].bandNumber == 49) || (bandTable[cntr].bandNumber == 71) ||
                            (bandTable[cntr].bandNumber == 72) || (bandTable[cntr].bandNumber == 74) ||
                            (bandTable[cntr].bandNumber == 75))
                {
                    if ((operBandExtA & bandTable[cntr].bitValue) == bandTable[cntr].bitValue)
                    {
                        freqValueList.Add(bandTable[cntr].bandNumber);
                    }

                }
                else if ((bandTable[cntr].bandNumber == 76) || (bandTable[cntr].bandNumber == 73) || (bandTable[cntr].bandNumber == 52) || (bandTable[cntr].bandNumber == 85))
                {
                    if ((operBandExtB & bandTable[cntr].bitValue) == bandTable[cntr].bitValue)
                    {
                        freqValueList.Add(bandTable[cntr].bandNumber);
                    }

                }
            }

            return freqValueList.ToArray();

        }
        /// <summary>
        /// Parses a comma-separated band list into a sorted int array. Empty entries are dropped,
        /// so "28, 3,,20" gives [3, 20, 28]. Null, empty or comma-only input returns null, not an
        /// empty array.
        /// </summary>
        public static int[] GetFreqBandValueArrayFromString(string freqBandListStr)
        {
            string[] freqBandStrArr = null;
            int[] freqBandValueList = null;
            if ((freqBandListStr != null) && (freqBandListStr.Length > 0))
            {
                freqBandStrArr = freqBandListStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if ((freqBandStrArr != null) && (freqBandStrArr.Length > 0))
            {
                // int.Parse accepts surrounding spaces but throws FormatException for non-numeric
                // entries and OverflowException for values outside the int range. Neither
                // exception is caught here.
                freqBandValueList = Array.ConvertAll(freqBandStrArr, int.Parse);
                Array.Sort(freqBandValueList);
            }
            return (freqBandValueList);
        }
        /// <summary>
        /// True only when freqValue equals a band number in the table. For example, 15 and 3.5
        /// return false.
        /// </summary>
        public static bool IsOperatingBandFrequencyValid(double freqValue)
        {
            bool isFreqValueValid = false;
            for (int cntr = 0; cntr < bandTable.Length; cntr++)
            {
                if (bandTable[cntr].bandNumber == freqValue)
                {
                    isFreqValueValid = true;
                    break;
                }
            }

            return (isFreqValueValid);
        }
        /// <summary>
        /// Narrows the span to the overlap of every selected band: the largest UL_Low and the
        /// smallest DL_High. Example: the first field 0x0028 selects bands 1 and 3, giving a low of
        /// 1920 and a high of 1880. ExtA is not read.
        /// </summary>
        public static void GetLowHighFreqForOperatingBand(ushort operband, ushort operBandExt8, ushort operBandExt9, ushort operBandExtA, out double lowFreqband, out double highFreqBand)
        {
            lowFreqband = 0.0;
            // int.MaxValue is a sentinel that lets the first matched DL_High become the high. It
            // is reset to 0 at the end if nothing matched.
            highFreqBand = int.MaxValue;

            if (operband != 0x0000)
            {
                // Indices 0–13 are the rows for bands 1–14. The first field's chaining bits 0x4000
                // and 0x8000 are not bitValues of any of these rows, so they select nothing here.
                for (int cnt = 0; cnt <= 13; cnt++)
                {
                    if ((operband & bandTable[cnt].bitValue) == bandTable[cnt].bitValue)
                    {
                        if (lowFreqband < bandTable[cnt].UL_Low)
                        {
                            lowFreqband = bandTable[cnt].UL_Low;
                        }
                        if (highFreqBand > bandTable[cnt].DL_High)
                        {
                            highFreqBand = bandTable[cnt].DL_High;
                        }
                    }
                }
            }
            // Ext8 is read only when the first field carries its 0x4000 chaining bit, matching the
            // flags the builders set. Indices 14–27 are bands 17–30. Band 29 has a UL_Low of 0, so
            // it can lower the high but never raises the low.
            if ((operBandExt8 != 0) && ((operband & 0x4000) == 0x4000))
            {
                for (int cnt = 14; cnt <= 27; cnt++)
                {
                    if ((operBandExt8 & bandTable[cnt].bitValue) == bandTable[cnt].bitValue)
                    {
                        if (lowFreqband < bandTable[cnt].UL_Low)
                        {
                            lowFreqband = bandTable[cnt].UL_Low;
                        }
                        if (highFreqBand > bandTable[cnt].DL_High)
                        {
                            highFreqBand = bandTable[cnt].DL_High;
                        }
                    }
                }
            }
            // Ext9 is read only under the first field's 0x8000 bit. Indices 28–42 are bands 31–44
            // and 65. Band 32's zero UL_Low never raises the low.
            if ((operBandExt9 != 0) && ((operband & 0x8000) == 0x8000))
            {
                for (int cnt = 28; cnt < 43; cnt++)
                {
                    if ((operBandExt9 & bandTable[cnt].bitValue) == bandTable[cnt].bitValue)
                    {
                        if (lowFreqband < bandTable[cnt].UL_Low)
                        {
                            lowFreqband = bandTable[cnt].UL_Low;
                        }
                        if (highFreqBand > bandTable[cnt].DL_High)
                        {
                            highFreqBand = bandTable[cnt].DL_High;
                        }
                    }
                }
            }

            // No band matched, so both outputs come back as 0.
            if (highFreqBand == int.MaxValue)
            {
                highFreqBand = (double)0.0;
            }
        }
    }
}
