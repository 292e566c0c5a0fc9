/*
 * Totals of commercial value and dollar value for each operation type, with a row count, kept as
 * decimal.
 */
namespace TorneLor.models
{
    public class Result551
    {
        public string TipoOperacion { get; set; }
        public decimal ValorComercial { get; set; }
        public decimal ValorDolares { get; set; }
        public int Cantidad { get; set; }
    }
}
