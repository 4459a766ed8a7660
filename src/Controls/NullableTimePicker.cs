/*
 * Keeps a nullable time in step with the base picker's non-nullable Time. A set NullableTime is
 * copied into Time, and every change of Time is copied back into NullableTime.
 */
using System;
using Xamarin.Forms;

namespace TorsaNor.Controls
{
    /// <summary>
    /// A time picker whose time may be unset: NullableTime stays null until a time is given or picked.
    /// </summary>
    public class NullableTimePicker : TimePicker
    {
        public static readonly BindableProperty NullableTimeProperty =
            BindableProperty.Create(nameof(NullableTime), typeof(TimeSpan?), typeof(NullableTimePicker), null, BindingMode.TwoWay,
                propertyChanged: (picker, oldValue, newValue) =>
                {
                    // A null value fails this pattern, so clearing NullableTime leaves Time, and
                    // the time the picker shows, unchanged.
                    if (newValue is TimeSpan time)
                    {
                        ((NullableTimePicker)picker).Time = time;
                    }
                });

        public TimeSpan? NullableTime
        {
            get => (TimeSpan?)GetValue(NullableTimeProperty);
            set => SetValue(NullableTimeProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == TimeProperty.PropertyName)
            {
                // After any change of Time, NullableTime holds that same value and so is no longer
                // null.
                NullableTime = Time;
            }
        }
    }
}
