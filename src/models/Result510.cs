/*
 * One 510 summary group per contribution and payment-form key pair, with both descriptions, the
 * row count and the summed amount.
 */
namespace TorneLor.models
{
    public class Result510
    {

        public string ClaveContribucion { get; set; }
        public string Contribucion { get; set; }
        public string ClaveFormaPago { get; set; }
        public string FormaPago { get; set; }
        public int Cantidad { get; set; }
        public double Importe { get; set; }

    }
}
