/*
 * Checks the month summaries built from imported workbooks. The constructor takes a new company
 * identifier, opens the main window for it and imports one month of staged data, so each test
 * works in its own folder. Archivo maps a document type to that month's workbook path, and Hoja
 * reads the workbook as OpenXml SheetData. The ResumenDatosRepository methods group that SheetData
 * into summary rows. Tests flatten those rows with "|" and compare them with expected strings.
 * They also go through the window's grids, detail export and history button, with Mensajes.Cerrar
 * closing any message boxes those raise.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TorneLor.catalogos;
using TorneLor.forms;
using TorneLor.repository;
using Xunit;

namespace TorneLor.Tests
{
    /// <summary>
    /// Each test imports DataStage.Mes for a new company, May 2024, through the main window.
    /// </summary>
    public class ResumenTests : IDisposable
    {
        private readonly ResumenDatosRepository resumen = new ResumenDatosRepository();
        private readonly ArchivosRepository archivos = new ArchivosRepository();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own identifier and no
        /// test sees another's imported files.
        /// </summary>
        private readonly string rfc = DataStage.Rfc();
        private readonly FrmPrincipal frmPrincipal;

        public ResumenTests()
        {
            frmPrincipal = ImportarTests.Principal(rfc);
            // The import goes through the window, so the grids and month combo box read by the
            // tests already show this month.
            frmPrincipal.Importar(DataStage.Mes(rfc, "2024-05-01"));
        }

        public void Dispose()
        {
            frmPrincipal.Close();
        }

        private string Archivo(string tipo)
        {
            // For example, tipo "510" gives the file name "1234567_510.xlsx" inside the company's
            // folder for year "2024" and month "05".
            return archivos.GetFilePath("1234567_" + tipo + ".xlsx", rfc, "2024", "05");
        }

        private SheetData Hoja(string tipo)
        {
            return resumen.GetSheetData(Archivo(tipo));
        }

        [Fact]
        public void ElResumenDelMesLlenaCadaGridYUnMesSinArchivosLosDejaVacios()
        {
            DataGridView[] grids = { frmPrincipal.dgvDerechos, frmPrincipal.dgvImpuestos, frmPrincipal.dgvSemaforo, frmPrincipal.dgvDocumentos, frmPrincipal.dgvValores, frmPrincipal.dgvRectificados };
            // The grid counts are listed in the same order as the grids array above, since Select
            // keeps that order.
            Assert.Equal(new[] { 2, 2, 1, 3, 2, 1 }, grids.Select(grid => grid.Rows.Count));

            // Picking a month with no imported files shows no message box and clears every grid.
            Assert.Equal(0, Mensajes.Cerrar(() => frmPrincipal.cmbMes.SelectedItem = "06"));
            Assert.All(grids, grid => Assert.Empty(grid.Rows));
        }

        [Fact]
        public void Derechos510EImpuestos557AgrupanPorContribucionYFormaDePago()
        {
            // Each row is flattened as contribution key, contribution, payment-form key, payment
            // form, count and amount. A key with no catalogue name, such as 99 below, yields an
            // empty contribution.
            Assert.Equal(new[] { "1|DERECHO DE TRAMITE ADUANERO.|0|EFECTIVO.|2|508", "3|IMPUESTO AL VALOR AGREGADO.|6|PENDIENTE DE PAGO.|1|1500.5" },
                resumen.GetResumenDatos510(Hoja("510")).Select(r => string.Join("|", r.ClaveContribucion, r.Contribucion, r.ClaveFormaPago, r.FormaPago, r.Cantidad, r.Importe)));
            Assert.Equal(new[] { "6|IMPUESTO GENERAL DE IMPORTACION/EXPORTACION.|0|EFECTIVO.|2|300", "99||0|EFECTIVO.|1|10" },
                resumen.GetResumenDatos557(Hoja("557")).Select(r => string.Join("|", r.ClaveContribucion, r.Contribucion, r.ClaveFormaPago, r.FormaPago, r.Cantidad, r.Importe)));
        }

        [Fact]
        public void LosImportesSeLeenConPuntoDecimalEnCualquierConfiguracionRegional()
        {
            CultureInfo cultura = CultureInfo.CurrentCulture;
            // es-ES uses a comma as its decimal separator, so these asserts pass only if amounts
            // are read the same way under any current culture.
            CultureInfo.CurrentCulture = new CultureInfo("es-ES");
            try
            {
                Assert.Equal(1500.5, resumen.GetResumenDatos510(Hoja("510"))[1].Importe);
                Assert.Equal(15.0m, resumen.GetDatos551(Hoja("551"))[0].ValorComercial);
            }
            finally
            {
                // Restoring in finally keeps a failed assert from leaving es-ES in place for later
                // tests, which run one at a time in the same process.
                CultureInfo.CurrentCulture = cultura;
            }
        }

        /// <summary>
        /// Saves a month workbook again the way Excel does: text in the shared string table, blank
        /// cells left out. Here the HoraSeleccion of the semaforo rows is blank.
        /// </summary>
        [Fact]
        public void UnLibroGuardadoPorExcelDaElMismoResumenYDetalle()
        {
            foreach (string tipo in new[] { "510", "Sel" })
            {
                // The rows are read before the file is deleted, because the new workbook is
                // written to the same path.
                var filas = DataStage.Filas(Archivo(tipo));
                // Deleting first makes ExcelPackage start an empty workbook instead of opening the
                // existing file.
                File.Delete(Archivo(tipo));
                using (ExcelPackage package = new ExcelPackage(new FileInfo(Archivo(tipo))))
                {
                    ExcelWorksheet hoja = package.Workbook.Worksheets.Add("Resultados");
                    for (int i = 0; i < filas.Count; i++)
                    {
                        for (int j = 0; j < filas[i].Length; j++)
                        {
                            // The header row keeps every column, but data rows skip index 7, so
                            // that cell is missing from the saved sheet.
                            if (i == 0 || j != 7) hoja.Cells[i + 1, j + 1].Value = filas[i][j];
                        }
                    }
                    package.Save();
                }
            }

            Assert.Equal(new[] { "1|0|2|508", "3|6|1|1500.5" },
                resumen.GetResumenDatos510(Hoja("510")).Select(r => string.Join("|", r.ClaveContribucion, r.ClaveFormaPago, r.Cantidad, r.Importe)));
            var semaforo = resumen.GetResumenDatosSel(Hoja("Sel"));
            Assert.Equal(new[] { 1, 2 }, new[] { semaforo.Rojos, semaforo.Verdes });
            var rojos = Exportado(path => frmPrincipal.ExportarDetalle(frmPrincipal.dgvSemaforo, 0, 0, path));
            // In the exported red row, the missing column 7 comes back as an empty string and
            // column 8 still reads "0". This shows that cells keep their positions when a blank
            // cell is left out.
            Assert.Equal(new[] { "470-3456-4000001", "", "0" }, rojos[1].Where((celda, j) => j == 0 || j == 7 || j == 8));
        }

        [Fact]
        public void SemaforoSoloCuentaCeroComoRojo()
        {
            var semaforo = resumen.GetResumenDatosSel(Hoja("Sel"));
            Assert.Equal(1, semaforo.Rojos);
            Assert.Equal(2, semaforo.Verdes);
        }

        [Fact]
        public void Documentos501CuentanPorTipoDeOperacionYClave()
        {
            Assert.Equal(new[] { "1|A1|2", "2|A1|1", "1|V1|1" },
                resumen.GetResumenDatos501(Hoja("501")).Select(r => r.TipoOperacion + "|" + r.ClaveDocumento + "|" + r.Cantidad));
        }

        [Fact]
        public void Valores551SumanDecimalesPorTipoDeOperacion()
        {
            // Decimal values keep their scale when turned into strings, so 15.0 and 0.80 show how
            // the sums were stored.
            Assert.Equal(new[] { "1|15.0|0.80|2", "2|100|5|1" },
                resumen.GetDatos551(Hoja("551")).Select(r => r.TipoOperacion + "|" + r.ValorComercial + "|" + r.ValorDolares + "|" + r.Cantidad));
        }

        [Fact]
        public void RectificadosSoloLos701CuyoPedimentoAnteriorEstaEnEl501()
        {
            // The 501 rectification list is passed into the 701 reader, which keeps only the 701
            // rows whose earlier pedimento appears in it.
            var rectificados = resumen.GetRectificados701(Hoja("701"), resumen.GetRectificados501(Hoja("501")));
            Assert.Equal(new[] { "470-3456-4000009|R1|2024-05-20|470-3456-4000001|A1|2024-05-02" },
                rectificados.Select(r => string.Join("|", r.NoPedimento, r.ClaveDocumento, r.FechaPago, r.PedimentoRectificado, r.DocumentoAnterior, r.FechaAnterior)));
        }

        /// <summary>
        /// The exported rows, or null when no workbook was written. Under Mono, opening the workbook
        /// afterwards fails, and the window says so.
        /// </summary>
        private static List<string[]> Exportado(Action<string> exportar)
        {
            // Each export gets a unique temp file name, so no test reads another export's file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            // The count of closed boxes is not checked here; callers check the returned rows
            // instead.
            Mensajes.Cerrar(() => exportar(path));
            return File.Exists(path) ? DataStage.Filas(path) : null;
        }

        [Fact]
        public void DobleClicEnUnRenglonDelResumenExportaSusFilas()
        {
            var derechos = Exportado(path => frmPrincipal.ExportarDetalle(frmPrincipal.dgvDerechos, 0, 0, path));
            // The exported header row must equal the source workbook's header.
            Assert.Equal(DataStage.Filas(Archivo("510"))[0], derechos[0]);
            // Only the rows of the first summary group are exported. Their amounts 408 + 100 = 508
            // match that group's Importe, with contribution key 1 in column 4 and payment form 0
            // in column 5.
            Assert.Equal(new[] { "470-3456-4000001|1|0|408", "470-3456-4000002|1|0|100" }, derechos.Skip(1).Select(f => f[0] + "|" + f[4] + "|" + f[5] + "|" + f[6]));

            var documentos = Exportado(path => frmPrincipal.ExportarDetalle(frmPrincipal.dgvDocumentos, 0, 0, path));
            Assert.Equal(new[] { "470-3456-4000001", "470-3456-4000004" }, documentos.Skip(1).Select(f => f[0]));
        }

        [Fact]
        public void ElDetalleDeCadaTipoSoloLlevaLasFilasQueCoinciden()
        {
            DetalleDatosRepository detalle = new DetalleDatosRepository();
            Func<string, CEnums.TipoDocumento, string, string, IEnumerable<string>> pedimentos = (tipo, tipoDocumento, filtro1, filtro2) =>
            {
                // Exports the detail for one type and filter pair, checks its header and returns
                // the first column of each data row.
                var filas = Exportado(path =>
                {
                    try { detalle.ExportarDatosParaExcel(path, Archivo(tipo), tipoDocumento, filtro1, filtro2); }
                    catch (Win32Exception) { }
                });
                Assert.Equal(DataStage.Filas(Archivo(tipo))[0], filas[0]);
                return filas.Skip(1).Select(f => f[0]);
            };

            // Impuestos filters by contribution key and then payment form. Semaforo and
            // Rectificado use only the first filter, so the second is null.
            Assert.Equal(new[] { "470-3456-4000001", "470-3456-4000001" }, pedimentos("557", CEnums.TipoDocumento.Impuestos, "6", "0"));
            Assert.Equal(new[] { "470-3456-4000001" }, pedimentos("Sel", CEnums.TipoDocumento.Semaforo, "0", null));
            Assert.Equal(new[] { "470-3456-4000002" }, pedimentos("Sel", CEnums.TipoDocumento.Semaforo, "1", null));
            Assert.Equal(new[] { "470-3456-4000002" }, pedimentos("501", CEnums.TipoDocumento.DocumentoE, "2", "A1"));
            Assert.Equal(new[] { "470-3456-4000009" }, pedimentos("701", CEnums.TipoDocumento.Rectificado, "470-3456-4000009", null));

            // A filter that matches nothing writes no workbook and says so.
            string vacio = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            // A filter pair that matches no rows gives exactly one message box and no file.
            Assert.Equal(1, Mensajes.Cerrar(() => detalle.ExportarDatosParaExcel(vacio, Archivo("510"), CEnums.TipoDocumento.Derechos, "9", "9")));
            Assert.False(File.Exists(vacio));
        }

        [Fact]
        public void HistoricoCreaElLibroDeLaEmpresaOFallaSinCrearlo()
        {
            // Any message box the button raises is closed, and the workbook is then checked on
            // disk.
            Mensajes.Cerrar(() => frmPrincipal.btnHistorico.PerformClick());
            string historico = Path.Combine(ImportarTests.CarpetaEmpresas(), rfc, "Historico.xlsx");
            using (ExcelPackage package = new ExcelPackage(new FileInfo(historico)))
            {
                Assert.NotNull(package.Workbook.Worksheets["Resultados"]);
            }

            // A folder in the workbook's place.
            string otro = DataStage.Rfc();
            // A directory named like the workbook takes its path, so the workbook cannot be
            // created there.
            Directory.CreateDirectory(Path.Combine(ImportarTests.CarpetaEmpresas(), otro, "Historico.xlsx"));
            bool creado = true;
            // The failure is reported in one message box, and ValidarExistenciaHistorico returns
            // false.
            Assert.Equal(1, Mensajes.Cerrar(() => creado = new HistoricoRepository().ValidarExistenciaHistorico(otro)));
            Assert.False(creado);
        }
    }
}
