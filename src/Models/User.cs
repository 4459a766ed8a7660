/*
 * Maps the signed-in user's account record from JSON: identity, contact details, setup and
 * verification state, and one boolean per alert-and-channel pair. The alert flags follow one
 * pattern, an event name followed by Email, Push or Sms. Keys missing from the JSON leave bools
 * false, strings null and Id 0.
 */
using Newtonsoft.Json;

namespace TorsaNor.Models

{
    public class User
    {
        /// <summary>
        /// CanSos is read directly from the server; nothing in this class derives it.
        /// </summary>
        [JsonProperty("canSos")]
        public bool CanSos { get; set; }

        /// <summary>
        /// Movement alerts come as six flags, started and ended, each over email, push and SMS;
        /// every channel is stored on its own.
        /// </summary>
        [JsonProperty("deviceOrVehicleMovementStartedByEmail")]
        public bool DeviceOrVehicleMovementStartedByEmail { get; set; }

        [JsonProperty("deviceOrVehicleMovementStartedByPush")]
        public bool DeviceOrVehicleMovementStartedByPush { get; set; }

        [JsonProperty("deviceOrVehicleMovementStartedBySms")]
        public bool DeviceOrVehicleMovementStartedBySms { get; set; }

        [JsonProperty("deviceOrVehicleMovementEndedByEmail")]
        public bool DeviceOrVehicleMovementEndedByEmail { get; set; }

        [JsonProperty("deviceOrVehicleMovementEndedByPush")]
        public bool DeviceOrVehicleMovementEndedByPush { get; set; }

        [JsonProperty("deviceOrVehicleMovementEndedBySms")]
        public bool DeviceOrVehicleMovementEndedBySms { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// HasCompletedSetup and HasCompletedMobileSetup are separate keys, so one can be true
        /// while the other is false.
        /// </summary>
        [JsonProperty("hasCompletedSetup")]
        public bool HasCompletedSetup { get; set; }

        [JsonProperty("hasCompletedMobileSetup")]
        public bool HasCompletedMobileSetup { get; set; }

        /// <summary>
        /// This key uses hyphens, unlike the camelCase keys around it, and maps to a lowercase
        /// property. It is read apart from hasCompletedMobileSetup; neither value is derived from
        /// the other.
        /// </summary>
        [JsonProperty("complete-mobile-setup")]
        public bool completeMobileSetup { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Email and phone verification are two separate flags, so a user can have one without the
        /// other.
        /// </summary>
        [JsonProperty("isEmailVerified")]
        public bool IsEmailVerified { get; set; }

        [JsonProperty("isPhoneVerified")]
        public bool IsPhoneVerified { get; set; }

        [JsonProperty("isReset")]
        public bool IsReset { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// The battery-low alert follows the same event-by-channel pattern: one flag for each of
        /// email, push and SMS.
        /// </summary>
        [JsonProperty("vehicleBatteryLowByEmail")]
        public bool VehicleBatteryLowByEmail { get; set; }

        [JsonProperty("vehicleBatteryLowByPush")]
        public bool VehicleBatteryLowByPush { get; set; }

        [JsonProperty("vehicleBatteryLowBySms")]
        public bool VehicleBatteryLowBySms { get; set; }

        /// <summary>
        /// Geofence flags separate Permanent from Temp fences and entering from exiting. Permanent
        /// has both entered and exited flags, while Temp has exited flags only. Each kind has its
        /// own email, push and SMS switch.
        /// </summary>
        [JsonProperty("vehicleGeofenceEnteredPermanentByEmail")]
        public bool VehicleGeofenceEnteredPermanentByEmail { get; set; }

        [JsonProperty("vehicleGeofenceEnteredPermanentByPush")]
        public bool VehicleGeofenceEnteredPermanentByPush { get; set; }

        [JsonProperty("vehicleGeofenceEnteredPermanentBySms")]
        public bool VehicleGeofenceEnteredPermanentBySms { get; set; }

        [JsonProperty("vehicleGeofenceExitedPermanentByEmail")]
        public bool VehicleGeofenceExitedPermanentByEmail { get; set; }

        [JsonProperty("vehicleGeofenceExitedPermanentByPush")]
        public bool VehicleGeofenceExitedPermanentByPush { get; set; }

        [JsonProperty("vehicleGeofenceExitedPermanentBySms")]
        public bool VehicleGeofenceExitedPermanentBySms { get; set; }

        [JsonProperty("vehicleGeofenceExitedTempByEmail")]
        public bool VehicleGeofenceExitedTempByEmail { get; set; }

        [JsonProperty("vehicleGeofenceExitedTempByPush")]
        public bool VehicleGeofenceExitedTempByPush { get; set; }

        [JsonProperty("vehicleGeofenceExitedTempBySms")]
        public bool VehicleGeofenceExitedTempBySms { get; set; }

        /// <summary>
        /// The glass-break and speeding alerts close the set, again as one boolean for each
        /// channel.
        /// </summary>
        [JsonProperty("vehicleGlassbreakByEmail")]
        public bool VehicleGlassbreakByEmail { get; set; }

        [JsonProperty("vehicleGlassbreakByPush")]
        public bool VehicleGlassbreakByPush { get; set; }

        [JsonProperty("vehicleGlassbreakBySms")]
        public bool VehicleGlassbreakBySms { get; set; }

        [JsonProperty("vehicleSpeedingByEmail")]
        public bool VehicleSpeedingByEmail { get; set; }

        [JsonProperty("vehicleSpeedingByPush")]
        public bool VehicleSpeedingByPush { get; set; }

        [JsonProperty("vehicleSpeedingBySms")]
        public bool VehicleSpeedingBySms { get; set; }


    }
}
