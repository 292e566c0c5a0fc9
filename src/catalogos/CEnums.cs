/*
 * Names the kinds of document the program tells apart, as one nested enumeration.
 */
namespace TorneLor.catalogos
{
    public class CEnums
    {
        public enum TipoDocumento { Derechos, Impuestos, Semaforo, DocumentoI, DocumentoE, Rectificado}

    }
}
