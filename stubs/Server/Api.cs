// Stand-in for the app's backend: every service the app calls, routed and read through the app's own
// resource class, so paths and form-field names are the ones the app sends. The caller is always
// found from the Basic credentials, never from an id in the path.
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using R = TorsaNor.InnovativeResource.InnovativeResource;

namespace TorsaNor.Server;

/// <summary>A refusal: a 4xx status with one sentence the app shows as it is.</summary>
internal sealed class Refusal : Exception
{
    public int Status { get; }
    public Refusal(int status, string sentence) : base(sentence) => Status = status;
}

/// <summary>One request: who asks (null on the anonymous services), its form and route.</summary>
internal sealed class Call
{
    public HttpContext Http;
    public Store S;
    public UserRec User;
    public string Prefix;
    public Dictionary<string, string> Form;

    public bool Has(string key) => Form.ContainsKey(key);
    public string Field(string key) => Form.TryGetValue(key, out var value) ? value : null;
    public int Route(string name) => int.Parse((string)Http.Request.RouteValues[name], CultureInfo.InvariantCulture);
    public AccountRec Account => S.AccountOf(User);
}

internal static class Api
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // Relaxed escaping: the answers are read as JSON, never put into HTML, so "+" and "'" stay readable.
    static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // The 24 alert flags: the field name in the setup form, in the profile form, and on the user.
    static readonly (string Setup, string Profile, string Json)[] AlertFields =
    {
        (R.FTSDeviceOrVehicleMovementStartedByEmailKey, R.UUDeviceOrVehicleMovementStartedByEmailKey, "deviceOrVehicleMovementStartedByEmail"),
        (R.FTSDeviceOrVehicleMovementStartedByPushKey, R.UUDeviceOrVehicleMovementStartedByPushKey, "deviceOrVehicleMovementStartedByPush"),
        (R.FTSDeviceOrVehicleMovementStartedBySmsKey, R.UUDeviceOrVehicleMovementStartedBySmsKey, "deviceOrVehicleMovementStartedBySms"),
        (R.FTSDeviceOrVehicleMovementEndedByEmailKey, R.UUDeviceOrVehicleMovementEndedByEmailKey, "deviceOrVehicleMovementEndedByEmail"),
        (R.FTSDeviceOrVehicleMovementEndedByPushKey, R.UUDeviceOrVehicleMovementEndedByPushKey, "deviceOrVehicleMovementEndedByPush"),
        (R.FTSDeviceOrVehicleMovementEndedBySmsKey, R.UUDeviceOrVehicleMovementEndedBySmsKey, "deviceOrVehicleMovementEndedBySms"),
        (R.FTSUserVehicleBatteryLowByEmailKey, R.UUUserVehicleBatteryLowByEmailKey, "vehicleBatteryLowByEmail"),
        (R.FTSUserVehicleBatteryLowByPushKey, R.UUUserVehicleBatteryLowByPushKey, "vehicleBatteryLowByPush"),
        (R.FTSUserVehicleBatteryLowBySmsKey, R.UUVehicleBatteryLowBySmsKey, "vehicleBatteryLowBySms"),
        (R.FTSUserVehicleGeofenceEnteredPermanentByEmailKey, R.UUVehicleGeofenceEnteredPermanentByEmailKey, "vehicleGeofenceEnteredPermanentByEmail"),
        (R.FTSUserVehicleGeofenceEnteredPermanentByPushKey, R.UUVehicleGeofenceEnteredPermanentByPushKey, "vehicleGeofenceEnteredPermanentByPush"),
        (R.FTSUserVehicleGeofenceEnteredPermanentBySmsKey, R.UUVehicleGeofenceEnteredPermanentBySmsKey, "vehicleGeofenceEnteredPermanentBySms"),
        (R.FTSUserVehicleGeofenceExitedPermanentByEmailKey, R.UUVehicleGeofenceExitedPermanentByEmailKey, "vehicleGeofenceExitedPermanentByEmail"),
        (R.FTSUserVehicleGeofenceExitedPermanentByPushKey, R.UUVehicleGeofenceExitedPermanentByPushKey, "vehicleGeofenceExitedPermanentByPush"),
        (R.FTSUserVehicleGeofenceExitedPermanentBySmsKey, R.UUVehicleGeofenceExitedPermanentBySmsKey, "vehicleGeofenceExitedPermanentBySms"),
        (R.FTSUserVehicleGeofenceExitedTempByEmailKey, R.UUVehicleGeofenceExitedTempByEmailKey, "vehicleGeofenceExitedTempByEmail"),
        (R.FTSUserVehicleGeofenceExitedTempByPushKey, R.UUVehicleGeofenceExitedTempByPushKey, "vehicleGeofenceExitedTempByPush"),
        (R.FTSUserVehicleGeofenceExitedTempBySmsKey, R.UUVehicleGeofenceExitedTempBySmsKey, "vehicleGeofenceExitedTempBySms"),
        (R.FTSUserVehicleGlassbreakByEmailKey, R.UUVehicleGlassbreakByEmailKey, "vehicleGlassbreakByEmail"),
        (R.FTSUserVehicleGlassbreakByPushKey, R.UUVehicleGlassbreakByPushKey, "vehicleGlassbreakByPush"),
        (R.FTSUserVehicleGlassbreakBySmsKey, R.UUVehicleGlassbreakBySmsKey, "vehicleGlassbreakBySms"),
        (R.FTSUserVehicleSpeedingByEmailKey, R.UUVehicleSpeedingByEmailKey, "vehicleSpeedingByEmail"),
        (R.FTSUserVehicleSpeedingByPushKey, R.UUVehicleSpeedingByPushKey, "vehicleSpeedingByPush"),
        (R.FTSUserVehicleSpeedingBySmsKey, R.UUVehicleSpeedingBySmsKey, "vehicleSpeedingBySms"),
    };

    public static void Map(WebApplication app, Store s, string prefix)
    {
        void On(string verb, string path, Func<Call, IResult> handler, bool anonymous = false) =>
            app.MapMethods(prefix + path, new[] { verb }, (Func<HttpContext, Task<IResult>>)(http => Handle(http, s, prefix, handler, anonymous)));

        const string User = "{userId}";   // ignored: the caller comes from the credentials
        On("GET", R.getUserConfigurationUrl1 + User + R.getUserConfigurationUrl2, Configuration);
        On("PUT", R.RegisterMobileDeviceKey, RegisterMobileDevice);
        On("POST", R.registerURL, Register, anonymous: true);
        On("POST", R.resetPasswordUrl, ForgotPassword, anonymous: true);
        On("PUT", R.updatePasswordUrl1 + User + R.updatePasswordUrl2, ChangePassword);
        On("PUT", R.emailVerificationUrl1 + User + R.emailVerificationUrl2, SendEmailCode);
        On("PUT", R.phoneVerificationUrl1 + User + R.phoneVerificationUrl2, SendPhoneCode);
        On("GET", R.completesetupUrl1 + User + R.completesetupUrl2, PendingVehicles);
        On("PUT", R.UpdateCompetesetupUrlKey1 + User + R.UpdateCompetesetupUrlKey2, CompleteSetup);
        On("PUT", R.getUpdateUserInfoUrl + User, UpdateProfile);
        On("POST", R.tripsUrl1 + User + R.tripsUrl2, Trips);
        On("GET", R.PointsUrlKey1 + "{tripId:int}" + R.PointsUrlKey2, Points);
        On("POST", R.galleryUrl1 + User + R.galleryUrl2, Gallery);
        On("GET", R.vehicleUrl1 + "{vehicleId:int}", GetVehicle);
        On("PUT", R.UpdateVehicleUrlKey + "{vehicleId:int}", UpdateVehicle);
        On("POST", R.AddVehicleUrlKey, AddVehicle);
        On("PUT", R.sosUrl1 + "{vehicleId:int}" + R.sosUrl2, Sos);
        On("GET", R.locationUrl1 + "{deviceId:int}" + R.locationUrl2, Location);
        On("PUT", R.locateDeviceUrl1 + "{deviceId:int}" + R.locateDeviceUrl2, Locate);
        On("PUT", R.strobeLightUrl1 + "{deviceId:int}" + R.strobeLightUrl2, StrobeLight);
        On("PUT", R.ArmDeviceUrlKey1 + "{deviceId:int}" + R.ArmDeviceUrlKey2, c => Arm(c, true));
        On("PUT", R.DisArmDeviceUrlKey1 + "{deviceId:int}" + R.DisArmDeviceUrlKey2, c => Arm(c, false));
        On("PUT", R.CapturePhotoUrlKey1 + "{deviceId:int}" + R.CapturePhotoUrlKey2, CapturePhoto);
        On("POST", R.ActivateDeviceUrlKey, ActivateDevice);
        On("PUT", R.getUpdateAccountUrl1 + "{accountId:int}", UpdateAccount);
        On("POST", R.AddContactUrlKey, AddContact);
        On("PUT", R.UpdateContactUrlKey + "{contactId:int}", UpdateContact);
        On("DELETE", R.DeleteContactUrlKey + "{contactId:int}", DeleteContact);
        On("GET", R.GetNotificationUrlKey, Notifications);
        On("POST", R.UpdateNotificationUrlKey, ReadNotification);
        On("POST", R.feedbackURL, Feedback);

        // The bytes behind the gallery's absolute image URLs. The phone loads and shares them
        // without credentials, as it would from a storage host.
        app.MapGet(prefix + "/photos/{file}", (string file) => Photo(s, file, 320, 240));
        app.MapGet(prefix + "/photos/thumbnails/{file}", (string file) => Photo(s, file, 96, 72));
    }

    static async Task<IResult> Handle(HttpContext http, Store s, string prefix, Func<Call, IResult> handler, bool anonymous)
    {
        var form = new Dictionary<string, string>();
        if (http.Request.HasFormContentType)
        {
            try
            {
                foreach (var field in await http.Request.ReadFormAsync())
                    form[field.Key] = field.Value.Count > 0 ? field.Value[0] ?? "" : "";
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is IOException)
            {
                return Text(400, "The form of this request could not be read.");
            }
        }
        lock (s)
        {
            try
            {
                var user = FindUser(s, http.Request.Headers.Authorization.ToString(), out var builtIn);
                if (user == null && !anonymous)
                {
                    http.Response.Headers.WWWAuthenticate = "Basic realm=\"TorsaNor\"";
                    return Text(401, builtIn ? "Please sign in to use this service." : R.LoginErrorMessage);
                }
                return handler(new Call { Http = http, S = s, User = user, Prefix = prefix, Form = form });
            }
            catch (Refusal refusal)
            {
                return Text(refusal.Status, refusal.Message);
            }
        }
    }

    static UserRec FindUser(Store s, string header, out bool builtIn)
    {
        builtIn = false;
        var scheme = R.BasicAuthentication + " ";
        if (!header.StartsWith(scheme, StringComparison.OrdinalIgnoreCase)) return null;
        string pair;
        try
        {
            pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(scheme.Length).Trim()));
        }
        catch (FormatException)
        {
            return null;
        }
        var colon = pair.IndexOf(':');
        if (colon < 0) return null;
        var (name, password) = (pair.Substring(0, colon), pair.Substring(colon + 1));
        builtIn = name == R.BasicAuthUserId && password == R.BasicAuthPassword;
        return s.Users.FirstOrDefault(u => Same(u.Email, name) && u.Password == password);
    }

    // ---- answers ----

    static IResult Json(object value) => Results.Json(value, JsonOptions, "application/json", 200);
    static IResult Text(int status, string sentence) => Results.Text(sentence, "text/plain; charset=utf-8", Encoding.UTF8, status);
    static IResult Done() => Results.Ok();
    static Refusal No(int status, string sentence) => new(status, sentence);

    // ---- reading fields ----

    static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    static string Clean(string text) => string.IsNullOrWhiteSpace(text) ? null : text.Trim();

    static string Required(Call c, string key, string sentence) => Clean(c.Field(key)) ?? throw No(400, sentence);

    static bool IsEmail(string text) => Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    static bool IsPhone(string text) => Regex.IsMatch(text, @"^[\d\s()+.-]+$") && text.Count(char.IsDigit) == 10;

    static void CheckPassword(string password)
    {
        var ok = password.Length >= 10 && password.Any(char.IsDigit) && password.Any(char.IsUpper) && password.Any(char.IsLower)
            && password.Any(ch => "!@#$%^&*()_+=[{]};:<>|./?,-".Contains(ch));
        if (!ok) throw No(400, R.PasswordPattern);
    }

    /// <summary>"hh:mm:ss", "hh:mm" or "" (no time) → "HH:mm" or null.</summary>
    static string Time(string text, string what)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        string[] formats = { @"h\:mm\:ss", @"hh\:mm\:ss", @"h\:mm", @"hh\:mm" };
        if (!TimeSpan.TryParseExact(text.Trim(), formats, Inv, out var time) || time >= TimeSpan.FromDays(1))
            throw No(400, $"The {what} time of the notification window is not a time of day.");
        return time.ToString(@"hh\:mm", Inv);
    }

    static int? SpeedLimit(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        if (!int.TryParse(text.Trim(), NumberStyles.Integer, Inv, out var speed) || speed <= 0 || speed > 300)
            throw No(400, "The speed limit must be a whole number between 1 and 300.");
        return speed;
    }

    static Dictionary<string, bool> ReadAlerts(Call c, bool setupForm)
    {
        var flags = new Dictionary<string, bool>();
        foreach (var field in AlertFields)
        {
            var key = setupForm ? field.Setup : field.Profile;
            if (!c.Has(key)) continue;
            if (!bool.TryParse(c.Field(key).Trim(), out var on)) throw No(400, $"The alert setting {key} must be True or False.");
            flags[field.Json] = on;
        }
        return flags;
    }

    static void ApplyAlerts(UserRec u, Dictionary<string, bool> flags)
    {
        foreach (var (name, on) in flags)
        {
            u.Alerts.Remove(name);
            if (on) u.Alerts.Add(name);
        }
    }

    /// <summary>True when a code was given that matches the one sent; a wrong code is refused.</summary>
    static bool CodeMatches(string given, string sent, bool alreadyVerified, string what)
    {
        if (string.IsNullOrWhiteSpace(given) || alreadyVerified) return false;
        if (sent != null && given.Trim() == sent) return true;
        throw No(400, $"The {what} verification code is not correct.");
    }

    static string NewCode() => Random.Shared.Next(100000, 1000000).ToString(Inv);

    static void IssueEmailCode(Store s, UserRec u)
    {
        u.EmailVerificationCode = NewCode();
        s.Send(u.Email, "Your e-mail verification code", "Your e-mail verification code: " + u.EmailVerificationCode);
    }

    static void IssuePhoneCode(Store s, UserRec u)
    {
        u.PhoneVerificationCode = NewCode();
        s.Send(u.Phone, "Text message", "Your phone verification code: " + u.PhoneVerificationCode);
    }

    static DeviceRec UnboundDevice(Store s, string code)
    {
        var device = s.Devices.FirstOrDefault(d => d.ActivationCode != null && Same(d.ActivationCode, code))
            ?? throw No(404, "No device has this activation code.");
        if (device.AccountId != null) throw No(409, "This activation code has already been used.");
        return device;
    }

    // ---- users ----

    static IResult Configuration(Call c)
    {
        var s = c.S;
        var a = c.Account;
        return Json(new
        {
            account = Store.AccountJson(a),
            contacts = s.Contacts.Where(x => x.AccountId == a.Id).OrderBy(x => x.Id).Select(Store.ContactJson).ToList(),
            devices = s.Devices.Where(d => d.AccountId == a.Id).OrderBy(d => d.Id).Select(Store.DeviceJson).ToList(),
            user = Store.UserJson(c.User),
            vehicles = s.Vehicles.Where(v => v.AccountId == a.Id).OrderBy(v => v.Id).Select(s.VehicleJson).ToList(),
        });
    }

    static IResult RegisterMobileDevice(Call c)
    {
        var id = c.Field(R.RMDRegistrationIdKey) ?? "";
        var entry = $"{id}|{c.Field("Name")}|{c.Field("Platform")}";
        c.User.MobileDevices.RemoveAll(d => d.StartsWith(id + "|", StringComparison.Ordinal));
        c.User.MobileDevices.Add(entry);
        Console.WriteLine($"[mobile device] {c.User.Email}: {entry}");
        return Done();
    }

    static IResult Register(Call c)
    {
        var s = c.S;
        var name = Required(c, R.RegisterNameKey, R.EnterName);
        var email = Required(c, R.RegisterEmailKey, R.EnterEmailRegistration);
        if (!IsEmail(email)) throw No(400, R.InvalidEmailId);
        var phone = Required(c, R.RegisterPhoneKey, R.EnterPhone);
        if (!IsPhone(phone)) throw No(400, R.EnterPhone);
        var password = c.Field(R.RegisterPasswordKey);
        if (string.IsNullOrEmpty(password)) throw No(400, R.EnterPassword);
        CheckPassword(password);
        var code = Required(c, R.RegisterActivationCodeKey, R.EnterActivationCodeRegistration);
        if (s.Users.Any(u => Same(u.Email, email))) throw No(409, "An account already uses this e-mail address.");
        var device = UnboundDevice(s, code);

        var account = new AccountRec { Id = s.NextId(s.Accounts, a => a.Id) };
        s.Accounts.Add(account);
        device.AccountId = account.Id;
        var user = new UserRec
        {
            Id = s.NextId(s.Users, u => u.Id),
            AccountId = account.Id,
            Name = name,
            Email = email,
            Phone = phone,
            Password = password,
            CanSos = true,
            PendingDeviceIds = { device.Id },
        };
        s.Users.Add(user);
        // The setup page asks for both codes, so they go out now.
        IssueEmailCode(s, user);
        IssuePhoneCode(s, user);
        return Json(new { user = Store.UserJson(user) });
    }

    static IResult ForgotPassword(Call c)
    {
        var email = Required(c, R.ForgotPasswordEmalText, R.LoginEmail);
        var user = c.S.Users.FirstOrDefault(u => Same(u.Email, email)) ?? throw No(404, "No account uses this e-mail address.");
        user.Password = "Tmp#" + NewCode() + "xY";
        user.IsReset = true;
        c.S.Send(user.Email, "Your temporary password", "Sign in with this temporary password and choose a new one: " + user.Password);
        return Done();
    }

    static IResult ChangePassword(Call c)
    {
        var password = c.Field(R.Password);
        var confirmation = c.Field(R.PasswordConfirmation);
        if (string.IsNullOrEmpty(password)) throw No(400, R.EnterPassword);
        if (string.IsNullOrEmpty(confirmation)) throw No(400, R.EnterConfirmPassword);
        if (password != confirmation) throw No(400, R.PasswordMismatchError);
        CheckPassword(password);
        c.User.Password = password;
        c.User.IsReset = false;
        return Done();
    }

    static IResult SendEmailCode(Call c)
    {
        if (c.User.IsEmailVerified) throw No(409, "Your e-mail address is already verified.");
        IssueEmailCode(c.S, c.User);
        return Done();
    }

    static IResult SendPhoneCode(Call c)
    {
        if (string.IsNullOrWhiteSpace(c.User.Phone)) throw No(400, "There is no phone number to verify.");
        if (c.User.IsPhoneVerified) throw No(409, "Your phone number is already verified.");
        IssuePhoneCode(c.S, c.User);
        return Done();
    }

    static IResult PendingVehicles(Call c) => Json(new
    {
        pendingVehicles = c.User.PendingDeviceIds
            .Select(id => c.S.Devices.FirstOrDefault(d => d.Id == id))
            .Where(d => d != null)
            .Select(d => new { deviceId = d.Id, fullName = d.Label })
            .ToList(),
    });

    static IResult CompleteSetup(Call c)
    {
        var s = c.S;
        var u = c.User;
        var a = c.Account;
        var start = Time(c.Field(R.FTSNotificationsStartAtKey), "start");
        var end = Time(c.Field(R.FTSNotificationsEndAtKey), "end");
        var speed = SpeedLimit(c.Field(R.FTSSpeedLimitKey));
        DeviceRec picked = null;
        var pickedText = Clean(c.Field(R.FTSPendingDevicesIdKey));
        if (pickedText != null)
        {
            if (!int.TryParse(pickedText, NumberStyles.Integer, Inv, out var deviceId) || !u.PendingDeviceIds.Contains(deviceId))
                throw No(400, "That device is not waiting to be set up.");
            picked = s.Devices.First(d => d.Id == deviceId);
        }
        else if (u.PendingDeviceIds.Count > 0 && !a.IsDealership && !s.Vehicles.Any(v => v.AccountId == a.Id))
        {
            throw No(400, R.FTSVehicleSelectErrorKey);
        }
        var alerts = ReadAlerts(c, setupForm: true);
        var emailOk = CodeMatches(c.Field(R.FTSEmailVerificationCodeKey), u.EmailVerificationCode, u.IsEmailVerified, "e-mail");
        var phoneOk = CodeMatches(c.Field(R.FTSPhoneVerificationCodeKey), u.PhoneVerificationCode, u.IsPhoneVerified, "phone");

        if (c.Has(R.FTSNotificationsStartAtKey)) a.NotificationsStartAt = start;
        if (c.Has(R.FTSNotificationsEndAtKey)) a.NotificationsEndAt = end;
        if (c.Has(R.FTSSpeedLimitKey)) a.SpeedLimit = speed;
        if (picked != null)
        {
            s.Vehicles.Add(new VehicleRec { Id = s.NextId(s.Vehicles, v => v.Id), AccountId = a.Id, Name = picked.Label, DeviceId = picked.Id });
            u.PendingDeviceIds.Remove(picked.Id);
        }
        ApplyAlerts(u, alerts);
        if (emailOk) (u.IsEmailVerified, u.EmailVerificationCode) = (true, null);
        if (phoneOk) (u.IsPhoneVerified, u.PhoneVerificationCode) = (true, null);
        u.HasCompletedSetup = true;
        return Done();
    }

    static IResult UpdateProfile(Call c)
    {
        var s = c.S;
        var u = c.User;
        var name = c.Has(R.ProfileName) ? Required(c, R.ProfileName, R.EnterName) : u.Name;
        var email = u.Email;
        if (c.Has(R.ProfileEmail))
        {
            email = Required(c, R.ProfileEmail, R.LoginEmail);
            if (!IsEmail(email)) throw No(400, R.InvalidEmailId);
            if (s.Users.Any(x => x != u && Same(x.Email, email))) throw No(409, "Another account already uses this e-mail address.");
        }
        var phone = Clean(c.Field(R.ProfilePhone)) ?? u.Phone;   // the app leaves an empty phone out
        if (phone != u.Phone && !IsPhone(phone)) throw No(400, R.EnterPhone);
        var emailChanged = !Same(email, u.Email);
        var phoneChanged = phone != u.Phone;
        var alerts = ReadAlerts(c, setupForm: false);
        // A code sent to the old address or number does not verify a new one.
        var emailOk = !emailChanged && CodeMatches(c.Field(R.ProfileEmailVerificiationCode), u.EmailVerificationCode, u.IsEmailVerified, "e-mail");
        var phoneOk = !phoneChanged && CodeMatches(c.Field(R.ProfilePhoneVerificationCode), u.PhoneVerificationCode, u.IsPhoneVerified, "phone");

        u.Name = name;
        if (emailChanged) (u.Email, u.IsEmailVerified, u.EmailVerificationCode) = (email, false, null);
        if (phoneChanged) (u.Phone, u.IsPhoneVerified, u.PhoneVerificationCode) = (phone, false, null);
        ApplyAlerts(u, alerts);
        if (emailOk) (u.IsEmailVerified, u.EmailVerificationCode) = (true, null);
        if (phoneOk) (u.IsPhoneVerified, u.PhoneVerificationCode) = (true, null);
        return Done();
    }

    // ---- trips and gallery ----

    /// <summary>The search window and vehicle of the trips and gallery forms.</summary>
    static (DateTime From, DateTime To, VehicleRec Vehicle) Window(Call c, string startKey, string endKey, string vehicleKey)
    {
        var startText = Clean(c.Field(startKey));
        var endText = Clean(c.Field(endKey));
        if (startText == null || endText == null) throw No(400, "Please choose the start and the end of the period.");
        if (!DateTime.TryParseExact(startText, R.DateFormatAPI, Inv, DateTimeStyles.None, out var from)
            || !DateTime.TryParseExact(endText, R.DateFormatAPI, Inv, DateTimeStyles.None, out var to))
            throw No(400, "The start or the end of the period is not a date and time.");
        if (from > to) throw No(400, "The start of the period must come before its end.");
        var idText = Clean(c.Field(vehicleKey)) ?? throw No(400, "Please choose a vehicle.");
        if (!int.TryParse(idText, NumberStyles.Integer, Inv, out var id)) throw No(400, "Please choose a vehicle.");
        var vehicle = c.S.VehicleOf(c.User, id) ?? throw No(404, "This vehicle is not on your account.");
        return (from, to, vehicle);
    }

    static IResult Trips(Call c)
    {
        var s = c.S;
        var (from, to, vehicle) = Window(c, R.TripsStartAtKey, R.TripsEndAtKey, R.TripsIdKey);
        var groups = s.Trips
            .Where(t => t.VehicleId == vehicle.Id && t.StartAt >= from && t.StartAt <= to)
            .OrderByDescending(t => t.StartAt)
            .GroupBy(t => t.StartAt.Date)
            .Select(g => new
            {
                dateOn = g.Key.ToString("dddd, MMMM d", Inv),
                trips = g.Select(t => new
                {
                    id = t.Id,
                    distance = t.Miles.ToString("0.0", Inv) + " mi",
                    driver = s.Drivers.FirstOrDefault(d => d.Id == t.DriverId)?.Name ?? R.NoDriverAssignedKey,
                    duration = t.Minutes < 60 ? $"{t.Minutes} min" : $"{t.Minutes / 60} h {t.Minutes % 60:00} min",
                    startAddress = t.StartAddress,
                    startAt = t.StartAt.ToString(R.TimeFormatKey, Inv),
                    endAddress = t.EndAddress,
                    endAt = t.StartAt.AddMinutes(t.Minutes).ToString(R.TimeFormatKey, Inv),
                }).ToList(),
            })
            .ToList();
        return Json(new { tripGroups = groups });
    }

    static IResult Points(Call c)
    {
        var s = c.S;
        var id = c.Route("tripId");
        var trip = s.Trips.FirstOrDefault(t => t.Id == id && s.VehicleOf(c.User, t.VehicleId) != null)
            ?? throw No(404, "This trip is not on your account.");
        // A gently bent line from start to end, with the time stamp of each point and the speed along the way.
        var count = Math.Clamp(trip.Minutes / 3 + 2, 4, 12);
        var average = trip.Miles / Math.Max(trip.Minutes, 1) * 60;
        var limit = c.Account.SpeedLimit;
        var points = new List<object>();
        for (var i = 0; i < count; i++)
        {
            var f = (double)i / (count - 1);
            var bend = Math.Sin(Math.PI * f) * 0.004;
            var speed = (int)Math.Round(average * (0.8 + 0.4 * (i * 7 % 10) / 10.0));
            var (text, color) = i == 0 ? ("Trip started", "#2E7D32")
                : i == count - 1 ? ("Trip ended", "#C62828")
                : limit != null && speed > limit ? ($"{speed} mph, over the speed limit", "#EF6C00")
                : ($"{speed} mph", "#000000");
            var at = trip.StartAt.AddMinutes(trip.Minutes * f).ToString(R.TimeFormatKey, Inv);
            points.Add(new
            {
                description = $"{at} - {text}",
                descriptionColor = color,
                latitude = Math.Round(trip.From[0] + (trip.To[0] - trip.From[0]) * f + bend, 6),
                longitude = Math.Round(trip.From[1] + (trip.To[1] - trip.From[1]) * f - bend, 6),
            });
        }
        return Json(new { points });
    }

    static IResult Gallery(Call c)
    {
        var s = c.S;
        var (from, to, vehicle) = Window(c, R.GalleryStartAt, R.GalleryEndAt, R.GalleryId);
        var images = s.Images
            .Where(i => i.VehicleId == vehicle.Id && i.At >= from && i.At <= to)
            .OrderByDescending(i => i.At)
            .ToList();
        var root = $"{c.Http.Request.Scheme}://{c.Http.Request.Host}{c.Prefix}/photos/";
        return Json(new
        {
            eventSelectListItems = images.Select(i => i.EventId).Distinct().OrderBy(id => id)
                .Select(id => new { text = s.EventText(id), value = id }).ToList(),
            images = images.Select(i => new
            {
                received = i.At.ToString("MM/dd/yyyy hh:mm tt", Inv),
                @event = s.EventText(i.EventId),
                source = root + i.File,
                thumbnail = root + "thumbnails/" + i.File,
            }).ToList(),
        });
    }

    static IResult Photo(Store s, string file, int width, int height)
    {
        lock (s)
        {
            if (!s.Images.Any(i => i.File == file)) return Text(404, "There is no such image.");
        }
        return Results.Bytes(Png.Picture(file, width, height), "image/png");
    }

    // ---- vehicles ----

    static VehicleRec MyVehicle(Call c) =>
        c.S.VehicleOf(c.User, c.Route("vehicleId")) ?? throw No(404, "This vehicle is not on your account.");

    static IResult GetVehicle(Call c)
    {
        var s = c.S;
        var vehicle = MyVehicle(c);
        var accountId = c.User.AccountId;
        return Json(new
        {
            deviceSelectListItems = s.Devices.Where(d => d.AccountId == accountId).OrderBy(d => d.Id)
                .Select(d => new { text = d.Imei, value = d.Id }).ToList(),
            driverSelectListItems = s.Drivers.Where(d => d.AccountId == accountId).OrderBy(d => d.Id)
                .Select(d => new { text = d.Name, value = d.Id }).ToList(),
            vehicle = s.VehicleJson(vehicle),
        });
    }

    static IResult AddVehicle(Call c)
    {
        var vehicle = new VehicleRec { AccountId = c.User.AccountId };
        ReadVehicleForm(c, vehicle, isNew: true);
        vehicle.Id = c.S.NextId(c.S.Vehicles, v => v.Id);
        c.S.Vehicles.Add(vehicle);
        return Json(new { vehicle = c.S.VehicleJson(vehicle) });
    }

    static IResult UpdateVehicle(Call c)
    {
        var vehicle = MyVehicle(c);
        ReadVehicleForm(c, vehicle, isNew: false);
        return Json(new { vehicle = c.S.VehicleJson(vehicle) });
    }

    /// <summary>Checks every field of the vehicle form, then applies them. A field left out keeps its value.</summary>
    static void ReadVehicleForm(Call c, VehicleRec v, bool isNew)
    {
        var s = c.S;
        var name = isNew || c.Has(R.NameKey) ? Required(c, R.NameKey, R.EnterName) : v.Name;
        var make = c.Has(R.MakeKey) ? Clean(c.Field(R.MakeKey)) : v.Make;
        var model = c.Has(R.ModelKey) ? Clean(c.Field(R.ModelKey)) : v.Model;
        var vin = c.Has(R.VINKey) ? Clean(c.Field(R.VINKey))?.ToUpperInvariant() : v.Vin;
        var year = v.Year;
        if (c.Has(R.YearKey))
        {
            var text = Clean(c.Field(R.YearKey));
            year = null;
            if (text != null)
            {
                if (!int.TryParse(text, NumberStyles.Integer, Inv, out var y) || y < 1900 || y > DateTime.Now.Year + 1)
                    throw No(400, "The year must be a four-digit year.");
                year = y;
            }
        }
        var odometer = v.Odometer;
        if (c.Has(R.OdometerKey))
        {
            var text = Clean(c.Field(R.OdometerKey));
            odometer = null;
            if (text != null)
            {
                if (!decimal.TryParse(text, NumberStyles.Number, Inv, out var o) || o < 0)
                    throw No(400, "The odometer must be a number of miles.");
                odometer = o;
            }
        }
        var deviceId = v.DeviceId;
        if (c.Has(R.DeviceIdKey))
        {
            deviceId = OptionalId(c.Field(R.DeviceIdKey), "device");
            if (deviceId is int d)
            {
                if (s.DeviceOf(c.User, d) == null) throw No(404, "This device is not on your account.");
                var other = s.VehicleWithDevice(d);
                if (other != null && other != v) throw No(409, "This device is already fitted to another vehicle.");
            }
        }
        var driverIds = v.DriverIds;
        if (c.Has(R.DriverIdKey))
        {
            var driverId = OptionalId(c.Field(R.DriverIdKey), "driver");
            if (driverId is int d && !s.Drivers.Any(x => x.Id == d && x.AccountId == c.User.AccountId))
                throw No(404, "This driver is not on your account.");
            driverIds = driverId is int id ? new List<int> { id } : new List<int>();
        }

        (v.Name, v.Make, v.Model, v.Vin, v.Year, v.Odometer, v.DeviceId, v.DriverIds) = (name, make, model, vin, year, odometer, deviceId, driverIds);
        if (deviceId is int fitted)
            foreach (var user in s.Users) user.PendingDeviceIds.Remove(fitted);
    }

    /// <summary>An id from a picker: "" or "0" (the placeholder) mean none.</summary>
    static int? OptionalId(string text, string what)
    {
        text = Clean(text);
        if (text == null || text == "0") return null;
        if (!int.TryParse(text, NumberStyles.Integer, Inv, out var id)) throw No(400, $"The {what} is not known.");
        return id;
    }

    static IResult Sos(Call c)
    {
        var s = c.S;
        var vehicle = MyVehicle(c);
        if (!c.User.CanSos) throw No(403, R.UserHasNoSos);
        var device = vehicle.DeviceId is int id ? s.Devices.FirstOrDefault(d => d.Id == id) : null;
        var where = device == null ? "" : string.Create(Inv, $" Last known position: {device.Latitude:0.00000}, {device.Longitude:0.00000}.");
        var text = $"{c.User.Name} has triggered an SOS from {vehicle.FullName}.{where}";
        s.Record($"SOS from vehicle {vehicle.Id} by {c.User.Email}");
        foreach (var contact in s.Contacts.Where(x => x.AccountId == c.User.AccountId))
        {
            if (contact.Email != null) s.Send(contact.Email, "SOS from " + c.User.Name, text);
            if (contact.Phone != null) s.Send(contact.Phone, "Text message", text);
        }
        return Done();
    }

    // ---- devices ----

    static DeviceRec MyDevice(Call c) =>
        c.S.DeviceOf(c.User, c.Route("deviceId")) ?? throw No(404, "This device is not on your account.");

    static VehicleRec VehicleFor(Call c, DeviceRec device) =>
        c.S.VehicleWithDevice(device.Id) ?? throw No(409, "This device is not fitted to a vehicle.");

    static IResult Location(Call c) => Json(new { device = Store.DeviceJson(MyDevice(c)) });

    static IResult Locate(Call c)
    {
        var device = MyDevice(c);
        // A new fix: a later time (always a new display string) and a slightly moved position.
        var now = DateTime.Now;
        now = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Kind);
        device.ReceivedAt = now > device.ReceivedAt ? now : device.ReceivedAt.AddSeconds(1);
        device.Latitude = Math.Round(device.Latitude + (Random.Shared.NextDouble() - 0.5) * 0.0008, 6);
        device.Longitude = Math.Round(device.Longitude + (Random.Shared.NextDouble() - 0.5) * 0.0008, 6);
        c.S.Record($"locate device {device.Id} ({device.Imei}) by {c.User.Email}");
        return Done();
    }

    static IResult StrobeLight(Call c)
    {
        var device = MyDevice(c);
        c.S.Record($"strobe light on device {device.Id} ({device.Imei}) by {c.User.Email}");
        return Done();
    }

    static IResult Arm(Call c, bool arm)
    {
        var device = MyDevice(c);
        var vehicle = VehicleFor(c, device);
        vehicle.IsArmed = arm;
        c.S.Record($"{(arm ? "arm" : "disarm")} vehicle {vehicle.Id} (device {device.Id}) by {c.User.Email}");
        return Done();
    }

    static IResult CapturePhoto(Call c)
    {
        var s = c.S;
        var device = MyDevice(c);
        if (!device.HasCamera) throw No(409, R.DeviceHasCameraKey);
        var vehicle = VehicleFor(c, device);
        const string requested = "Photo requested";
        var photoEvent = s.Events.FirstOrDefault(e => e.Text == requested);
        if (photoEvent == null)
        {
            photoEvent = new EventRec { Id = s.NextId(s.Events, e => e.Id), Text = requested };
            s.Events.Add(photoEvent);
        }
        var id = s.NextId(s.Images, i => i.Id);
        var now = DateTime.Now;
        s.Images.Add(new ImageRec
        {
            Id = id,
            VehicleId = vehicle.Id,
            EventId = photoEvent.Id,
            At = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, now.Kind),
            File = $"photo-{id}.png",
        });
        s.Record($"capture photo on device {device.Id} for vehicle {vehicle.Id} by {c.User.Email}: photo-{id}.png");
        return Done();
    }

    static IResult ActivateDevice(Call c)
    {
        var code = Required(c, R.ActivationCode, R.EnterActivationCodeRegistration);
        var device = UnboundDevice(c.S, code);
        device.AccountId = c.User.AccountId;
        c.S.Record($"activate device {device.Id} ({device.Imei}) for account {c.User.AccountId} by {c.User.Email}");
        return Json(new { device = Store.DeviceJson(device) });
    }

    // ---- account and contacts ----

    static IResult UpdateAccount(Call c)
    {
        if (c.Route("accountId") != c.User.AccountId) throw No(403, "You can only change your own account.");
        var a = c.Account;
        var start = Time(c.Field(R.AccountUpdateNotificationsStartAt), "start");
        var end = Time(c.Field(R.AccountUpdateNotificationsEndAt), "end");
        var speed = SpeedLimit(c.Field(R.AccountSpeedLimitKey));
        if (c.Has(R.AccountUpdateNotificationsStartAt)) a.NotificationsStartAt = start;
        if (c.Has(R.AccountUpdateNotificationsEndAt)) a.NotificationsEndAt = end;
        if (c.Has(R.AccountSpeedLimitKey)) a.SpeedLimit = speed;
        return Json(new { account = Store.AccountJson(a) });
    }

    static ContactRec MyContact(Call c)
    {
        var id = c.Route("contactId");
        return c.S.Contacts.FirstOrDefault(x => x.Id == id && x.AccountId == c.User.AccountId)
            ?? throw No(404, "This contact is not on your account.");
    }

    /// <summary>Checks the contact form, then applies it. A field left out keeps its value.</summary>
    static void ReadContactForm(Call c, ContactRec contact, bool isNew)
    {
        var name = isNew || c.Has(R.ContactNameKey) ? Required(c, R.ContactNameKey, R.EnterName) : contact.Name;
        var email = c.Has(R.ContactEmailKey) ? Clean(c.Field(R.ContactEmailKey)) : contact.Email;
        var phone = c.Has(R.ContactPhoneKey) ? Clean(c.Field(R.ContactPhoneKey)) : contact.Phone;
        if (email != null && !IsEmail(email)) throw No(400, R.InvalidEmailId);
        if (phone != null && !IsPhone(phone)) throw No(400, R.ProfileInvalidPhone);
        if (email == null && phone == null) throw No(400, "Please enter an e-mail address or a phone number for the contact.");
        (contact.Name, contact.Email, contact.Phone) = (name, email, phone);
    }

    static IResult AddContact(Call c)
    {
        var contact = new ContactRec { AccountId = c.User.AccountId };
        ReadContactForm(c, contact, isNew: true);
        contact.Id = c.S.NextId(c.S.Contacts, x => x.Id);
        c.S.Contacts.Add(contact);
        return Json(new { contact = Store.ContactJson(contact) });
    }

    static IResult UpdateContact(Call c)
    {
        var contact = MyContact(c);
        ReadContactForm(c, contact, isNew: false);
        return Json(new { contact = Store.ContactJson(contact) });
    }

    static IResult DeleteContact(Call c)
    {
        c.S.Contacts.Remove(MyContact(c));
        return Done();
    }

    // ---- notifications and feedback ----

    static IResult Notifications(Call c) => Json(new
    {
        notifications = c.S.Notifications.Where(n => n.UserId == c.User.Id).OrderByDescending(n => n.At)
            .Select(Store.NotificationJson).ToList(),
    });

    static IResult ReadNotification(Call c)
    {
        var text = Clean(c.Field(R.NotificationMessageIdKey));
        if (text == null || !int.TryParse(text, NumberStyles.Integer, Inv, out var id)) throw No(400, "Please say which notification was read.");
        var notification = c.S.Notifications.FirstOrDefault(n => n.Id == id && n.UserId == c.User.Id)
            ?? throw No(404, "This notification is not yours.");
        notification.IsRead = true;
        return Done();
    }

    static IResult Feedback(Call c)
    {
        var message = Required(c, R.ResetPasswordMessage, R.FeedbackMessage);
        if (message.Length > 4000) throw No(400, "Feedback can be at most 4000 characters long.");
        Console.WriteLine($"[feedback] from {c.User.Email}: {message}");
        return Done();
    }
}
