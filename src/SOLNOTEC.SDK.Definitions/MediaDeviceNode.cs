/*
 * Describes one node of a media device for the entity model: a name and the content attributes it
 * carries, both set only in the constructor.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "mediaDevice:Node")]
    public class MediaDeviceNode
    {
        private string name;

        private ICollection<MediaDeviceContentAttribute> contentAttributes;

        /// <summary>
        /// The attribute collection is stored by reference, so a null stays null and later changes
        /// to the caller's collection show through ContentAttributes.
        /// </summary>
        public MediaDeviceNode(string name, ICollection<MediaDeviceContentAttribute> contentAttributes)
        {
            this.Name = name;
            this.ContentAttributes = contentAttributes;
        }
        [EntityPropertyAttribute()]
        public string Name
        {
            get
            {
                return this.name;
            }

            private set
            {
                this.name = value;
            }
        }
        [EntityPropertyAttribute()]
        public ICollection<MediaDeviceContentAttribute> ContentAttributes
        {
            get
            {
                return this.contentAttributes;
            }

            private set
            {
                this.contentAttributes = value;
            }
        }
    }
}
