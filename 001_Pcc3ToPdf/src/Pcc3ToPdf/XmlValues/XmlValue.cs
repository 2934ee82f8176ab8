/*
 * A simple mutable pair of an identifier and its text value.
 */
namespace Pcc3ToPdf.XmlValues
{
    public class XmlValue
    {
        public string Id { get; set; }
        
        public string Value { get; set; }
    }
}
