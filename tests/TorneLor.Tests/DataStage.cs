using DocumentFormat.OpenXml.Spreadsheet;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TorneLor.repository;

namespace TorneLor.Tests
{
    /// <summary>
    /// Builds Data Stage zips with a few rows of each type, and reads back the workbooks the import
    /// writes. Pedimentos of the month are 470-3456-4000001 and 470-3456-4000004 (imports, A1),
    /// 470-3456-4000002 (an export, A1) and 240-3456-4000003 (an import, V1).
    /// </summary>
    internal static class DataStage
    {
        public const string Encabezado510 = "Patente|Pedimento|SeccionAduanera|ClaveContribucion|FormaPago|ImportePago|TipoPedimento|FechaPagoReal";

        public static string Rfc()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 11).ToUpper();
        }

        public static string Resumen(string rfc, string fecha)
        {
            return "Folio|Rfc|FechaInicial|FechaFinal\n1|" + rfc + "|" + fecha + "|" + fecha;
        }

        /// <summary>
        /// Every type of a month's zip, numbered 1234567, for the month of fecha.
        /// </summary>
        public static string Mes(string rfc, string fecha)
        {
            string[] campos551 = Enumerable.Range(0, 30).Select(i => "Campo" + i).ToArray();
            Array.Copy(new[] { "Patente", "Pedimento", "SeccionAduanera" }, campos551, 3);
            return Zip(
                ("1234567_Resumen.asc", Resumen(rfc, fecha)),
                ("1234567_501.asc", "Patente|Pedimento|SeccionAduanera|TipoOperacion|ClaveDocumento|SeccionAduaneraEntrada|CurpContribuyente|Rfc\n"
                    + "3456|4000001|470|1|A1|470||" + rfc + "\n3456|4000002|470|2|A1|470||" + rfc + "\n3456|4000003|240|1|V1|240||" + rfc + "\n3456|4000004|470|1|A1|470||" + rfc),
                ("1234567_510.asc", Encabezado510 + "\n3456|4000001|470|1|0|408|1|2024-05-02\n3456|4000002|470|1|0|100|1|2024-05-03\n3456|4000001|470|3|6|1500.5|1|2024-05-02"),
                ("1234567_557.asc", "Patente|Pedimento|SeccionAduanera|Fraccion|SecuenciaFraccion|ClaveContribucion|FormaPago|ImportePago|FechaPagoReal\n"
                    + "3456|4000001|470|84713001|1|6|0|250|2024-05-02\n3456|4000001|470|84713001|1|6|0|50|2024-05-02\n3456|4000003|240|39269099|1|99|0|10|2024-05-04"),
                ("1234567_Sel.asc", "Patente|Pedimento|SeccionAduanera|ConsecutivoRemesa|NumeroSeleccion|FechaSeleccion|HoraSeleccion|SemaforoFiscal|ClaveDocumento|TipoOperacion\n"
                    + "3456|4000001|470|0|1|2024-05-02|10:00|0|A1|1\n3456|4000002|470|0|1|2024-05-03|11:00|1|A1|2\n3456|4000003|240|0|1|2024-05-04|12:00|2|V1|1"),
                ("1234567_551.asc", string.Join("|", campos551) + "\n" + Fila551("4000001", "10.5", "0.55", "1") + "\n" + Fila551("4000003", "4.5", "0.25", "1") + "\n" + Fila551("4000002", "100", "5", "2")),
                ("1234567_701.asc", "Patente|Pedimento|SeccionAduanera|ClaveDocumento|FechaPago|PedimentoAnterior|PatenteAnterior|SeccionAduaneraAnterior|ClaveDocumentoAnterior|FechaPagoAnterior\n"
                    + "3456|4000009|470|R1|2024-05-20|4000001|3456|470|A1|2024-05-02\n3456|4000010|470|R1|2024-05-21|3999999|3456|470|A1|2024-04-02"));
        }

        private static string Fila551(string pedimento, string valorComercial, string valorDolares, string tipoOperacion)
        {
            string[] campos = Enumerable.Repeat("x", 30).ToArray();
            campos[0] = "3456";
            campos[1] = pedimento;
            campos[2] = pedimento == "4000003" ? "240" : "470";
            campos[9] = valorComercial;
            campos[10] = valorDolares;
            campos[27] = tipoOperacion;
            return string.Join("|", campos);
        }

        public static string Zip(params (string nombre, string texto)[] entradas)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var entrada in entradas)
                {
                    zip.PutNextEntry(new ZipEntry(entrada.nombre));
                    byte[] bytes = Encoding.UTF8.GetBytes(entrada.texto);
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }
            return path;
        }

        /// <summary>
        /// The rows of a workbook's first sheet as text.
        /// </summary>
        public static List<string[]> Filas(string excelPath)
        {
            return new ResumenDatosRepository().GetSheetData(excelPath).Elements<Row>()
                .Select(row => row.Elements<Cell>().Select(cell => cell.CellValue.Text).ToArray()).ToList();
        }
    }
}
