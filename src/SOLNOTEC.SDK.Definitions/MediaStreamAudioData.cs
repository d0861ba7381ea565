/*
 * Carries the audio format of a media stream, a sample rate and a bit depth, for the entity model.
 * Both are fixed at construction.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "mediaStream:AudioData")]
    public class MediaStreamAudioData
    {
        private Int64 sampleRate;

        private Int64 bitDepth;

        /// <summary>
        /// Both values are stored as given with no range check, so zero or negative numbers are
        /// kept unchanged.
        /// </summary>
        public MediaStreamAudioData(Int64 sampleRate, Int64 bitDepth)
        {
            this.SampleRate = sampleRate;
            this.BitDepth = bitDepth;
        }
        [EntityPropertyAttribute()]
        public Int64 SampleRate
        {
            get
            {
                return this.sampleRate;
            }

            private set
            {
                this.sampleRate = value;
            }
        }
        [EntityPropertyAttribute()]
        public Int64 BitDepth
        {
            get
            {
                return this.bitDepth;
            }

            private set
            {
                this.bitDepth = value;
            }
        }
    }
}
