/*
 * Plain id and name pair with a country id, without any JSON mapping.
 */
namespace TorsaNor.Models
{
    public class StateModels
    {
        public int StateId { get; set; }
        public string StateName { get; set; }

        public int CountryId { get; set; }
    }
}
