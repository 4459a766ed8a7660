using System;
using System.Collections.Generic;
using TorsaNor.Models;
using Xamarin.Forms.GoogleMaps;

namespace TorsaNor.ViewModels
{
    public class TripsPlayBackViewModel : BaseViewModel
    {
        public static event Action<double, double> setInitiaCameraUpdate;
        public static event Action<List<Position>> calcluateRoute;
        public static event Action<Position, int, List<Position>> updateLocationPostion;
        public static event Action<double> updateProgressBar;
        public static event Action<List<Position>> resetLocationPostion;
        public static TripsModel SelectedTrip { get; set; }
    }
}
