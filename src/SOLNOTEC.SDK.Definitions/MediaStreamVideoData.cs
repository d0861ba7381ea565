using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Represents Crestron's mediaStream:VideoData definition
    /// </summary>
    [EntityDataType(Id = "mediaStream:VideoData")]
    public class MediaStreamVideoData
    {
        public MediaStreamVideoData(double horizontalResolution, double verticalResolution, double frameRate,
            string displayMethod)
        {
            HorizontalResolution = horizontalResolution;
            VerticalResolution = verticalResolution;
            FrameRate = frameRate;
            DisplayMethod = displayMethod;
        }
        /// <summary>
        /// Gets the video horizontal resolution in pixels
        /// </summary>
        [EntityProperty]
        public double HorizontalResolution { get; private set; }
        /// <summary>
        /// Gets the video vertical resolution in pixels
        /// </summary>
        [EntityProperty]
        public double VerticalResolution { get; private set; }
        /// <summary>
        /// Gets the frame rate in frames per second
        /// </summary>
        [EntityProperty]
        public double FrameRate { get; private set; }
        /// <summary>
        /// Gets the enumerated video display method
        /// </summary>
        [EntityProperty]
        public string DisplayMethod { get; private set; }
    }
}
