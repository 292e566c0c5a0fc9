/*
 * Same shape as Result510, filled by the 557 reader from its own columns: key pair, descriptions,
 * count and summed amount.
 */
namespace TorneLor.models
{
    public class Result557
    {
        public string ClaveContribucion { get; set; }
        public string Contribucion { get; set; }
        public string ClaveFormaPago { get; set; }
        public string FormaPago { get; set; }
        public int Cantidad { get; set; }
        public double Importe { get; set; }
    }
}
