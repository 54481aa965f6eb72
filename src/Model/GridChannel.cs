/*
 * Holds the state of one audio output channel as a WPF-bindable model: speaker selection, a
 * 31-band equaliser (centre frequency, gain and Q per band), high- and low-pass filter settings,
 * volume, mute, phase and an optional link to a second channel. Property setters raise
 * PropertyChanged so bound views refresh. Edits are packed into byte fields of the shared
 * commonData.settingData structures, in this channel's slot and, when linked, in the partner's
 * slot. A linked pair mirrors EQ, volume and filter edits into each other, and speaker changes are
 * reported through the IMcuCallback given to the constructor. GridChFreqConvert formats and parses
 * frequency text for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;


namespace TorbeLio.Model
{
    class GridChannel : INotifyPropertyChanged
    {
        /// <summary>
        /// Channel count; static but not const, so it can be changed at run time.
        /// </summary>
        public static int CH_MAX = 8;
        /// <summary>
        /// Band count; every per-band array in this class is sized by it, and UISetEQParameter
        /// splits these bands 21 + 10 across two settingData arrays.
        /// </summary>
        public const int BAND_MAX = 31;
        /// <summary>
        /// Default Q given to each band by the constructor and by resetEQ.
        /// </summary>
        public const float DEF_EQ = 3;

        /// <summary>
        /// Volume slider range handed to volGainMax and volGainMin in the constructor; the volume
        /// itself starts at the minimum.
        /// </summary>
        const float GAIN_MAX = 6;
        const float GAIN_MIN = -60;

		//声道 喇叭相关数据定义
        byte speakerPos = 0;//SPEAKER_TYPE_NONE;
        byte speakerType = 0;
        /// <summary>
        /// The 31 standard third-octave centre frequencies from 20 Hz to 20 kHz; resetEQ rebuilds
        /// the same list in a new array.
        /// </summary>
        int[] freqs = new int[BAND_MAX] { 20, 25, 31, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000, 12500, 16000, 20000 };
        /// <summary>
        /// Per-band EQ gains in dB; they start at 0 and invalidate clamps them to -15..10.
        /// </summary>
        float[] gains = new float[BAND_MAX];
        /// <summary>
        /// Gains saved by restoreEq when it zeroes the EQ, and put back on its next call.
        /// </summary>
        float[] lastGains = new float[BAND_MAX];
        /// <summary>
        /// Per-band Q values; invalidate clamps them to 0.1..9.
        /// </summary>
        float[] eqs = new float[BAND_MAX];
        bool[] enables = new bool[BAND_MAX];

        /// <summary>
        /// Parallel to speakerTypeArray: entry i of both arrays is the position and type for
        /// selection index i (21 entries, 0..20). Each (position, type) pair occurs once, so
        /// setSpeakerTypeAndPos can map a pair back to one index.
        /// </summary>
        byte[] speakerPosArray ={0,	//SPEAKER_NONE
                                2,3,1,//Loudspeaker
                                6,2,3,//Horn
                                2,3,2,3,  //Midrange
                                4,5,4,5,4,5,4,5,//Woofer
                                7,8};   //sub,HPF             
        byte[] speakerTypeArray ={0,	
                                4,4,7,  
                                8,3,3,   
                                2,2,1,1,  
                                4,4,3,3,2,2,1,1,
                                6,6};   

        /// <summary>
        /// The filter defaults here match what the constructor sets: high-pass at 20 Hz, low-pass
        /// at 20000 Hz, slope index 0.
        /// </summary>
        int speakerSelectIndex = 0;
        int hiPassFreq = 20;
        int lowPassFreq = 20000;
        int hiSlopeIndex = 0;
        int lowSlopeIndex = 0;

        /// <summary>
        /// Receives speaker updates from setSpeakerTypeBySelectIndex and setSpeakerTypeAndPos.
        /// </summary>
        IMcuCallback mCbk;

        public event PropertyChangedEventHandler PropertyChanged;
      
        /// <summary>
        /// A linkNo of -1 marks the channel as unlinked. The volume starts at the -60 minimum, all
        /// gains start at 0 and every Q starts at DEF_EQ.
        /// </summary>
        public GridChannel(int chNo, IMcuCallback win)
        {  	
            this.ChannelNo= chNo;
            this.mCbk = win;
            this.volGainMax = GAIN_MAX;
            this.volGain = this.volGainMin = GAIN_MIN;
			
            linkNo = -1;
            isSelected = 0;

            hiSlopeIndex = 0;
            speakerSelectIndex = 0;
            hiPassFreq = 20;
            lowPassFreq = 20000;
            
            for (int i = 0; i < BAND_MAX;i++)
                eqs[i] = DEF_EQ;    
        }

		
        /// <summary>
        /// Index must be 0..20; anything else throws IndexOutOfRangeException from the array
        /// lookup. For example, index 4 gives position 6 and type 8. The callback receives true
        /// here, while setSpeakerTypeAndPos passes false.
        /// </summary>
        public void setSpeakerTypeBySelectIndex(int index)
        { 
           speakerPos = speakerPosArray[index];
           speakerType = speakerTypeArray[index];
           SpeakerSelectIndex = index;
           mCbk.GridChUIUpdateCarSpeaker(ChannelNo, speakerPos, speakerType, true);
        }

        /// <summary>
        /// Reverse of setSpeakerTypeBySelectIndex: finds the selection index whose array entries
        /// match the given pair. For example, pos 4 and type 3 match index 13.
        /// </summary>
        public void setSpeakerTypeAndPos(byte pos, byte type)
        {
            speakerPos = pos;
            speakerType = type;
            for (int i = 0; i < speakerTypeArray.Length; i++)
            {
                // A zero position or type resets position, type and index to 0 on the first pass.
                // If no pair matches, the index keeps its old value while the new position and
                // type are still stored and reported.
                if (speakerPos == 0 || speakerType == 0)
                {
                    SpeakerSelectIndex = 0;
                    speakerType = 0;
                    speakerPos = 0;
                    break;
                }
                if (speakerPos == speakerPosArray[i] && speakerType == speakerTypeArray[i])
                {
                    SpeakerSelectIndex = i;
                    break;
                }
            }
            mCbk.GridChUIUpdateCarSpeaker(ChannelNo, speakerPos, speakerType, false);
        }

        public byte getSpeakerType()
        {
            return speakerType;
        }

        public byte getSpeakerPos()
        {
            return speakerPos;
        }

        /// <summary>
        /// Packs this channel's filter settings into the given settingData fields: each frequency
        /// as a big-endian 16-bit value, and each slope index as one byte. For example, 20000 Hz is
        /// 0x4E20, giving FreqH 0x4E and FreqL 0x20.
        /// </summary>
        private void UISetHiLoFreqAndSlope(ref commonData._HighFreq highFreq, ref commonData._HighSlope highSlope, 
            ref commonData._LowFreq lowFreq, ref commonData._LowSlope lowSlope)
        {
            highFreq.FreqH = (byte)((hiPassFreq >>8)& 0xFF);
            highFreq.FreqL = (byte)((hiPassFreq)& 0xFF);
            highSlope.SlopeValue = (byte)hiSlopeIndex;

            lowFreq.FreqH = (byte)((lowPassFreq >> 8) & 0xFF);
            lowFreq.FreqL = (byte)((lowPassFreq) & 0xFF);
            lowSlope.SlopeValue = (byte)lowSlopeIndex;

        }

        /// <summary>
        /// Writes band data into two settingData arrays: bands 0..20 go to inEQ[0..20] and bands
        /// 21..30 go to chEQ[0..9]. Each of the three source arrays is optional; a null array
        /// leaves that field untouched in every band, which lets callers send only the field that
        /// changed.
        /// </summary>
        private void UISetEQParameter(ref commonData._InChEqState[] chEQ,
             ref commonData._InChEqState[] inEQ, int[] freqs, float[] gains,float[] qValues)
        {
            int band = 0;

            // Nothing to write when all three arrays are null, as happens when invalidate sees an
            // unchanged value.
            if (gains == null && freqs == null && qValues == null)
            {
                Console.WriteLine("UISetEQParameter  not any change ,return!!:");
                return;
            }
            
            // Band is deliberately left at 21 after this loop, so the next loop continues from
            // there.
            for (band = 0; band < 21; band++)
            {
                if (gains != null)
                {
                    // Gain is stored as tenths of a dB offset by 150, so the -15..10 range maps to
                    // 0..250. For example, -15 gives 0, 0 gives 150 and 10 gives 250 (GainH 0,
                    // GainL 0xFA). Convert.ToInt16 rounds halves to even, so 0.25 gives 152.5,
                    // which becomes 152.
                    Int16 gain = Convert.ToInt16(gains[band] * 10.0f + 150);
                    inEQ[band].GainH = (byte)((gain >> 8) & 0xFF);
                    inEQ[band].GainL = (byte)(gain & 0xFF);                       
                }

                if (freqs != null)
                {
                    // Frequencies up to 20000 fit in Int16 without overflow.
                    Int16 freq = (Int16)freqs[band];
                    inEQ[band].FreqH = (byte)((freq >> 8) & 0xFF);
                    inEQ[band].FreqL = (byte)(freq & 0xFF);				
				}

                if (qValues != null)
                {
                    // Q is stored in tenths: the default 3 becomes 30, and the clamp limits 0.1
                    // and 9 become 1 and 90.
                    inEQ[band].Peaking_Q = Convert.ToByte(qValues[band] * 10);
                }
            }

           
            // Second block: band - 21 maps bands 21..30 onto chEQ indices 0..9, with the same
            // encoding as above.
            for (; band < BAND_MAX; band++)
            {
                if (gains != null)
                {
                    Int16 gain = Convert.ToInt16(gains[band] * 10.0f + 150);
                    chEQ[band - 21].GainH = (byte)((gain >> 8) & 0xFF);
                    chEQ[band - 21].GainL = (byte)(gain & 0xFF);                 
                }

                if (freqs != null)
                {
                    Int16 freq = (Int16)freqs[band];
                    chEQ[band - 21].FreqH = (byte)((freq >> 8) & 0xFF);
                    chEQ[band - 21].FreqL = (byte)(freq & 0xFF);	  		 
                }

                if (qValues != null)
                {
                    chEQ[band - 21].Peaking_Q = Convert.ToByte(qValues[band] * 10);
                }
            }
        }

        /// <summary>
        /// Links this channel to ch. With isInversion true, it also links ch back and pushes all of
        /// this channel's settings onto ch. With a null ch, oriLink clears the link; when
        /// isInversion is true it also clears the partner's side.
        /// </summary>
        public void linkToOther(GridChannel ch, bool isInversion)
        {
            oriLink(ch, isInversion);
            if (ch != null)
            {
                if (isInversion)
                {
                    // Re-links the partner back to this channel. isInversion is false here, so the
                    // call does not recurse into another copy.
                    linkedChannel.linkToOther(this, false);
                    // CopyTo copies element values into the partner's own arrays, so the two
                    // channels keep separate arrays after linking.
                    this.gains.CopyTo(linkedChannel.Gains, 0);
                    this.eqs.CopyTo(linkedChannel.Eqs, 0);
                    this.freqs.CopyTo(linkedChannel.Freqs, 0);
                    // These go through the partner's setters, so the partner raises its own change
                    // notifications. Its setters mirror the same value back into this channel,
                    // where the equality checks stop the recursion.
                    linkedChannel.IsMute = this.isMute;

                    linkedChannel.VolGain = this.volGain;
                    linkedChannel.HiPassFreq = this.hiPassFreq;
                    linkedChannel.HiSlopeIndex = this.hiSlopeIndex;
                    linkedChannel.LowPassFreq = this.lowPassFreq;
                    linkedChannel.LowSlopeIndex = this.lowSlopeIndex;
                    // Writes the partner's level, filters and EQ into the settingData slot for
                    // linkNo. Only link targets 0..5 have a case here; for any other link target
                    // nothing is written to settingData in this step.
                    switch (this.linkNo)
                    {
                        case 0:
                            {
                                // Casting the float volume straight to byte drops any fraction.
                                commonData.settingData.ch1Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq1, ref commonData.settingData.highSlope1,
                                    ref commonData.settingData.lowFreq1, ref commonData.settingData.lowSlope1);
                                UISetEQParameter(ref commonData.settingData.chEqState1,ref commonData.settingData.inEqState1,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);


                                break;
                            }
                        case 1:
                            {
                                commonData.settingData.ch2Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq2, ref commonData.settingData.highSlope2,
                                    ref commonData.settingData.lowFreq2, ref commonData.settingData.lowSlope2);
                                UISetEQParameter(ref commonData.settingData.chEqState2,ref commonData.settingData.inEqState2,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);

                                break;
                            }
                        case 2:
                            {
                                commonData.settingData.ch3Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq3, ref commonData.settingData.highSlope3,
                                    ref commonData.settingData.lowFreq3, ref commonData.settingData.lowSlope3);
                                UISetEQParameter(ref commonData.settingData.chEqState3,ref commonData.settingData.inEqState3,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);
                                 
                                break;
                            }
                        case 3:
                            {
                                commonData.settingData.ch4Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq4, ref commonData.settingData.highSlope4,
                                    ref commonData.settingData.lowFreq4, ref commonData.settingData.lowSlope4);
                                UISetEQParameter(ref commonData.settingData.chEqState4, ref commonData.settingData.inEqState4,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);
                                 
                                break;
                            }
                        case 4:
                            {
                                commonData.settingData.ch5Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq5, ref commonData.settingData.highSlope5,
                                    ref commonData.settingData.lowFreq5, ref commonData.settingData.lowSlope5);
                                UISetEQParameter(ref commonData.settingData.chEqState5, ref commonData.settingData.inEqState5,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);

                                break;
                            }
                        case 5:
                            {
                                commonData.settingData.ch6Level = (byte)linkedChannel.VolGain;
                                UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq6, ref commonData.settingData.highSlope6,
                                    ref commonData.settingData.lowFreq6, ref commonData.settingData.lowSlope6);

                                UISetEQParameter(ref commonData.settingData.chEqState6, ref commonData.settingData.inEqState6,
										linkedChannel.Freqs, linkedChannel.Gains, linkedChannel.Eqs);

                                break;
                            }
                    }


                }
            }
        }

        /// <summary>
        /// Sets only the link fields, with no copying of settings. When isInversion is true it also
        /// sets the reverse link on ch, passing false so the recursion stops after one level.
        /// </summary>
        public void oriLink(GridChannel ch, bool isInversion)
        {
            if (ch != null)
            {
                this.linkNo = ch.ChannelNo;
                linkedChannel = ch;
                if (isInversion)
                    linkedChannel.oriLink(this, false);
                
            }
            else
            {
                // Unlinking with isInversion true also clears the partner, through
                // linkToOther(null, false), which in turn calls oriLink(null, false) on the
                // partner.
                if (isInversion && linkedChannel != null)
                    linkedChannel.linkToOther(null,false);
                linkNo = -1;
                linkedChannel = null;
            }
        }

        /// <summary>
        /// Chooses which per-band array the invalidate overloads report or update.
        /// </summary>
        public enum UPTYPE
        {
            GAIN,
            EQ,
            FREQ,
            ALL
        }

        /// <summary>
        /// Raises a change notification without modifying data. GAIN, EQ and FREQ each raise their
        /// single property name. For ALL, "Gains" is raised first through the default name, and
        /// then all three names are raised.
        /// </summary>
        public void invalidate(UPTYPE type)
        {
            string name = "Gains";
            if (type == UPTYPE.EQ) name = "Eqs";
            else if (type == UPTYPE.FREQ) name = "Freqs";
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            if (type == UPTYPE.ALL && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Freqs"));
                PropertyChanged(this, new PropertyChangedEventArgs("Gains"));
                PropertyChanged(this, new PropertyChangedEventArgs("Eqs"));
            }
        }

        /// <summary>
        /// The chno argument is not used; this always refreshes all three EQ arrays.
        /// </summary>
        public void forceFreshEQ(int chno)
        {   
            invalidate(UPTYPE.ALL);
        }

        /// <summary>
        /// Applies one band edit from the UI. It clamps the value, stores it, mirrors it into the
        /// partner's array without raising a notification there, and then writes only the changed
        /// array to settingData. The comparison happens before clamping; for example, a gain of 12
        /// over a stored 10 still counts as a change and is stored as 10 (encoded 250).
        /// </summary>
        public void invalidate(UPTYPE type, int band, float value)
        {
            float[] qValues = null;
            int[] freqs = null;
            float[] gains = null;
 
            // Only the array for the edited field is left non-null, so syncLinkChData rewrites
            // just that field. If the value is unchanged, all three stay null and nothing is
            // written.
            if (type == UPTYPE.EQ)
            {
                if (Eqs[band] != value)
                {
                    if (value < 0.1f) value = 0.1f;
                    if (value > 9) value = 9;
                    Eqs[band] = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Eqs"));
                    if (linkedChannel != null)
                    {
                        linkedChannel.Eqs[band] = value;
                    }

                    qValues = Eqs;
                }
            }
            else if (type == UPTYPE.FREQ)
            {
                // Frequencies are compared and stored as integers, so 1000.7 is truncated to 1000
                // and matches an existing 1000.
                if (Freqs[band] != (int)value)
                {
                    if (value < 20) value = 20;
                    if (value > 20000) value = 20000;
                    Freqs[band] =(int)value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Freqs"));
                    if (linkedChannel != null)
                    {
                        linkedChannel.Freqs[band] = (int)value;
                    }
                    freqs = Freqs;
                }
            }
            else if (type == UPTYPE.GAIN)
            {
                if (Gains[band] != value)
                {
                    if (value > 10) value = 10;
                    if (value < -15) value = -15;
                    Gains[band] = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Gains"));
                    if (linkedChannel != null)
                    {
                        linkedChannel.Gains[band] = value;
                    }
                    gains = Gains;
                }
            }
            else if (type == UPTYPE.ALL && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Gains"));
                PropertyChanged(this, new PropertyChangedEventArgs("Eqs"));
                PropertyChanged(this, new PropertyChangedEventArgs("Freqs"));
          
            }

            syncLinkChData(freqs, gains, qValues);
        }

        /// <summary>
        /// Writes this channel's arrays into its own settingData slot (channels 0..7) and, when
        /// linked, into the partner's slot as well. The partner's slot receives this channel's
        /// arrays, which agree with the partner's arrays for the band just mirrored by invalidate.
        /// </summary>
        void syncLinkChData(int[] freqs, float[] gains, float[] qValues)
        {
            switch (channelNo )
            {
                case 0:
                    UISetEQParameter(ref commonData.settingData.chEqState1, ref commonData.settingData.inEqState1,
                                          freqs, gains, qValues);
                    break;
                case 1:
                   UISetEQParameter(ref commonData.settingData.chEqState2, ref commonData.settingData.inEqState2,
                                          freqs, gains, qValues);
                    break;
                case 2:
                   UISetEQParameter(ref commonData.settingData.chEqState3, ref commonData.settingData.inEqState3,
                                          freqs, gains, qValues);
                    break;
                case 3:
                   UISetEQParameter(ref commonData.settingData.chEqState4, ref commonData.settingData.inEqState4,
                                          freqs, gains, qValues);
                    break;
                case 4:
                    UISetEQParameter(ref commonData.settingData.chEqState5, ref commonData.settingData.inEqState5,
                                          freqs, gains, qValues);
                    break;
                case 5:
                   UISetEQParameter(ref commonData.settingData.chEqState6, ref commonData.settingData.inEqState6,
                                          freqs, gains, qValues);
                    break;
                case 6:
                   UISetEQParameter(ref commonData.settingData.chEqState7, ref commonData.settingData.inEqState7,
                                          freqs, gains, qValues);
					break;
                case 7:
                   UISetEQParameter(ref commonData.settingData.chEqState8, ref commonData.settingData.inEqState8,
                                          freqs, gains, qValues);
                    break;
            }
             if (linkedChannel != null)
             {
                switch (linkNo )
                {
                    case 0:
                         UISetEQParameter(ref commonData.settingData.chEqState1, ref commonData.settingData.inEqState1,
                                               freqs, gains, qValues);
                        break;
                    case 1:
                         UISetEQParameter(ref commonData.settingData.chEqState2, ref commonData.settingData.inEqState2,
                                               freqs, gains, qValues);
                        break;
                    case 2:
                         UISetEQParameter(ref commonData.settingData.chEqState3, ref commonData.settingData.inEqState3,
                                               freqs, gains, qValues);
                        break;
                    case 3:
                         UISetEQParameter(ref commonData.settingData.chEqState4, ref commonData.settingData.inEqState4,
                                               freqs, gains, qValues);
                        break;
                    case 4:
                         UISetEQParameter(ref commonData.settingData.chEqState5, ref commonData.settingData.inEqState5,
                                               freqs, gains, qValues);
                        break;
                    case 5:
                         UISetEQParameter(ref commonData.settingData.chEqState6, ref commonData.settingData.inEqState6,
                                               freqs, gains, qValues);
                        break;
                    case 6:
                         UISetEQParameter(ref commonData.settingData.chEqState7, ref commonData.settingData.inEqState7,
                                               freqs, gains, qValues);
                        break;
                    case 7:
                         UISetEQParameter(ref commonData.settingData.chEqState8, ref commonData.settingData.inEqState8,
                                               freqs, gains, qValues);
                        break;
                }
             }
        }

        /// <summary>
        /// Restores default Q and frequencies and zero gains. Only the zeroed gains are written to
        /// settingData here (each as 150); the Q and frequency bytes already there are not
        /// rewritten.
        /// </summary>
        public void resetEQ()
        {
            for (int i = 0; i < BAND_MAX; i++)
                eqs[i] = DEF_EQ;
            // Reassigning the same array has no other effect than making the Eqs setter raise its
            // notification.
            Eqs = eqs;

            Freqs = new int[BAND_MAX] { 20, 25, 31, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000, 12500, 16000, 20000 };
            // A new all-zero array makes the Gains setter raise "Gains" without setting
            // IsBypassEQ, because no gain is non-zero.
            Gains =  new float[BAND_MAX];
			
			//关闭当前声道EQ数据
            syncLinkChData(null, Gains, null);

            // From here on, lastGains refers to the same zeroed array as gains.
            lastGains = gains;
            if (linkedChannel != null)
            {
                // The partner receives the same array reference, not a copy, so later in-place
                // edits to either channel's gains show on both.
                linkedChannel.Gains = Gains;
            }
			
        }

        /// <summary>
        /// Toggles the EQ gains according to isBypassEQ. When it is 1, the current gains are kept
        /// in lastGains and replaced by zeros. Otherwise lastGains is put back, and the Gains
        /// setter sets IsBypassEQ to 1 if any restored gain is non-zero. Either way only gains are
        /// written to settingData, and the partner is given the same array.
        /// </summary>
        public void restoreEq()
        {
            if (isBypassEQ == 1)
            {
                lastGains = gains;
                Gains = new float[BAND_MAX];
            }
            else
            {
                // If lastGains is already the current array (for example after resetEQ), the Gains
                // setter sees no change and raises nothing.
                Gains = lastGains;
            }

            syncLinkChData(null, gains, null);
            if (linkedChannel != null)
            {
                linkedChannel.Gains = Gains;
            }
        }

        /// <summary>
        /// Re-announces TogglePhase and IsBypassEQ without changing their values, so bound views
        /// read them again.
        /// </summary>
        public void switchLanguage()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("TogglePhase"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsBypassEQ"));
            }
        }

        /// <summary>
        /// Flags such as isMute, isSelected, togglePhase and isBypassEQ are ints where only 1 is
        /// treated as on by the code here.
        /// </summary>
        int channelNo;
        int isMute = 0;
        int isSelected;
        string chState;
        string speakerName;
        float volGain;
        float volGainMax;
        float volGainMin;
        int togglePhase = 0;
        ushort delayValue;
        int cliped = 0;


        /// <summary>
        /// A change updates ChState through changeChState.
        /// </summary>
        public int IsMute
        {
            get { return isMute; }
            set
            {
                if (isMute != value)
                {
                    isMute = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("IsMute"));
                    changeChState();
                }
            }
        }

        public string SpeakerName
        {
            get { return speakerName; }
            set
            {
                speakerName = value;
            }
        }

        /// <summary>
        /// Propagates to the partner. The partner's setter sets this channel back to the same
        /// value, which the inequality check ignores, so the recursion ends after one round trip.
        /// </summary>
        public float VolGain
        {
            get { return volGain; }
            set
            {
                if (volGain != value)
                {
                    volGain = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("VolGain"));
                    if (linkedChannel != null)
                    {
                        linkedChannel.VolGain = value;
                    }
                }
            }
        }

        /// <summary>
        /// Partner's channel number, or -1 when unlinked; it picks the partner's settingData slot.
        /// </summary>
        int linkNo;
        public int LinkNo
        {
            get { return linkNo; }
            set { linkNo = value; }
        }

        public int ChannelNo
        {
            get { return channelNo; }
            set { channelNo = value; }
        }

        /// <summary>
        /// Raises its notification on every assignment, even when the value is the same.
        /// </summary>
        public float VolGainMax
        {
            get { return volGainMax; }
            set
            {
                volGainMax = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VolGainMax"));
                }
            }
        }

        public float VolGainMin
        {
            get { return volGainMin; }
            set
            {
                volGainMin = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("VolGainMin"));
                }
            }
        }

        /// <summary>
        /// Partner channel, or null; set only through oriLink.
        /// </summary>
        private GridChannel linkedChannel;
        int isBypassEQ = 0;
        /// <summary>
        /// The Gains setter sets this to 1 whenever it receives an array with a non-zero gain. No
        /// code shown here sets it back to 0.
        /// </summary>
        public int IsBypassEQ
        {
            get { return isBypassEQ; }
            set
            {
                if (isBypassEQ != value)
                {
                    isBypassEQ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsBypassEQ"));
                    }
                }
            }
        }

        /// <summary>
        /// A change updates ChState through changeChState.
        /// </summary>
        public int IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                    }
                    changeChState();
                }
            }
        }

        /// <summary>
        /// Combines the selection and mute flags into one state string. For example, selected 1 and
        /// mute 1 give "SelectedMute", and selected 0 and mute 1 give "Mute". Any value other than
        /// 1 counts as off.
        /// </summary>
        void changeChState()
        {
            if (isSelected == 1 && isMute == 1)
            {
                ChState = "SelectedMute";
            }
            else if (isSelected == 1)
            {
                ChState = "Selected";
            }
            else if (isMute == 1)
            {
                ChState = "Mute";
            }
            else
            {
                ChState = "";
            }
        }

        public string ChState
        {
            get { return chState; }
            set
            {
                // Logs every assignment, including unchanged ones; the notification is raised only
                // on a change.
                Console.WriteLine("ChState=" + value);
                if (chState != value)
                {
                    chState = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ChState"));
                    }
                }
            }
        }

		//是否极性翻转
        public int TogglePhase
        {
            get { return togglePhase; }
            set
            {
                if (togglePhase != value)
                {
                    togglePhase = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("TogglePhase"));
                    }
                }
            }
        }

        public int Cliped
        {
            get { return cliped; }
            set
            {
                if (cliped != value)
                {
                    cliped = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Cliped"));
                    }
                }
            }
        }

        /// <summary>
        /// Writes this channel's current filter values into settingData slot chNo. Only slots 0..5
        /// have a case; other numbers write nothing.
        /// </summary>
        private void UISetLinkedChHiLoFreq(int chNo)
        {
            switch (chNo)
            {
                case 0:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq1, ref commonData.settingData.highSlope1,
                    ref commonData.settingData.lowFreq1, ref commonData.settingData.lowSlope1);
                    break;
                case 1:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq2, ref commonData.settingData.highSlope2,
                    ref commonData.settingData.lowFreq2, ref commonData.settingData.lowSlope2);
                    break;
                case 2:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq3, ref commonData.settingData.highSlope3,
                    ref commonData.settingData.lowFreq3, ref commonData.settingData.lowSlope3);
                    break;
                case 3:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq4, ref commonData.settingData.highSlope4,
                    ref commonData.settingData.lowFreq4, ref commonData.settingData.lowSlope4);
                    break;
                case 4:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq5, ref commonData.settingData.highSlope5,
                    ref commonData.settingData.lowFreq5, ref commonData.settingData.lowSlope5);
                    break;
                case 5:
                    UISetHiLoFreqAndSlope(ref commonData.settingData.highFreq6, ref commonData.settingData.highSlope6,
                    ref commonData.settingData.lowFreq6, ref commonData.settingData.lowSlope6);
                    break;
            }
        }

        /// <summary>
        /// Like the other filter setters, this writes the partner's field directly, so the partner
        /// raises no notification and does not recurse back. It then packs this channel's values
        /// into the partner's slot only. For example, with hiPassFreq at 20, setting 15 stores 0 on
        /// both channels.
        /// </summary>
        public int HiPassFreq
        {
            get { return hiPassFreq; }
            set
            {
                if (hiPassFreq != value)
                {
                    // Values below 20 Hz become 0, here and on the linked channel.
                    if (value < 20) value = 0;   //20以下过滤掉
                    hiPassFreq = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HiPassFreq"));
                    }

                    if (linkedChannel != null)
                    {                        
                        linkedChannel.hiPassFreq = value;
                        UISetLinkedChHiLoFreq(linkNo);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Comparison happens before the adjustment below, so a rejected value can still trigger a
        /// notification.
        /// </summary>
        public int LowPassFreq
        {
            get
            {
                return lowPassFreq;
            }
            set
            {
                if (lowPassFreq != value)
                {
                    // Keeps the low-pass frequency at or above the high-pass frequency. For
                    // example, with the high-pass at 80, a value of 50 is stored as 80.
                    if (value < hiPassFreq)
                    {
                        Console.WriteLine("\n value:" + value + " hiPassFreq:" + hiPassFreq);
                        value = hiPassFreq;
                    }
                    lowPassFreq = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LowPassFreq"));
                    }
                    if (linkedChannel != null)
                    {
                        linkedChannel.lowPassFreq = value;
                        UISetLinkedChHiLoFreq(linkNo);
                    }
                }
            }
        }
        /// <summary>
        /// Same flow as HiPassFreq: notify, copy the value into the partner's field, then pack into
        /// the partner's slot.
        /// </summary>
        public int HiSlopeIndex
        {
            get
            {
                return hiSlopeIndex;
            }
            set
            {
                if (hiSlopeIndex != value)
                {
                    hiSlopeIndex = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("HiSlopeIndex"));
                    }
                    if (linkedChannel != null)
                    {
                        linkedChannel.hiSlopeIndex = value;
                        UISetLinkedChHiLoFreq(linkNo);
                    }
                }
            }
        }

        /// <summary>
        /// Re-announces all four filter properties without changing them, so bound views refresh
        /// their filter controls.
        /// </summary>
        public void refreshGrid_Splite()
        {
            Console.WriteLine("\n refreshGrid_Splite");
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("HiPassFreq"));
                PropertyChanged(this, new PropertyChangedEventArgs("LowPassFreq"));
                PropertyChanged(this, new PropertyChangedEventArgs("HiSlopeIndex"));
                PropertyChanged(this, new PropertyChangedEventArgs("LowSlopeIndex"));
            }
        }
          
        /// <summary>
        /// Same flow as HiSlopeIndex, applied to the low-pass slope.
        /// </summary>
        public int LowSlopeIndex
        {
            get
            {
                return lowSlopeIndex;
            }
            set
            {
                if (LowSlopeIndex != value)
                {
                    lowSlopeIndex = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("LowSlopeIndex"));
                    }
                    if (linkedChannel != null)
                    {
                        linkedChannel.lowSlopeIndex = value;
                        UISetLinkedChHiLoFreq(linkNo);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the array reference and always notifies; settingData is not updated here.
        /// </summary>
        public int[] Freqs
        {
            get { return freqs; }
            set {
                freqs = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Freqs"));
                }
            }
        }

        /// <summary>
        /// The comparison is by reference, so editing elements of the current array in place does
        /// not pass through this setter. Only a different array raises "Gains" and triggers the
        /// scan that sets IsBypassEQ to 1 when any gain is non-zero.
        /// </summary>
        public float[] Gains
        {
            get { return gains; }
            set
            {
                if (gains != value)
                {
                    gains = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Gains"));
                    }
                    foreach (float g in gains)
                    {
                        if (g != 0)
                        {
                            IsBypassEQ = 1;
                            return;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Replaces the array reference and always notifies, even when the same array is passed
        /// (resetEQ relies on this).
        /// </summary>
        public float[] Eqs
        {
            get { return eqs; }
            set
            {
                eqs = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Eqs"));
                }
            }
        }

        /// <summary>
        /// Always notifies, even for an unchanged index.
        /// </summary>
        public int SpeakerSelectIndex
        {
            get { return speakerSelectIndex; }
            set
            {
                speakerSelectIndex = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SpeakerSelectIndex"));
                }
            }
        }

        /// <summary>
        /// Holds per-band flags, initially all false; neither accessor raises a notification.
        /// </summary>
        public bool[] Enables
        {
            get { return enables; }
            set { enables = value; }
        }

        /// <summary>
        /// Stores the value without raising a notification.
        /// </summary>
        public ushort DelayValue
        {
            get { return delayValue; }
            set
            {
                if (value != delayValue)
                {
                    delayValue = value;
                }
            }
        }
    }

    
    /// <summary>
    /// Converts between an int frequency and display text with an "Hz" suffix for WPF bindings.
    /// </summary>
    public class GridChFreqConvert : IValueConverter
    { 
      /// <summary>
      /// The value must be a boxed int, or the unboxing cast throws InvalidCastException. For
      /// example, 125 becomes "125Hz", and null becomes an empty string.
      /// </summary>
      public Object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      { 
          if (value == null)
          {
            return "";
          }

          return (int)value + "Hz";//参数1是绑定属性值 
      }

      /// <summary>
      /// Parses user text back into an int, accepting an "Hz" suffix in any letter case. Empty or
      /// unparsable text yields 0 instead of an error. For example, "125 Hz" becomes "125 " after
      /// the suffix is cut, which int.Parse accepts because trailing white space is allowed, giving
      /// 125; "1k" gives 0. A non-string value throws at the cast.
      /// </summary>
      public Object  ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
          int freq = 0;
          if (value == null)
            return freq;

          string szFreq = (string)value;

          if (szFreq.EndsWith("hz") || szFreq.EndsWith("Hz") || szFreq.EndsWith("HZ") || szFreq.EndsWith("hZ"))
          {
              szFreq = szFreq.Substring(0, szFreq.Length - 2);
          }

          if (szFreq.Length == 0)
              return freq;

          try
          {
              freq = int.Parse(szFreq);
              
          }
          catch (Exception)
          {         
          }

          return freq;
     }
   }
}
