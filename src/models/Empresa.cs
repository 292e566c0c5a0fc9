/*
 * Pairs a company's Rfc with its display name.
 */
namespace TorneLor.models
{
    public class Empresa
    {
        public string Rfc { get; set; }
        public string Nombre { get; set; }
    }
}
