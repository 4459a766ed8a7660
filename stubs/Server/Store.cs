// Stand-in for the app's backend: the in-memory state, loaded from seed.json, and the JSON shapes the
// app reads (src/Models). Times in the seed are relative to the start of the server.
using System.Globalization;
using System.Text.Json;

namespace TorsaNor.Server;

/// <summary>A mail (or text message) the backend would have sent.</summary>
public sealed record Mail(string To, string Subject, string Text);

internal sealed class AccountRec
{
    public int Id { get; set; }
    public bool IsDealership { get; set; }
    public string NotificationsStartAt { get; set; }   // "HH:mm" or null
    public string NotificationsEndAt { get; set; }
    public int? SpeedLimit { get; set; }
    public double SpeedMultiplier { get; set; } = 1.0;
    public string UnitOfSpeedAbbreviation { get; set; } = "mph";
}

internal sealed class UserRec
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Password { get; set; }
    public bool CanSos { get; set; }
    public bool HasCompletedSetup { get; set; }
    public bool IsEmailVerified { get; set; }
    public bool IsPhoneVerified { get; set; }
    public bool IsReset { get; set; }
    public List<string> Alerts { get; set; } = new();          // JSON names of the alert flags that are on
    public List<int> PendingDeviceIds { get; set; } = new();
    public string EmailVerificationCode { get; set; }          // the last code sent, if not yet used
    public string PhoneVerificationCode { get; set; }
    public List<string> MobileDevices { get; set; } = new();   // "registrationId|name|platform"
}

internal sealed class DeviceRec
{
    public int Id { get; set; }
    public string Imei { get; set; }
    public string Name { get; set; }
    public string ActivationCode { get; set; }
    public int? AccountId { get; set; }                         // null: not yet activated
    public bool HasCamera { get; set; }
    public bool HasBattery { get; set; }
    public int? BatteryPercent { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double MinutesAgo { get; set; }
    public DateTime ReceivedAt { get; set; }

    public string Label => string.IsNullOrWhiteSpace(Name) ? "Device " + Imei : Name;
}

internal sealed class VehicleRec
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public string Name { get; set; }
    public int? Year { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string Vin { get; set; }
    public decimal? Odometer { get; set; }
    public int? DeviceId { get; set; }
    public List<int> DriverIds { get; set; } = new();
    public bool IsArmed { get; set; }
    public string DealershipName { get; set; }
    public string DealershipServicePhone { get; set; }
    public string DealershipServiceWebsite { get; set; }

    public string FullName
    {
        get
        {
            var parts = new[] { Year?.ToString(CultureInfo.InvariantCulture), Make, Model }
                .Where(p => !string.IsNullOrWhiteSpace(p));
            var text = string.Join(" ", parts);
            return text.Length > 0 ? text : Name;
        }
    }
}

internal sealed class DriverRec
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public string Name { get; set; }
}

internal sealed class ContactRec
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
}

internal sealed class NotificationRec
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Message { get; set; }
    public double HoursAgo { get; set; }
    public bool IsRead { get; set; }
    public DateTime At { get; set; }
}

internal sealed class EventRec
{
    public int Id { get; set; }
    public string Text { get; set; }
}

internal sealed class TripRec
{
    public int Id { get; set; }
    public int VehicleId { get; set; }
    public int? DriverId { get; set; }
    public double HoursAgo { get; set; }
    public int Minutes { get; set; }
    public double Miles { get; set; }
    public string StartAddress { get; set; }
    public string EndAddress { get; set; }
    public double[] From { get; set; }
    public double[] To { get; set; }
    public DateTime StartAt { get; set; }
}

internal sealed class ImageRec
{
    public int Id { get; set; }
    public int VehicleId { get; set; }
    public int EventId { get; set; }
    public double HoursAgo { get; set; }
    public string File { get; set; }
    public DateTime At { get; set; }
}

/// <summary>All state of the backend. Every access happens under a lock on the instance.</summary>
internal sealed class Store
{
    public List<AccountRec> Accounts { get; set; } = new();
    public List<UserRec> Users { get; set; } = new();
    public List<DeviceRec> Devices { get; set; } = new();
    public List<VehicleRec> Vehicles { get; set; } = new();
    public List<DriverRec> Drivers { get; set; } = new();
    public List<ContactRec> Contacts { get; set; } = new();
    public List<NotificationRec> Notifications { get; set; } = new();
    public List<EventRec> Events { get; set; } = new();
    public List<TripRec> Trips { get; set; } = new();
    public List<ImageRec> Images { get; set; } = new();

    public readonly List<Mail> Outbox = new();
    public readonly List<string> Commands = new();

    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Reads the seed and turns its relative times into times before <paramref name="now"/>.</summary>
    public static Store Load(string path, DateTime now)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip };
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options);
        foreach (var d in store.Devices) d.ReceivedAt = Second(now.AddMinutes(-d.MinutesAgo));
        foreach (var n in store.Notifications) n.At = Second(now.AddHours(-n.HoursAgo));
        foreach (var t in store.Trips) t.StartAt = Second(now.AddHours(-t.HoursAgo));
        foreach (var i in store.Images) i.At = Second(now.AddHours(-i.HoursAgo));
        return store;
    }

    static DateTime Second(DateTime t) => new DateTime(t.Ticks - t.Ticks % TimeSpan.TicksPerSecond, t.Kind);

    public int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;

    // ---- look-ups scoped to the caller ----

    public AccountRec AccountOf(UserRec u) => Accounts.First(a => a.Id == u.AccountId);
    public VehicleRec VehicleOf(UserRec u, int id) => Vehicles.FirstOrDefault(v => v.Id == id && v.AccountId == u.AccountId);
    public DeviceRec DeviceOf(UserRec u, int id) => Devices.FirstOrDefault(d => d.Id == id && d.AccountId == u.AccountId);
    public VehicleRec VehicleWithDevice(int deviceId) => Vehicles.FirstOrDefault(v => v.DeviceId == deviceId);
    public string EventText(int id) => Events.FirstOrDefault(e => e.Id == id)?.Text ?? "Event";

    /// <summary>
    /// Nothing is delivered here, where the backend would send the mail or text message: it is only
    /// added to Outbox, which tests read through Backend.Outbox, and printed to the console.
    /// </summary>
    public void Send(string to, string subject, string text)
    {
        Outbox.Add(new Mail(to, subject, text));
        Console.WriteLine($"[mail] to {to}: {subject}: {text}");
    }

    public void Record(string what)
    {
        Commands.Add(what);
        Console.WriteLine("[command] " + what);
    }

    // ---- the JSON shapes of src/Models ----

    public static readonly string[] AlertNames =
    {
        "deviceOrVehicleMovementStartedByEmail", "deviceOrVehicleMovementStartedByPush", "deviceOrVehicleMovementStartedBySms",
        "deviceOrVehicleMovementEndedByEmail", "deviceOrVehicleMovementEndedByPush", "deviceOrVehicleMovementEndedBySms",
        "vehicleBatteryLowByEmail", "vehicleBatteryLowByPush", "vehicleBatteryLowBySms",
        "vehicleGeofenceEnteredPermanentByEmail", "vehicleGeofenceEnteredPermanentByPush", "vehicleGeofenceEnteredPermanentBySms",
        "vehicleGeofenceExitedPermanentByEmail", "vehicleGeofenceExitedPermanentByPush", "vehicleGeofenceExitedPermanentBySms",
        "vehicleGeofenceExitedTempByEmail", "vehicleGeofenceExitedTempByPush", "vehicleGeofenceExitedTempBySms",
        "vehicleGlassbreakByEmail", "vehicleGlassbreakByPush", "vehicleGlassbreakBySms",
        "vehicleSpeedingByEmail", "vehicleSpeedingByPush", "vehicleSpeedingBySms",
    };

    public static Dictionary<string, object> UserJson(UserRec u)
    {
        var json = new Dictionary<string, object>
        {
            ["id"] = u.Id,
            ["name"] = u.Name,
            ["email"] = u.Email,
            ["phone"] = u.Phone,
            ["canSos"] = u.CanSos,
            ["hasCompletedSetup"] = u.HasCompletedSetup,
            ["hasCompletedMobileSetup"] = false,
            ["complete-mobile-setup"] = false,
            ["isEmailVerified"] = u.IsEmailVerified,
            ["isPhoneVerified"] = u.IsPhoneVerified,
            ["isReset"] = u.IsReset,
        };
        foreach (var name in AlertNames) json[name] = u.Alerts.Contains(name);
        return json;
    }

    public static object AccountJson(AccountRec a) => new
    {
        id = a.Id,
        isDealership = a.IsDealership,
        notificationsStartAt = a.NotificationsStartAt,
        notificationsEndAt = a.NotificationsEndAt,
        speedLimit = a.SpeedLimit,
        speedMultiplier = a.SpeedMultiplier,
        unitOfSpeedAbbreviation = a.UnitOfSpeedAbbreviation,
    };

    public static object ContactJson(ContactRec c) => new { id = c.Id, name = c.Name, phone = c.Phone, email = c.Email };

    public static object DeviceJson(DeviceRec d) => new
    {
        id = d.Id,
        imei = d.Imei,
        latitude = d.Latitude,
        longitude = d.Longitude,
        receivedAt = d.ReceivedAt.ToString("MM/dd/yyyy hh:mm:ss tt", Inv),
        receivedAtPrecise = new DateTimeOffset(d.ReceivedAt).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", Inv),
    };

    public object VehicleJson(VehicleRec v)
    {
        var device = v.DeviceId is int id ? Devices.FirstOrDefault(d => d.Id == id) : null;
        var hasBattery = device != null && device.HasBattery;
        var percent = hasBattery ? device.BatteryPercent ?? 0 : 0;
        return new
        {
            id = v.Id,
            name = v.Name,
            fullName = v.FullName,
            make = v.Make,
            model = v.Model,
            vin = v.Vin,
            year = v.Year,
            odometer = v.Odometer,
            deviceId = v.DeviceId,
            deviceHasCamera = device != null && device.HasCamera,
            deviceHasBattery = hasBattery,
            batteryPercent = hasBattery ? percent.ToString(Inv) + "%" : "",
            // Icon code read by the dashboard: 0 none, 1 full, 2 three quarters, 3 half, 4 quarter, 5 empty.
            batteryLevel = !hasBattery ? 0 : percent >= 88 ? 1 : percent >= 63 ? 2 : percent >= 38 ? 3 : percent >= 13 ? 4 : 5,
            isArmed = v.IsArmed,
            driverIds = v.DriverIds.ToList(),
            dealershipName = v.DealershipName,
            dealershipServicePhone = v.DealershipServicePhone,
            dealershipServiceWebsite = v.DealershipServiceWebsite,
        };
    }

    public static object NotificationJson(NotificationRec n) => new
    {
        id = n.Id,
        isRead = n.IsRead,
        message = n.Message,
        receivedAt = n.At.ToString("MM/dd/yyyy hh:mm tt", Inv),
    };
}
