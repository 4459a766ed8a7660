namespace TorsaNor.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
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
    /// Class for update a vehicle's details
    /// </summary>
    public class VehicleUpdateViewModel : BaseViewModel
    {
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
        private int? year;
        private decimal? odometer;
        private bool isNameErrorVisible;
        private bool isVINErrorVisible;
        private bool isYearErrorVisible;
        private bool isMakeErrorVisible;
        private bool isModelErrorVisible;
        private bool isOdometerErrorVisible;
        private bool isDeviceIdErrorVisible;
        private ObservableCollection<DeviceSelectListItem> deviceSelectListItemsList;
        private DeviceSelectListItem deviceSelect;
        private ObservableCollection<DriverSelectListItem> driverList;
        private DriverSelectListItem selectedDriver;
        private Command cmdForCancel;
        private Command cmdForUpdateVehicleDetail;

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleUpdateViewModel"/> class, filled from
        /// the vehicle the page stored in SelectedVehicle
        /// </summary>
        public VehicleUpdateViewModel()
        {
            try
            {
                this.Name = SelectedVehicle.Name;
                this.VIN = SelectedVehicle.Vin;
                this.Year = SelectedVehicle.Year;
                this.Make = SelectedVehicle.Make;
                this.Model = SelectedVehicle.Model;
                this.Odometer = SelectedVehicle.Odometer;
                // Not awaited; the pickers fill in later through their change notifications.
                this.GetVehicleDetailById().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Gets or sets the vehicle to update; VehicleUpdatePage sets it before creating this view
        /// model
        /// </summary>
        public static Vehicle SelectedVehicle { get; set; }

        #region Public properties/Member

        /// <summary>
        /// Gets or sets for driver list
        /// </summary>
        public ObservableCollection<DriverSelectListItem> DriverList
        {
            get
            {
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
        /// Gets or sets the device list
        /// </summary>
        public ObservableCollection<DeviceSelectListItem> DeviceSelectListItemsList
        {
            get
            {
                return this.deviceSelectListItemsList;
            }

            set
            {
                this.deviceSelectListItemsList = value;
                this.OnPropertyChanged(nameof(this.DeviceSelectListItemsList));
            }
        }

        /// <summary>
        /// Gets or sets the selected device
        /// </summary>
        public DeviceSelectListItem DeviceSelect
        {
            get
            {
                return this.deviceSelect;
            }

            set
            {
                this.deviceSelect = value;
                this.OnPropertyChanged(nameof(this.DeviceSelect));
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
                this.OnPropertyChanged(nameof(this.Model));
            }
        }

        /// <summary>
        /// Gets or sets for odometer
        /// </summary>
        public decimal? Odometer
        {
            get
            {
                return this.odometer;
            }

            set
            {
                this.odometer = value;
                this.OnPropertyChanged(nameof(this.Odometer));
            }
        }

        /// <summary>
        /// Gets or sets for name error
        /// </summary>
        public string NameError
        {
            get
            {
                return this.nameError;
            }

            set
            {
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
        /// Gets or sets for device id error
        /// </summary>
        public string DeviceIdError
        {
            get
            {
                return this.deviceIdError;
            }

            set
            {
                this.deviceIdError = value;
                this.OnPropertyChanged(nameof(this.DeviceIdError));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is name error visible
        /// </summary>
        public bool IsNameErrorVisible
        {
            get
            {
                return this.isNameErrorVisible;
            }

            set
            {
                this.isNameErrorVisible = value;
                this.OnPropertyChanged(nameof(this.IsNameErrorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is VIN error visible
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

                return this.cmdForCancel = new Command(async () => await OnCancelClick().ConfigureAwait(true));
            }
        }

        /// <summary>
        /// Gets the update vehicle command
        /// </summary>
        public Command CommandForUpdateVehicleDetail
        {
            get
            {
                if (this.cmdForUpdateVehicleDetail != null)
                {
                    return this.cmdForUpdateVehicleDetail;
                }

                return this.cmdForUpdateVehicleDetail = new Command(async () => await this.OnUpdateVehicleClick().ConfigureAwait(true));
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
                await PopupNavigation.Instance.PopAsync(true).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        /// <summary>
        /// Method for update vehicle
        /// </summary>
        /// <returns>returns awaitable result</returns>
        public async Task OnUpdateVehicleClick()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    this.IsBusy = true;

                    // Same form as adding a vehicle; fields are checked by the server.
                    using var postData = new MultipartFormDataContent();
                    if (this.DeviceSelect != null)
                    {
                        var device = new StringContent(Convert.ToString(this.DeviceSelect.Value, CultureInfo.InvariantCulture));
                        postData.Add(device, InnovativeResource.InnovativeResource.DeviceIdKey);
                    }

                    if (this.Make != null)
                    {
                        var make = new StringContent(this.Make);
                        postData.Add(make, InnovativeResource.InnovativeResource.MakeKey);
                    }

                    if (this.Model != null)
                    {
                        var model = new StringContent(this.Model);
                        postData.Add(model, InnovativeResource.InnovativeResource.ModelKey);
                    }

                    if (this.Name != null)
                    {
                        var name = new StringContent(this.Name);
                        postData.Add(name, InnovativeResource.InnovativeResource.NameKey);
                    }

                    var odometer = new StringContent(Convert.ToString(this.Odometer, CultureInfo.InvariantCulture));
                    postData.Add(odometer, InnovativeResource.InnovativeResource.OdometerKey);

                    if (this.VIN != null)
                    {
                        var vin = new StringContent(this.VIN);
                        postData.Add(vin, InnovativeResource.InnovativeResource.VINKey);
                    }

                    // The placeholder driver is sent as 0, as on the add-vehicle form.
                    if (this.SelectedDriver != null)
                    {
                        var driverId = new StringContent(Convert.ToString(this.SelectedDriver.Value, CultureInfo.InvariantCulture));
                        postData.Add(driverId, InnovativeResource.InnovativeResource.DriverIdKey);
                    }

                    var year = new StringContent(Convert.ToString(this.Year, CultureInfo.InvariantCulture));
                    postData.Add(year, InnovativeResource.InnovativeResource.YearKey);

                    await UpdateVehicleDetailService.PutVehicleUpdate(postData, SelectedVehicle.Id).ConfigureAwait(true);
                    if (Helper.IsStatusCode)
                    {
                        ConstantsFiels.GetCongigurationList = await GetUserConfigurationService.GetUserConfiguration().ConfigureAwait(true);

                        // The dashboard shows the current vehicle, so it is taken from the reloaded
                        // configuration before the dashboard is rebuilt.
                        ConstantsFiels.Currentvehicle = ConstantsFiels.GetCongigurationList.Vehicles.FirstOrDefault(s => s.Id == SelectedVehicle.Id);
                        ConstantsFiels.newVehicleName = ConstantsFiels.Currentvehicle.FullName;
                        this.IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, InnovativeResource.InnovativeResource.AfterVehicleUpdateMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                        await OnCancelClick().ConfigureAwait(true);
                        Application.Current.MainPage = new MasterContainerPage();
                    }
                    else
                    {
                        this.IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.AlertMessageHeader, Helper.ErrorMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
                this.IsBusy = false;
            }
        }

        #endregion Click Events

        #region Get Service

        /// <summary>
        /// Loads the device and driver choices for the vehicle and selects its current ones
        /// </summary>
        /// <returns>returns awaitable result</returns>
        public async Task GetVehicleDetailById()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var vehicleDetail = await GetVehicleServices.GetVehicleDetail(SelectedVehicle.Id).ConfigureAwait(true);

                    // The list is set before the selection, so the picker can find the selected
                    // item in its items.
                    var deviceObject = new ObservableCollection<DeviceSelectListItem>(vehicleDetail.DeviceSelectListItems);
                    this.DeviceSelectListItemsList = deviceObject;
                    this.DeviceSelect = deviceObject.FirstOrDefault(s => s.Value == SelectedVehicle.DeviceId);

                    // Value 0 stands for no driver, and is selected when the vehicle has none.
                    var driverObject = new ObservableCollection<DriverSelectListItem>()
                    {
                        new DriverSelectListItem()
                        {
                            Text = InnovativeResource.InnovativeResource.DriverListKey,
                            Value = 0
                        }
                    };
                    foreach (var item in vehicleDetail.DriverSelectListItems)
                    {
                        driverObject.Add(item);
                    }

                    this.DriverList = driverObject;
                    this.SelectedDriver = driverObject.Skip(1).FirstOrDefault(s => SelectedVehicle.DriverIds != null && SelectedVehicle.DriverIds.Contains(s.Value)) ?? driverObject[0];
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(InnovativeResource.InnovativeResource.InternetConnetionHeader, InnovativeResource.InnovativeResource.InternetConnectionMessage, InnovativeResource.InnovativeResource.CancelButton).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                HandleException.GlobalError(ex);
            }
        }

        #endregion Get Service
    }
}
