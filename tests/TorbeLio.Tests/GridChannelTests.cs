/*
 * Exercises GridChannel against commonData.settingData, with the test class acting as the
 * IMcuCallback so that speaker reports land in reports; make also records every PropertyChanged
 * name in changed. The asserts trace each setter down to the bytes it leaves in the settings.
 * Channel n writes the slots numbered n + 1, and frequencies are split into FreqH and FreqL. A
 * gain g is written as GainL = 150 + 10g, and a Q as Peaking_Q = 10Q. Linked pairs are checked on
 * both sides.
 */
using System.Collections.Generic;
using TorbeLio.Model;
using Xunit;

namespace TorbeLio.Tests
{
    // commonData.settingData is static: every test uses its own channel numbers, and xunit runs
    // the tests of one class one after another.
    public class GridChannelTests : IMcuCallback
    {
        /// <summary>
        /// Each entry reads chNo:pos:type:isUser; xunit builds a new instance for every test, so
        /// both lists start empty.
        /// </summary>
        List<string> reports = new List<string>();
        List<string> changed = new List<string>();

        void IMcuCallback.GridChUIUpdateCarSpeaker(int chNo, byte pos, byte type, bool isUser)
        {
            reports.Add(chNo + ":" + pos + ":" + type + ":" + isUser);
        }

        GridChannel make(int chNo)
        {
            GridChannel ch = new GridChannel(chNo, this);
            ch.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            return ch;
        }

        /// <summary>
        /// A short name for the shared settings, read after each edit.
        /// </summary>
        static commonData._SettingData data
        {
            get { return commonData.settingData; }
        }

        [Fact]
        public void SpeakerChoiceAndDevicePairReportToTheWindow()
        {
            GridChannel ch = make(7);
            // Choosing index 4 reports pos 6, type 8 and isUser true.
            ch.setSpeakerTypeBySelectIndex(4);
            Assert.Equal("7:6:8:True", reports[0]);

            // Setting the pair from the device side maps it back to select index 5 and reports
            // isUser false.
            ch.setSpeakerTypeAndPos(2, 3);
            Assert.Equal(5, ch.SpeakerSelectIndex);
            Assert.Equal("7:2:3:False", reports[1]);

            // Pos 0 with type 3 maps to index 0 and is reported as 0:0, not as the values passed
            // in.
            ch.setSpeakerTypeAndPos(0, 3);
            Assert.Equal(0, ch.SpeakerSelectIndex);
            Assert.Equal("7:0:0:False", reports[2]);
        }

        [Fact]
        public void LinkCopiesEverythingToThePartnerAndUnlinkFreesBoth()
        {
            GridChannel a = make(1);
            GridChannel b = make(2);
            a.invalidate(GridChannel.UPTYPE.GAIN, 3, 5);
            // Band 25 is stored in chEqState3 at index 4, not in inEqState3.
            a.invalidate(GridChannel.UPTYPE.GAIN, 25, -2);
            a.invalidate(GridChannel.UPTYPE.EQ, 3, 2);
            a.invalidate(GridChannel.UPTYPE.FREQ, 3, 45);
            a.IsMute = 1;
            a.VolGain = 5;
            a.HiPassFreq = 300;
            a.LowPassFreq = 8000;
            a.HiSlopeIndex = 2;
            a.LowSlopeIndex = 3;

            a.linkToOther(b, true);

            // Each LinkNo holds the partner's channel number.
            Assert.Equal(2, a.LinkNo);
            Assert.Equal(1, b.LinkNo);
            Assert.Equal(a.Gains, b.Gains);
            Assert.Equal(a.Eqs, b.Eqs);
            Assert.Equal(a.Freqs, b.Freqs);
            Assert.Equal(1, b.IsMute);
            Assert.Equal(5, b.VolGain);
            Assert.Equal(new[] { 300, 8000, 2, 3 }, new[] { b.HiPassFreq, b.LowPassFreq, b.HiSlopeIndex, b.LowSlopeIndex });
            // The slots numbered 3 belong to b, channel 2, and are written as the copied values
            // reach it.
            Assert.Equal(5, data.ch3Level);
            // 300 is split into FreqH 1 and FreqL 44 (256 + 44), and 8000 into 0x1F and 0x40.
            Assert.Equal(new byte[] { 1, 44, 2, 0x1F, 0x40, 3 }, new[] { data.highFreq3.FreqH, data.highFreq3.FreqL,
                data.highSlope3.SlopeValue, data.lowFreq3.FreqH, data.lowFreq3.FreqL, data.lowSlope3.SlopeValue });
            // Frequency 45 fits in FreqL alone; gain 5 gives GainL 200, and Q 2 gives Peaking_Q
            // 20.
            Assert.Equal(new byte[] { 0, 45, 0, 200, 20 }, new[] { data.inEqState3[3].FreqH, data.inEqState3[3].FreqL,
                data.inEqState3[3].GainH, data.inEqState3[3].GainL, data.inEqState3[3].Peaking_Q });
            // Gain -2 at band 25 gives 150 - 20 = 130.
            Assert.Equal(130, data.chEqState3[4].GainL);
            // The partner's setters write this channel's own slots too; its low slope ends there.
            Assert.Equal(3, data.lowSlope2.SlopeValue);

            // Gain edits follow the link while it stands, and stop when it is undone.
            a.VolGain = 3;
            Assert.Equal(3, b.VolGain);
            a.linkToOther(null, true);
            // Unlinking from one side clears both LinkNo values to -1.
            Assert.Equal(-1, a.LinkNo);
            Assert.Equal(-1, b.LinkNo);
            a.VolGain = 4;
            Assert.Equal(3, b.VolGain);
        }

        [Fact]
        public void BandEditClampsCopiesToThePartnerAndWritesBothChannels()
        {
            GridChannel a = make(3);
            GridChannel b = make(4);
            a.linkToOther(b, true);

            a.invalidate(GridChannel.UPTYPE.GAIN, 3, 20);
            // Gain 20 is limited to 10 and stored as GainL 250, in a's inEqState4 slot and in b's
            // inEqState5 slot.
            Assert.Equal(10, a.Gains[3]);
            Assert.Equal(10, b.Gains[3]);
            Assert.Equal(0, data.inEqState4[3].GainH);
            Assert.Equal(250, data.inEqState4[3].GainL);
            Assert.Equal(250, data.inEqState5[3].GainL);

            a.invalidate(GridChannel.UPTYPE.GAIN, 25, -20);
            // -20 stops at -15 and 30000 stops at 20000, which splits into 0x4E and 0x20.
            Assert.Equal(-15, b.Gains[25]);
            a.invalidate(GridChannel.UPTYPE.FREQ, 25, 30000);
            Assert.Equal(20000, b.Freqs[25]);
            Assert.Equal(0x4E, data.chEqState4[4].FreqH);
            Assert.Equal(0x20, data.chEqState5[4].FreqL);
            a.invalidate(GridChannel.UPTYPE.FREQ, 0, 5);
            // Frequencies below 20 are raised to 20.
            Assert.Equal(20, a.Freqs[0]);
            Assert.Equal(20, data.inEqState4[0].FreqL);

            a.invalidate(GridChannel.UPTYPE.EQ, 1, 0);
            // Q is kept between 0.1 and 9, written as Peaking_Q 1 and 90.
            Assert.Equal(0.1f, b.Eqs[1]);
            Assert.Equal(1, data.inEqState5[1].Peaking_Q);
            a.invalidate(GridChannel.UPTYPE.EQ, 1, 50);
            Assert.Equal(9, a.Eqs[1]);
            Assert.Equal(90, data.inEqState4[1].Peaking_Q);
        }

        [Fact]
        public void CrossoverKeepsItsRulesAndWritesThePartnersSlots()
        {
            GridChannel a = make(0);
            GridChannel b = make(5);
            a.linkToOther(b, true);

            a.HiPassFreq = 10;
            // A high-pass frequency of 10 reads back as 0.
            Assert.Equal(0, a.HiPassFreq);
            a.HiPassFreq = 300;
            a.LowPassFreq = 50;
            // With the high-pass at 300, a low-pass request of 50 reads back as 300.
            Assert.Equal(300, a.LowPassFreq);
            a.LowPassFreq = 20000;
            a.HiSlopeIndex = 4;
            a.LowSlopeIndex = 1;

            Assert.Equal(new[] { 300, 20000, 4, 1 }, new[] { b.HiPassFreq, b.LowPassFreq, b.HiSlopeIndex, b.LowSlopeIndex });
            // Channel 5 owns the slots numbered 6, and 20000 appears there as 0x4E and 0x20.
            Assert.Equal(new byte[] { 1, 44, 4, 0x4E, 0x20, 1 }, new[] { data.highFreq6.FreqH, data.highFreq6.FreqL,
                data.highSlope6.SlopeValue, data.lowFreq6.FreqH, data.lowFreq6.FreqL, data.lowSlope6.SlopeValue });
        }

        [Fact]
        public void ResetEqRestoresDefaultsAndWritesFlatGains()
        {
            GridChannel ch = make(6);
            ch.invalidate(GridChannel.UPTYPE.GAIN, 2, 5);
            ch.invalidate(GridChannel.UPTYPE.EQ, 2, 1);
            ch.invalidate(GridChannel.UPTYPE.FREQ, 2, 33);
            // Gain 5 on band 2 is written as 150 + 50.
            Assert.Equal(200, data.inEqState7[2].GainL);

            ch.resetEQ();

            Assert.All(ch.Eqs, q => Assert.Equal(GridChannel.DEF_EQ, q));
            // resetEQ brings band 2's frequency back to 31, not to the 33 set above.
            Assert.Equal(31, ch.Freqs[2]);
            Assert.All(ch.Gains, g => Assert.Equal(0, g));
            // The flat gain 0 also reaches the settings slot as 150.
            Assert.Equal(150, data.inEqState7[2].GainL);
        }

        [Fact]
        public void BypassGoesFlatAndBringsTheCurveBack()
        {
            GridChannel ch = make(7);
            ch.invalidate(GridChannel.UPTYPE.GAIN, 4, 6);
            ch.invalidate(GridChannel.UPTYPE.GAIN, 30, -3);

            ch.IsBypassEQ = 1;
            // With IsBypassEQ set, restoreEq zeroes every gain and writes 150 to the slots of band
            // 4 and of band 30, which lands at chEqState8[9].
            ch.restoreEq();
            Assert.All(ch.Gains, g => Assert.Equal(0, g));
            Assert.Equal(150, data.inEqState8[4].GainL);
            Assert.Equal(150, data.chEqState8[9].GainL);

            ch.IsBypassEQ = 0;
            // Clearing the flag and restoring again brings back the gains from before the bypass:
            // 6 as 210 and -3 as 120.
            ch.restoreEq();
            Assert.Equal(6, ch.Gains[4]);
            Assert.Equal(-3, ch.Gains[30]);
            Assert.Equal(210, data.inEqState8[4].GainL);
            Assert.Equal(120, data.chEqState8[9].GainL);
        }

        [Fact]
        public void SelectionMuteAndPhaseShowOnTheStrip()
        {
            GridChannel ch = make(0);
            ch.IsSelected = 1;
            // ChState joins Selected and Mute in that order and is empty when neither is set.
            Assert.Equal("Selected", ch.ChState);
            ch.IsMute = 1;
            Assert.Equal("SelectedMute", ch.ChState);
            ch.IsSelected = 0;
            Assert.Equal("Mute", ch.ChState);
            ch.IsMute = 0;
            Assert.Equal("", ch.ChState);

            ch.TogglePhase = 1;
            // For phase only the PropertyChanged name is checked, through the list that make
            // fills.
            Assert.Contains("TogglePhase", changed);
        }
    }
}
