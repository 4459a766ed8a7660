namespace TorsaNor.Models
{
    /// <summary>
    /// A device offered in a picker: the same text and value pair as NewDeviceList, so the add-vehicle
    /// page can keep the picked one.
    /// </summary>
    public class DeviceSelectListItem : NewDeviceList
    {
    }
}
