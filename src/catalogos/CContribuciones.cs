/*
 * Holds a fixed lookup from contribution keys to their printed descriptions. The spreadsheet
 * readers use it to label the 510 and 557 contribution summaries.
 */
using System.Collections.Generic;

namespace TorneLor.catalogos
{
    public static class CContribuciones
    {

        /// <summary>
        /// Keys are matched against the exact cell text, so "01" or " 1" won't match "1". The
        /// readers use TryGetValue, so an unknown key gives a null description instead of an error.
        /// Gaps in the numbering, such as 8, 10 or 36 to 49, are simply absent keys. Several keys
        /// share the same DEROGADA text, so descriptions are not unique and can't be turned back
        /// into keys.
        /// </summary>
        public static Dictionary<string, string> Contribuciones = new Dictionary<string, string>()
        {
            {"1", "DERECHO DE TRAMITE ADUANERO." },
            {"2", "CUOTAS COMPENSATORIAS." },
            {"3", "IMPUESTO AL VALOR AGREGADO." },
            {"4", "IMPUESTO SOBRE AUTOMOVILES NUEVOS." },
            {"5", "DEROGADA." },
            {"6", "IMPUESTO GENERAL DE IMPORTACION/EXPORTACION." },
            {"7", "RECARGOS." },
            {"9", "OTROS." },
            {"11", "MULTAS." },
            {"12", "CONTRIBUCIONES POR APLICACION DEL ART. 303 DEL TLCAN." },
            {"13", "RECARGOS POR APLICACION DEL ART. 303 DEL TLCAN." },
            {"14", "DEROGADA." },
            {"15", "PREVALIDACION." },
            {"16", "CONTRIBUCIONES POR APLICACION DE LOS ARTICULOS 14 DE LA DECISION Y 15 DEL TLCAELC." },
            {"17", "RECARGOS POR APLICACION DE LOS ARTICULOS 14\tDE LA DECISION Y 15 DEL TLCAELC." },
            {"18", "DEROGADA." },
            {"19", "DEROGADA." },
            {"20", "MEDIDA DE TRANSICION." },
            {"21", "CONTRAPRESTACIÓN PARA EFECTOS DE LA PREVALIDACIÓN." },
            {"22", "IEPS.- GASOLINA, ARTÍCULO 2\u00A0DE LA LEY DEL IEPS." },
            {"23", "IVA.- PREVALIDACIÓN, ARTÍCULO 16-A DE LA LEY ADUANERA." },
            {"24", "IEPS.- ALCOHOL, ALCOHOL DESNATURALIZADO Y MIELES INCRISTALIZABLES, ARTÍCULO 2, I, B) DE LA LEY DEL IEPS." },
            {"25", "IEPS. - BEBIDAS ALCOHÓLICAS, ARTÍCULO 2, I, A) DE LA LEY DEL IEPS." },
            {"26", "IEPS.- CERVEZA, ARTÍCULO 2, I, A) DE LA LEY DEL IEPS." },
            {"27", "IEPS.- TABACOS LABRADOS, ARTÍCULO 2, I, C) DE LA LEY DEL IEPS." },
            {"28", "IEPS.- BEBIDAS ENERGETIZANTES, ARTÍCULO 2, I, F) DE LA LEY DEL IEPS." },
            {"29", "IEPS.- BEBIDAS SABORIZADAS, ARTÍCULO 2, I, G) DE LA LEY DEL IEPS." },
            {"30", "IEPS.- ALIMENTOS NO BÁSICOS CON ALTA DENSIDAD CALÓRICA, ARTÍCULO 2, I, J) DE LA LEY DEL IEPS." },
            {"31", "IEPS.- PLAGUICIDAS, ARTÍCULO 2, I, I) DE LA LEY DEL IEPS." },
            {"32", "IEPS.- IMPORTACIÓN DE COMBUSTIBLES FÓSILES DISTINTOS A GASOLINA Y DIESEL." },
            {"33", "IEPS.- DIESEL, ARTÍCULO 2\u00A0DE LA LEY DEL IEPS." },
            {"34", "IEPS.- IMPORTACIÓN DE COMBUSTIBLES NO FÓSILES." },
            {"35", "IEPS.- OTROS." },
            {"50", "DIFERENCIA A FAVOR DEL CONTRIBUYENTE."}

        };
    }
}
