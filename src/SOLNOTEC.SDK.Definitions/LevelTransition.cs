/*
 * Describes a level change for the entity model: a target value, a duration and an optional start
 * value. All three are set once by the constructor through private setters.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using System;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "crestron:LevelTransition")]
    public class LevelTransition
    {
        private double target;

        private Int64 duration;

        private Nullable<double> start;

        /// <summary>
        /// Start is nullable, so passing null records that no starting level was given, while
        /// target and duration are always present. None of the three is range-checked, and this
        /// class does not fix the unit of Duration.
        /// </summary>
        public LevelTransition(double target, Int64 duration, Nullable<double> start)
        {
            this.Target = target;
            this.Duration = duration;
            this.Start = start;
        }
        [EntityPropertyAttribute()]
        public double Target
        {
            get
            {
                return this.target;
            }

            private set
            {
                this.target = value;
            }
        }
        [EntityPropertyAttribute()]
        public Int64 Duration
        {
            get
            {
                return this.duration;
            }

            private set
            {
                this.duration = value;
            }
        }
        [EntityPropertyAttribute()]
        public Nullable<double> Start
        {
            get
            {
                return this.start;
            }

            private set
            {
                this.start = value;
            }
        }
    }
}
