namespace TorsaNor.Models
{
    /// <summary>
    /// The answer of the configuration request; the app reads none of its fields.
    /// </summary>
    public class ConfigurationResponseModel
    {
    }
}
