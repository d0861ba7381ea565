/*
 * Declares enums that mirror entity data types, with only the members the drivers use. Code
 * elsewhere matches their published lower-camel-case names as strings. DeviceUxCategory carries an
 * EntityDataType id, and the camera code maps its power, encoding and content values onto these
 * enums.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    // The enums of the entity data types mirrored in this folder; only the values the code uses.
    // Published by name, lower-camel-cased.

    [EntityDataType(Id = "crestron:DeviceUxCategory")]
    public enum DeviceUxCategory { Other, Awning, Fan, Fireplace, GarageDoor, Hvac, Light, Lock, Sensor, Shade }

    public enum LockState { Locked, Unlocked, Jammed, Locking, Unlocking }

    public enum LockErrorCode { Success, Failure }

    public enum LockEventType { Locked, LockedRemotely, Unlocked, UnlockedRemotely }

    public enum EntryState { Closed, Open, Opening, Closing }

    public enum EntryError { Jammed, ObjectInPath, ManuallyStopped, Unknown }

    /// <summary>
    /// The camera maps its own power states onto these; any state it does not list becomes On.
    /// </summary>
    public enum DevicePowerState { Off, On, PoweringOn, PoweringOff }

    public enum SceneControllerSaveError { Denied, Invalid }

    public enum MediaDeviceContentAttribute { Video, Audio }

    public enum MediaDeviceConnectorType { Stream }

    /// <summary>
    /// The camera parses encoding strings against these names, ignoring case, so "h264" gives H264.
    /// </summary>
    public enum MediaStreamEncoding { H264, H265, Mjpeg, Aac, Pcm }

    /// <summary>
    /// Has no members, so its default value 0 has no name.
    /// </summary>
    public enum EntryUserManagementAccessType { }

    public enum EntryUserManagementErrorCode { }

    /// <summary>
    /// Published names are lower-camel-cased. The camera acts only on step, moveDirection and
    /// moveStop; ramp reaches no case there.
    /// </summary>
    public enum CommandFunction { Step, Ramp, Stop, MoveDirection, MoveStop }

    public enum LightTunableTuningMode { White, Color }

    public enum LightTypeVariant { }
}
