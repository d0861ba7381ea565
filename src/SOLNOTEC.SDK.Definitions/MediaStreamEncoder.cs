/*
 * Describes a media stream encoder for the entity model: whether it encodes audio and video, its
 * location, its bitrate and whether bitrate is supported, the audio and video encodings, and
 * nested video and audio data objects. Every value is set once through the constructor and read
 * back through attributed getters whose setters are private. Nothing ties the Boolean flags to the
 * optional encodings or data objects, so a consumer has to read each of them on its own.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "mediaStream:Encoder")]
    public class MediaStreamEncoder
    {
        private Boolean isEncodingAudio;

        private Boolean isEncodingVideo;

        private string location;

        /// <summary>
        /// Kept even when SupportsBitrate is false. The class neither zeroes nor hides it in that
        /// case.
        /// </summary>
        private double bitrate;

        private Boolean supportsBitrate;

        /// <summary>
        /// Nullable, so null means no audio encoding was supplied, whatever IsEncodingAudio says.
        /// The video encoding below works the same way.
        /// </summary>
        private Nullable<MediaStreamEncoding> audioEncoding;

        private Nullable<MediaStreamEncoding> videoEncoding;

        /// <summary>
        /// Reference-typed, so it may be null. The audio data object below behaves the same way.
        /// </summary>
        private MediaStreamVideoData videoData;

        private MediaStreamAudioData audioData;

        /// <summary>
        /// Takes nine arguments in a fixed order. The two encodings share one enum type and the two
        /// encoding flags sit side by side, so swapping either pair still compiles. Every argument
        /// is stored as given without validation.
        /// </summary>
        public MediaStreamEncoder(Boolean isEncodingAudio, Boolean isEncodingVideo, string location, double bitrate, Boolean supportsBitrate, Nullable<MediaStreamEncoding> audioEncoding, Nullable<MediaStreamEncoding> videoEncoding, MediaStreamVideoData videoData, MediaStreamAudioData audioData)
        {
            this.IsEncodingAudio = isEncodingAudio;
            this.IsEncodingVideo = isEncodingVideo;
            this.Location = location;
            this.Bitrate = bitrate;
            this.SupportsBitrate = supportsBitrate;
            this.AudioEncoding = audioEncoding;
            this.VideoEncoding = videoEncoding;
            this.VideoData = videoData;
            this.AudioData = audioData;
        }
        [EntityPropertyAttribute()]
        public Boolean IsEncodingAudio
        {
            get
            {
                return this.isEncodingAudio;
            }

            private set
            {
                this.isEncodingAudio = value;
            }
        }
        [EntityPropertyAttribute()]
        public Boolean IsEncodingVideo
        {
            get
            {
                return this.isEncodingVideo;
            }

            private set
            {
                this.isEncodingVideo = value;
            }
        }
        [EntityPropertyAttribute()]
        public string Location
        {
            get
            {
                return this.location;
            }

            private set
            {
                this.location = value;
            }
        }
        [EntityPropertyAttribute()]
        public double Bitrate
        {
            get
            {
                return this.bitrate;
            }

            private set
            {
                this.bitrate = value;
            }
        }
        [EntityPropertyAttribute()]
        public Boolean SupportsBitrate
        {
            get
            {
                return this.supportsBitrate;
            }

            private set
            {
                this.supportsBitrate = value;
            }
        }
        [EntityPropertyAttribute()]
        public Nullable<MediaStreamEncoding> AudioEncoding
        {
            get
            {
                return this.audioEncoding;
            }

            private set
            {
                this.audioEncoding = value;
            }
        }
        [EntityPropertyAttribute()]
        public Nullable<MediaStreamEncoding> VideoEncoding
        {
            get
            {
                return this.videoEncoding;
            }

            private set
            {
                this.videoEncoding = value;
            }
        }
        [EntityPropertyAttribute()]
        public MediaStreamVideoData VideoData
        {
            get
            {
                return this.videoData;
            }

            private set
            {
                this.videoData = value;
            }
        }
        [EntityPropertyAttribute()]
        public MediaStreamAudioData AudioData
        {
            get
            {
                return this.audioData;
            }

            private set
            {
                this.audioData = value;
            }
        }
    }
}
