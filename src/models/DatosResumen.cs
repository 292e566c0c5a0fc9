/*
 * Carries the rfc, year and month that select a summary; the month is kept as text.
 */
namespace TorneLor.models
{
    public class DatosResumen
    {
        public string rfc { get; set; }
        public int anio { get; set; }
        public string mes { get; set; }
    }
}
