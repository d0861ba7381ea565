/*
 * Describes one connector of a media device for the entity model: its name, node, group, slot
 * label and connector type, plus collections of content attributes, mutually exclusive connectors
 * and compatibility ids. Every value is set once by the constructor through private setters, and
 * the entity model reads them through the attributed getters. The collections are held by
 * reference, so the private setters prevent reassignment but not changes made through the
 * collection objects themselves.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Definitions
{

    [EntityDataType(Id = "mediaDevice:Connector")]
    public class MediaDeviceConnector
    {
        private string name;

        /// <summary>
        /// Held as a plain string. Nothing in this class looks it up or checks it against a
        /// MediaDeviceNode.
        /// </summary>
        private string node;

        private string group;

        private ICollection<MediaDeviceContentAttribute> contentAttributes;

        private string slotLabel;

        private MediaDeviceConnectorType type;

        /// <summary>
        /// Names of other connectors, stored as strings. Nothing here checks that they exist or
        /// that each connector lists the other in return.
        /// </summary>
        private ICollection<string> mutuallyExclusiveConnectors;

        private ICollection<string> compatibilityIds;

        /// <summary>
        /// Takes eight values in one fixed order. Name, node and group are adjacent strings, so
        /// swapping them still compiles and passes unnoticed. Nothing is null-checked, so any
        /// collection may arrive as null rather than empty.
        /// </summary>
        public MediaDeviceConnector(string name, string node, string group, ICollection<MediaDeviceContentAttribute> contentAttributes, string slotLabel, MediaDeviceConnectorType type, ICollection<string> mutuallyExclusiveConnectors, ICollection<string> compatibilityIds)
        {
            this.Name = name;
            this.Node = node;
            this.Group = group;
            this.ContentAttributes = contentAttributes;
            this.SlotLabel = slotLabel;
            this.Type = type;
            this.MutuallyExclusiveConnectors = mutuallyExclusiveConnectors;
            this.CompatibilityIds = compatibilityIds;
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
        public string Node
        {
            get
            {
                return this.node;
            }

            private set
            {
                this.node = value;
            }
        }
        [EntityPropertyAttribute()]
        public string Group
        {
            get
            {
                return this.group;
            }

            private set
            {
                this.group = value;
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
        [EntityPropertyAttribute()]
        public string SlotLabel
        {
            get
            {
                return this.slotLabel;
            }

            private set
            {
                this.slotLabel = value;
            }
        }
        [EntityPropertyAttribute()]
        public MediaDeviceConnectorType Type
        {
            get
            {
                return this.type;
            }

            private set
            {
                this.type = value;
            }
        }
        [EntityPropertyAttribute()]
        public ICollection<string> MutuallyExclusiveConnectors
        {
            get
            {
                return this.mutuallyExclusiveConnectors;
            }

            private set
            {
                this.mutuallyExclusiveConnectors = value;
            }
        }
        [EntityPropertyAttribute()]
        public ICollection<string> CompatibilityIds
        {
            get
            {
                return this.compatibilityIds;
            }

            private set
            {
                this.compatibilityIds = value;
            }
        }
    }
}
