/*
 * Maps payment-form keys, as written in the spreadsheets, to the descriptions used to label the
 * contribution summaries.
 */
using System.Collections.Generic;

namespace TorneLor.catalogos
{
    public static class CFormasPago
    {
        /// <summary>
        /// The 510 and 557 readers look keys up with TryGetValue. A key missing here, such as 1 or
        /// 3, gives a null FormaPago instead of an error. Several entries only mark withdrawn keys.
        /// </summary>
        public static Dictionary<string, string> FormasPago = new Dictionary<string, string>()
        {
            {"0", "EFECTIVO." },
            {"2", "FIANZA." },
            {"4", "DEPOSITO EN CUENTA ADUANERA." },
            {"5", "TEMPORAL NO SUJETA A IMPUESTOS."},
            {"6", "PENDIENTE DE PAGO." },
            {"7", "CARGO A PARTIDA PRESUPUESTAL GOBIERNO FEDERAL." },
            {"8", "FRANQUICIA.(Se debe declarar al validar operaciones efectuadas al amparo de una franquicia diplomática, Circular G-251/08)" },
            {"9", "EXENTO DE PAGO.(Operaciones con amparo para no pagar DTA, Circular T-263/06)" },
            {"10", "DEROGADA" },
            {"11", "DEROGADA" },
            {"12", "COMPENSACIÓN." },
            {"13", "PAGO YA EFECTUADO." },
            {"14", "CONDONACIONES." },
            {"15", "CUENTAS ADUANERAS DE GARANTÍA POR PRECIOS ESTIMADOS." },
            {"16", "ACREDITAMIENTO." },
            {"18", "ESTIMULO FISCAL.(Boletín P042/07 en G-158/07)" },
            {"19", "OTROS MEDIOS DE GARANTÍA." },
            {"20", "DEROGADA" },
            {"21", "CRÉDITO EN IVA E IEPS\u00A0(Declarar en los pedimentos de importación temporal correspondientes, Circular T-304/14)." },
            {"22", "GARANTÍA EN IVA E IEPS\u00A0(Declarar en los pedimentos de importación temporal correspondientes, Circular T-304/14)."}
        };

    }
}
