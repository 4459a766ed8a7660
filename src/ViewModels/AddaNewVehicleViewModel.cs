/*
 * The view model behind a popup form for adding a vehicle. It builds a device picker from the
 * cached user configuration and a driver picker from the current vehicle's details, and it holds
 * each form field with its own error text and visibility flag. The constructor fills DeviceList
 * straight away, but it starts GetVehicleDetailById without awaiting it, so DriverList can be
 * filled after the page first binds. Field setters only ever clear their error flags, once a value
 * becomes non-empty or positive. The add command checks connectivity and posts the fields as
 * multipart form data; on success it reloads the configuration, closes the popup and replaces the
 * main page.
 */
namespace TorsaNor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Net.Http;
    using System.Threading.Tasks;
    using TorsaNor.Models;
    using TorsaNor.Services;
    using TorsaNor.Utilities;
    using TorsaNor.Views;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Class for add a new vehicle
    /// </summary>
    public class AddaNewVehicleViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bound properties; each property setter stores its value and
        /// raises OnPropertyChanged with its own name so bindings refresh.
        /// </summary>
        private string name;
        private string vIN;
        private string make;
        private string model;
        private string nameError;
        private string vINError;
        private string yearError;
        private string makeError;
        private string modelError;
        private string odometerError;
        private string deviceIdError;
        /// <summary>
        /// deviceId is a plain int, so 0 stands for no device and leaves the device error flag
        /// unchanged in the DeviceId setter.
        /// </summary>
        private int deviceId;
        /// <summary>
        /// year and odometer are nullable so an empty entry can be held as null; the setters' "&gt;
        /// 0" checks are false for null, so a null value leaves the error flag as it was.
        /// </summary>
        private int? year;
        private double? odometer;
        private bool isNameErrorVisible;
        private bool isVINErrorVisible;
        private bool isYearErrorVisible;
        private bool isMakeErrorVisible;
        private bool isModelErrorVisible;
        private bool isOdometerErrorVisible;
        private bool isDeviceNameErrorVisible;
        private bool isDeviceIdErrorVisible;
        /// <summary>
        /// Picker entries built in the constructor, with a placeholder at index 0 whose Value is 0.
        /// </summary>
        private ObservableCollection<DeviceSelectListItem> deviceList;
        /// <summary>
        /// OnAddaVehicleClick reads only the Value of this selection when it builds the post.
        /// </summary>
        private NewDeviceList selectedDevice;
        private ObservableCollection<DriverSelectListItem> driverList;
        private DriverSelectListItem selectedDriver;
        /// <summary>
        /// Both commands are created on first get and cached here, so every binding receives the
        /// same instance.
        /// </summary>
        private Command cmdForCancel;
        private Command cmdForAddVehicle;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddaNewVehicleViewModel"/> class, used to add new vehicle
        /// </summary>
        public AddaNewVehicleViewModel()
        {
            // Exceptions raised while building the device list are passed to
            // HandleException.GlobalError, so they do not escape the constructor.
            try
            {
                // The placeholder comes first, so a configuration with two devices yields three
                // entries: the prompt, then each device in configured order.
                ObservableCollection<DeviceSelectListItem> deviceObject = new ObservableCollection<DeviceSelectListItem>()
                {
                    new DeviceSelectListItem()
                    {
                        Text = InnovativeResource.InnovativeResource.DeviceListKey,
                        Value = 0
                    }
                };

                // When the cached configuration has no Devices, the list holds only the
                // placeholder; if GetCongigurationList itself is null, the property access throws
                // and the catch below handles it.
                if (ConstantsFiels.GetCongigurationList.Devices != null)
                {
                    foreach (Models.Device item in ConstantsFiels.GetCongigurationList.Devices)
                    {
                        // Each device is shown by its Imei and keyed by its Id, which becomes the
                        // value sent later.
                        deviceObject.Add(
                       new DeviceSelectListItem()
                       {
                           Text = item.Imei,
                           Value = item.Id,
                       });
                    }
                }

                // Assigning through the property, rather than the field, raises the DeviceList
                // change notification.
                this.DeviceList = deviceObject;
                // The returned task is not awaited, so the constructor finishes before the drivers
                // arrive; GetVehicleDetailById catches its own exceptions and sets DriverList when
                // it completes.
                this.GetVehicleDetailById().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        #region Public properties/Member

        /// <summary>
        /// Gets or sets for driver list
        /// </summary>
        public ObservableCollection<DriverSelectListItem> DriverList
        {
            get
            {
                // DriverList starts as null and is replaced as a whole by GetVehicleDetailById
                // rather than edited in place.
                return this.driverList;
            }

            set
            {
                this.driverList = value;
                this.OnPropertyChanged(nameof(this.DriverList));
            }
        }

        /// <summary>
        /// Gets or sets for selected driver
        /// </summary>
        public DriverSelectListItem SelectedDriver
        {
            get
            {
                return this.selectedDriver;
            }

            set
            {
                this.selectedDriver = value;
                this.OnPropertyChanged(nameof(this.SelectedDriver));
            }
        }

        /// <summary>
        /// Gets or sets for name
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                // The error is hidden only once the new value is non-empty, so typing hides the
                // message, while erasing the text leaves the flag as it is; a null value makes
                // Length throw a NullReferenceException.
                if (this.name.Length > 0)
                {
                    this.IsNameErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.Name));
            }
        }

        /// <summary>
        /// Gets or sets for VIN
        /// </summary>
        public string VIN
        {
            get
            {
                return this.vIN;
            }

            set
            {
                this.vIN = value;
                // Same rule as Name: a non-empty VIN hides its error, an empty one keeps the flag,
                // and null throws on Length.
                if (this.vIN.Length > 0)
                {
                    this.IsVINErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.VIN));
            }
        }

        /// <summary>
        /// Gets or sets for year
        /// </summary>
        public int? Year
        {
            get
            {
                return this.year;
            }

            set
            {
                this.year = value;
                // The nullable comparison is lifted: null > 0 is false, so Year = null keeps the
                // current flag, while Year = 2015 hides it.
                if (this.year > 0)
                {
                    this.IsYearErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.Year));
            }
        }

        /// <summary>
        /// Gets or sets for make
        /// </summary>
        public string Make
        {
            get
            {
                return this.make;
            }

            set
            {
                this.make = value;
                // A non-empty Make hides its error, and null throws on Length.
                if (this.make.Length > 0)
                {
                    this.IsMakeErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.Make));
            }
        }

        /// <summary>
        /// Gets or sets for model
        /// </summary>
        public string Model
        {
            get
            {
                return this.model;
            }

            set
            {
                this.model = value;
                // A non-empty Model hides its error, and null throws on Length.
                if (this.model.Length > 0)
                {
                    this.IsModelErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.Model));
            }
        }

        /// <summary>
        /// Gets or sets for odometer
        /// </summary>
        public double? Odometer
        {
            get
            {
                return this.odometer;
            }

            set
            {
                this.odometer = value;
                // Same lifted comparison as Year: 0 or null leaves the flag, while 12.5 clears it.
                if (this.odometer > 0)
                {
                    this.IsOdometerErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.Odometer));
            }
        }

        /// <summary>
        /// Gets or sets the value for the device ID
        /// </summary>
        public int DeviceId
        {
            get
            {
                return this.deviceId;
            }

            set
            {
                this.deviceId = value;
                // 0 is the placeholder value in the device list, so only a real device id hides
                // the error.
                if (this.deviceId > 0)
                {
                    this.IsDeviceIdErrorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.DeviceId));
            }
        }

        /// <summary>
        /// Gets or sets for username error
        /// </summary>
        public string NameError
        {
            get
            {
                return this.nameError;
            }

            set
            {
                // Setting the text does not show it; the matching IsNameErrorVisible flag is a
                // separate property.
                this.nameError = value;
                this.OnPropertyChanged(nameof(this.NameError));
            }
        }

        /// <summary>
        /// Gets or sets for vin error
        /// </summary>
        public string VINError
        {
            get
            {
                return this.vINError;
            }

            set
            {
                // Text only; visibility is controlled by IsVINErrorVisible.
                this.vINError = value;
                this.OnPropertyChanged(nameof(this.VINError));
            }
        }

        /// <summary>
        /// Gets or sets for year error
        /// </summary>
        public string YearError
        {
            get
            {
                return this.yearError;
            }

            set
            {
                // Text only; visibility is controlled by IsYearErrorVisible.
                this.yearError = value;
                this.OnPropertyChanged(nameof(this.YearError));
            }
        }

        /// <summary>
        /// Gets or sets for make error
        /// </summary>
        public string MakeError
        {
            get
            {
                return this.makeError;
            }

            set
            {
                this.makeError = value;
                this.OnPropertyChanged(nameof(this.MakeError));
            }
        }

        /// <summary>
        ///  Gets or sets for deviceID error
        /// </summary>
        public string DeviceIdError
        {
            get
            {
                return this.deviceIdError;
            }

            set
            {
                // Text only; visibility is controlled by IsDeviceIdErrorVisible, which the
                // DeviceId setter clears for any id above 0.
                this.deviceIdError = value;
                this.OnPropertyChanged(nameof(this.DeviceIdError));
            }
        }

        /// <summary>
        /// Gets or sets for model error
        /// </summary>
        public string ModelError
        {
            get
            {
                return this.modelError;
            }

            set
            {
                this.modelError = value;
                this.OnPropertyChanged(nameof(this.ModelError));
            }
        }

        /// <summary>
        /// Gets or sets for odometer error
        /// </summary>
        public string OdometerError
        {
            get
            {
                return this.odometerError;
            }

            set
            {
                this.odometerError = value;
                this.OnPropertyChanged(nameof(this.OdometerError));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is username in errr
        /// </summary>
        public bool IsNameErrorVisible
        {
            get
            {
                return this.isNameErrorVisible;
            }

            set
            {
                // Cleared by the Name setter once the name is non-empty; this class never sets it
                // to true.
                this.isNameErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsNameErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is vin error visible
        /// </summary>
        public bool IsVINErrorVisible
        {
            get
            {
                return this.isVINErrorVisible;
            }

            set
            {
                this.isVINErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsVINErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is year error visible
        /// </summary>
        public bool IsYearErrorVisible
        {
            get
            {
                return this.isYearErrorVisible;
            }

            set
            {
                this.isYearErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsYearErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is make error visible
        /// </summary>
        public bool IsMakeErrorVisible
        {
            get
            {
                return this.isMakeErrorVisible;
            }

            set
            {
                this.isMakeErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsMakeErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is model error visible
        /// </summary>
        public bool IsModelErrorVisible
        {
            get
            {
                return this.isModelErrorVisible;
            }

            set
            {
                this.isModelErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsModelErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is odometer error visible
        /// </summary>
        public bool IsOdometerErrorVisible
        {
            get
            {
                return this.isOdometerErrorVisible;
            }

            set
            {
                this.isOdometerErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsOdometerErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is Device Name error visible
        /// </summary>
        public bool IsDeviceNameErrorVisible
        {
            get
            {
                return this.isDeviceNameErrorVisible;
            }

            set
            {
                // Unlike the other flags, no field setter in this class clears this one.
                this.isDeviceNameErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsDeviceNameErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is device id error visible
        /// </summary>
        public bool IsDeviceIdErrorVisible
        {
            get
            {
                return this.isDeviceIdErrorVisible;
            }

            set
            {
                this.isDeviceIdErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsDeviceIdErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets the device list
        /// </summary>
        public ObservableCollection<DeviceSelectListItem> DeviceList
        {
            get
            {
                return this.deviceList;
            }

            set
            {
                this.deviceList = value;
                this.OnPropertyChanged(nameof(this.DeviceList));
            }
        }

        /// <summary>
        /// Gets or sets the selected device
        /// </summary>
        public NewDeviceList SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }

            set
            {
                // Setting the selection does not touch DeviceId or its error flag; the two are
                // kept separately.
                this.selectedDevice = value;
                this.OnPropertyChanged(nameof(this.SelectedDevice));
            }
        }

        #endregion Public properties/Member

        #region Command Property

        /// <summary>
        /// Gets the cancel command
        /// </summary>
        public Command CommandForCancel
        {
            get
            {
                if (this.cmdForCancel != null)
                {
                    return this.cmdForCancel;
                }

                // OnCancelClick is static, so the command needs no instance state; the lambda
                // awaits it, and OnCancelClick handles its own exceptions.
                return this.cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true));
            }
        }

        /// <summary>
        /// Gets the add vehicle command
        /// </summary>
        public Command CommandForaddVehicle
        {
            get
            {
                if (this.cmdForAddVehicle != null)
                {
                    return this.cmdForAddVehicle;
                }

                // The command is built without a can-execute check, so it stays enabled and each
                // invocation runs a full post.
                return this.cmdForAddVehicle = new Command(async () => await this.OnAddaVehicleClick().ConfigureAwait(true));
            }
        }

        #endregion Command Property

        #region Click Events

        /// <summary>
        /// Method for cancel button
        /// </summary>
        /// <returns>returns awaitable result</returns>
        public static async Task OnCancelClick()
        {
            try
            {
                // Closes the top popup with animation; this is both the cancel action and the
                // closing step after a successful add, and any exception is passed to GlobalError
                // rather than rethrown.
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Method for add new vehicle
        /// </summary>
        /// <returns>returns awaitable result</returns>
        public async Task OnAddaVehicleClick()
        {
            try
            {
                // IsBusy is reset in both result branches, offline, and in the catch block.
                this.IsBusy = true;
                // The multipart content lives until the end of this block, after every await in
                // the success and failure branches has finished.
                using (var postData = new MultipartFormDataContent())
                {
                    // Each optional part starts as an empty placeholder, so the Dispose calls
                    // below always have an object to dispose; a part is added to the form only
                    // when its value is set, so a null field is left out of the request rather
                    // than sent empty.
                    StringContent device = new StringContent(string.Empty);
                    if (this.SelectedDevice != null)
                    {
                        // Invariant culture keeps the id's digits free of locale formatting.
                        device = new StringContent(Convert.ToString(this.SelectedDevice.Value, CultureInfo.InvariantCulture));
                        postData.Add(device, InnovativeResource.InnovativeResource.DeviceIdKey);
                    }

                    StringContent make = new StringContent(string.Empty);
                    // Only null is filtered out; an empty Make is still added as an empty part.
                    if (this.Make != null)
                    {
                        make = new StringContent(this.Make);
                        postData.Add(make, InnovativeResource.InnovativeResource.MakeKey);
                    }

                    StringContent model = new StringContent(string.Empty);
                    if (this.Model != null)
                    {
                        model = new StringContent(this.Model);
                        postData.Add(model, InnovativeResource.InnovativeResource.ModelKey);
                    }

                    StringContent name = new StringContent(string.Empty);
                    if (this.Name != null)
                    {
                        name = new StringContent(this.Name);
                        postData.Add(name, InnovativeResource.InnovativeResource.NameKey);
                    }

                    // Odometer is always added: Convert.ToString gives an empty string for null,
                    // and invariant culture keeps the decimal point, so 1234.5 is sent as "1234.5"
                    // and not "1234,5".
                    StringContent odometer = new StringContent(Convert.ToString(this.Odometer, CultureInfo.InvariantCulture));
                    postData.Add(odometer, InnovativeResource.InnovativeResource.OdometerKey);

                    StringContent vin = new StringContent(string.Empty);
                    if (this.VIN != null)
                    {
                        vin = new StringContent(this.VIN);
                        postData.Add(vin, InnovativeResource.InnovativeResource.VINKey);
                    }

                    // The check is only for null, so choosing the placeholder driver sends its
                    // Value 0 as "0".
                    StringContent driverId = new StringContent(string.Empty);
                    if (this.SelectedDriver != null)
                    {
                        driverId = new StringContent(Convert.ToString(this.SelectedDriver.Value, CultureInfo.InvariantCulture));
                        postData.Add(driverId, InnovativeResource.InnovativeResource.DriverIdKey);
                    }

                    // Year is always added, with an empty string when it is null and, for example,
                    // "2015" otherwise.
                    StringContent year = new StringContent(Convert.ToString(this.Year, CultureInfo.InvariantCulture));
                    postData.Add(year, InnovativeResource.InnovativeResource.YearKey);
                    // Only full Internet access counts; any other state shows the alert and
                    // returns before anything is posted.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await AddNewVehicleServices.PostAddavehicle(postData).ConfigureAwait(true);
                    }
                    else
                    {
                        // Nothing was posted, so a result left in Helper by an earlier request is
                        // not read.
                        this.IsBusy = false;
                        await App.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        return;
                    }

                    // Success is read from Helper.IsStatusCode, and the failure text from
                    // Helper.ErrorMessage, rather than from a value returned by the post call.
                    if (Helper.IsStatusCode)
                    {
                        this.IsBusy = false;
                        // The configuration is fetched again before the page is replaced, so
                        // ConstantsFiels holds the post-add configuration when MasterContainerPage
                        // is built.
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);
                        await App.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterVehicleAddedMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        // The steps run in order: the alert is awaited until the user dismisses
                        // it, then the popup closes, then the main page is swapped.
                        await OnCancelClick().ConfigureAwait(true);
                        App.Current.MainPage = new MasterContainerPage();
                    }
                    else
                    {
                        this.IsBusy = false;
                        // On failure the popup stays open with the entered values intact, and the
                        // Helper message is shown.
                        await App.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }

                    // These explicit disposals run only when nothing threw earlier; the catch path
                    // skips them and relies on the using block.
                    device.Dispose();
                    make.Dispose();
                    model.Dispose();
                    name.Dispose();
                    odometer.Dispose();
                    vin.Dispose();
                    year.Dispose();
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and the busy state is cleared, so the form can be
                // submitted again.
                HandleException.GlobalError(ex);
                this.IsBusy = false;
            }
        }

        #endregion Click Events

        #region Get Service

        /// <summary>
        /// Method for get vehicle detail service
        /// </summary>
        /// <returns>returns awaitable result</returns>
        public async Task GetVehicleDetailById()
        {
            try
            {
                // When offline, the driver list is left untouched and an alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // With no current vehicle, no details are fetched and the driver list ends up
                    // holding only the placeholder.
                    if (ConstantsFiels.Currentvehicle != null)
                    {
                        var vehicleDetail = await GetVehicleServices.GetVehicleDetail(ConstantsFiels.Currentvehicle.Id).ConfigureAwait(true);
                        // The service's items are stored first, then copied below behind the
                        // placeholder.
                        this.DriverList = new ObservableCollection<DriverSelectListItem>(vehicleDetail.DriverSelectListItems);
                    }

                    // The placeholder has Value 0 at index 0, the same convention as the device
                    // list.
                    var driverObject = new ObservableCollection<DriverSelectListItem>()
                    {
                        new DriverSelectListItem()
                        {
                            Text = InnovativeResource.InnovativeResource.DriverListKey,
                            Value = 0
                        }
                    };

                    // Copies each item into a new object; if the service returns two drivers, the
                    // final list is placeholder, first driver, second driver.
                    if (ConstantsFiels.Currentvehicle != null)
                    {
                        foreach (var item in this.DriverList)
                        {
                            driverObject.Add(new DriverSelectListItem()
                            {
                                Text = item.Text,
                                Value = item.Value,
                            });
                        }
                    }

                    // Replacing the whole collection raises a single DriverList change for the
                    // bound picker.
                    this.DriverList = driverObject;
                    // The method's task completes only after a further two-second pause that
                    // follows the list update.
                    await Task.Delay(2000);
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the detail service, is reported through
                // GlobalError and leaves DriverList as it was.
                HandleException.GlobalError(ex);
            }
        }

        #endregion Get Service
    }
}
