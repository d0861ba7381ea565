using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Represents Crestron's sceneController:SceneSaveResult definition
    /// </summary>
    [EntityDataType(Id = "sceneController:SceneSaveResult")]
    public class SceneControllerSceneSaveResult
    {
        public SceneControllerSceneSaveResult(string id, SceneControllerSaveError? error, string errorMessage)
        {
            Id = id;
            Error = error;
            ErrorMessage = errorMessage;
        }
        /// <summary>
        /// The unique ID of the scene being saved
        ///  </summary>
        [EntityProperty]
        public string Id { get; private set; }
        /// <summary>
        /// The error code returned if the scene was not successfully saved
        /// </summary>
        [EntityProperty]
        public SceneControllerSaveError? Error { get; private set; }
        /// <summary>
        /// The error message returned if the scene was not successfully saved
        /// </summary>
        [EntityProperty]
        public string ErrorMessage { get; private set; }
    }
}
