using System;

namespace VelraTro.Security.Model
{
    /// <summary>
    /// One vehicle passage through a gate.
    /// </summary>
    public class PushVehicleItemRequest : BasePushDeviceRequest
    {
        public string License { get; set; }

        public int InOrOut { get; set; }

        public int Color { get; set; }

        public int LiftType { get; set; }

        public DateTime LiftTime { get; set; }

        /// <summary>
        /// Path of the head photo under the content root.
        /// </summary>
        public string VehicleHeadName { get; set; }

        /// <summary>
        /// Path of the body photo under the content root.
        /// </summary>
        public string VehicleBodyName { get; set; }
    }
}
