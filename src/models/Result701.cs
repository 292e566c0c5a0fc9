/*
 * One 701 row whose rectified pedimento appears in the 501 list: its number, document key and
 * payment date, plus the earlier document and its date, all as text.
 */
namespace TorneLor.models
{
    public class Result701
    {

        public string NoPedimento { get; set; }
        public string ClaveDocumento { get; set; }
        public string FechaPago { get; set; }
        public string PedimentoRectificado { get; set; }
        public string DocumentoAnterior { get; set; }
        public string FechaAnterior { get; set; }
    }
}
