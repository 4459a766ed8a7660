/*
 * Plain address data with no JSON attributes, so serialized names match the property names.
 */
namespace TorsaNor.Models
{
    public class Address
    {
        public string City { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string PostalCode { get; set; }
        public short ZoneId { get; set; }
    }
}
