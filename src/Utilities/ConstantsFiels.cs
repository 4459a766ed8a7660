using System.Collections.Generic;
using TorsaNor.Models;
using Xamarin.Forms.GoogleMaps;

namespace TorsaNor.Utilities
{
    /// <summary>
    /// State shared between pages: the configuration last fetched and the vehicle, device and
    /// account the user is working with.
    /// </summary>
    public static class ConstantsFiels
    {
        public static GetConfigurationResponseModel GetCongigurationList { get; set; }

        public static Vehicle Currentvehicle { get; set; }

        public static int newVehicleId { get; set; }

        public static int newDeviceId { get; set; }

        public static int newAccountId { get; set; }

        public static string newVehicleName { get; set; }

        public static string newBatteryPercent { get; set; }

        public static int newBatteryLevel { get; set; }

        public static bool CurrentdeviceHasCamera { get; set; }

        public static bool CurrentdeviceHasBattery { get; set; }

        public static bool IsArmed { get; set; }

        /// <summary>
        /// The last known fix of the current device.
        /// </summary>
        public static double OldLatitude { get; set; }

        public static double OldLongitude { get; set; }

        public static string OldReceivedAt { get; set; }

        public static string OldReceivedAtPrecise { get; set; }

        /// <summary>
        /// The ids of the unread notifications shown, to be marked read when the page closes.
        /// </summary>
        public static List<int> NotificationIdList { get; set; }

        public static Image CurrentImageSelected { get; set; }

        /// <summary>
        /// The points of the trip being played back, as the server sent them and as map positions.
        /// </summary>
        public static GetPointsResponseModel GetCurrentPointsResponseModel { get; set; }

        public static List<Position> CurrentVehiclePostionList { get; set; }
    }
}
