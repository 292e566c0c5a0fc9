/*
 * One 501 summary group: an operation type, a document key and how many rows share both.
 */
namespace TorneLor.models
{
    public class Result501
    {
        public string ClaveDocumento { get; set; }
        public string TipoOperacion { get; set; }
        public int Cantidad { get; set; }
    }
}
