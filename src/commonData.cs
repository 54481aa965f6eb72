/*
 * Holds one static image of device settings in which every value is a byte and wider values are
 * split over two bytes. It covers output levels, a high and a low frequency with a slope each, and
 * equalizer bands, all stored as per-channel fields numbered from 1.
 */
namespace TorbeLio
{
    /// <summary>
    /// The device's parameter image that the channel model writes. Nothing in the code sends it.
    /// </summary>
    public class commonData
    {
        /// <summary>
        /// The frequency spans two bytes, FreqH and FreqL, and the gain in the band struct is split
        /// the same way.
        /// </summary>
        public struct _HighFreq
        {
            public byte FreqH;
            public byte FreqL;
        }

        public struct _LowFreq
        {
            public byte FreqH;
            public byte FreqL;
        }

        public struct _HighSlope
        {
            public byte SlopeValue;
        }

        public struct _LowSlope
        {
            public byte SlopeValue;
        }

        /// <summary>
        /// Each band takes five bytes: frequency and gain as byte pairs, plus one Q byte.
        /// </summary>
        public struct _InChEqState
        {
            public byte FreqH;
            public byte FreqL;
            public byte GainH;
            public byte GainL;
            public byte Peaking_Q;
        }

        /// <summary>
        /// inEqState holds bands 0 to 20 of a channel, chEqState bands 21 to 30.
        /// </summary>
        public class _SettingData
        {
            /// <summary>
            /// Levels and filters exist for six channels, while the band arrays exist for eight.
            /// </summary>
            public byte ch1Level, ch2Level, ch3Level, ch4Level, ch5Level, ch6Level;
            public _HighFreq highFreq1, highFreq2, highFreq3, highFreq4, highFreq5, highFreq6;
            public _HighSlope highSlope1, highSlope2, highSlope3, highSlope4, highSlope5, highSlope6;
            public _LowFreq lowFreq1, lowFreq2, lowFreq3, lowFreq4, lowFreq5, lowFreq6;
            public _LowSlope lowSlope1, lowSlope2, lowSlope3, lowSlope4, lowSlope5, lowSlope6;
            /// <summary>
            /// Structs are value types, so every band starts with all bytes zero until written.
            /// </summary>
            public _InChEqState[] inEqState1 = new _InChEqState[21], inEqState2 = new _InChEqState[21],
                inEqState3 = new _InChEqState[21], inEqState4 = new _InChEqState[21],
                inEqState5 = new _InChEqState[21], inEqState6 = new _InChEqState[21],
                inEqState7 = new _InChEqState[21], inEqState8 = new _InChEqState[21];
            public _InChEqState[] chEqState1 = new _InChEqState[10], chEqState2 = new _InChEqState[10],
                chEqState3 = new _InChEqState[10], chEqState4 = new _InChEqState[10],
                chEqState5 = new _InChEqState[10], chEqState6 = new _InChEqState[10],
                chEqState7 = new _InChEqState[10], chEqState8 = new _InChEqState[10];
        }

        /// <summary>
        /// Created once and shared, so every writer sees the same object.
        /// </summary>
        public static _SettingData settingData = new _SettingData();
    }
}
