using DocumentFormat.OpenXml.Spreadsheet;
using TorneLor.catalogos;
using TorneLor.models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TorneLor.repository
{
    /// <summary>
    /// Builds filtered copies of a spreadsheet's rows. The sheet is read through GetSheetData from
    /// the base class, which gives every cell a value; every cell is read as CellValue.Text.
    /// </summary>
    public class DetalleDatosRepository : ResumenDatosRepository
    {
        /// <summary>
        /// Writes the matching rows to newPath and opens that file with its associated program. The
        /// header row is always returned, so the "no results" message shows when no data row
        /// follows it, or when the sheet could not be read.
        /// </summary>
        public void ExportarDatosParaExcel(string newPath, string pathFile, CEnums.TipoDocumento tipo, string filtro1, string filtro2)
        {
            ArchivosRepository archivosRepo = new ArchivosRepository();
            List<List<string>> datos = CargarDatos(pathFile, tipo, filtro1, filtro2);
            if (datos != null && datos.Count > 1)
            {
                if (archivosRepo.BuildExcel(datos, newPath))
                {
                    System.Diagnostics.Process.Start(newPath);
                }
                else
                {
                    MessageBox.Show("Error crear el excel");
                }
            }
            else
            {
                MessageBox.Show("No se encontraron resultados");
            }
        }

        /// <summary>
        /// Returns the first row unchanged as the header, then only the data rows that match the
        /// filter for the given type. Any exception stops the scan and returns null after the
        /// message, so no partial list is exported.
        /// </summary>
        private List<List<string>> CargarDatos(string pathFile, CEnums.TipoDocumento tipo, string filtro1,  string filtro2)
        {
            List<List<string>> lista = new List<List<string>>();
            SheetData sheetData = GetSheetData(pathFile);
            if (sheetData != null)
            {
                try
                {
                    // The first row is taken whole with no filtering, so the header is kept even
                    // when no data row matches.
                    bool primero = true;
                    foreach (Row r in sheetData.Elements<Row>())
                    {
                        List<Cell> cells = r.Elements<Cell>().ToList();
                        if (primero)
                        {
                            List<string> rowlist = new List<string>();
                            foreach (Cell cell in cells)
                            {
                                rowlist.Add(cell.CellValue.Text);
                            }
                            lista.Add(rowlist);
                        }
                        else
                        {
                            // Each filter returns an empty list for a row that does not match, and
                            // that row is skipped. A type not handled here adds nothing.
                            switch (tipo)
                            {
                                case CEnums.TipoDocumento.Derechos:
                                    List<string> derechos= DatosDetalleDerechos(cells, filtro1, filtro2);
                                    if(derechos.Count > 0) lista.Add(derechos);
                                    break;
                                case CEnums.TipoDocumento.Impuestos:
                                    List<string> impuestos = DatosDetalleImpuestos(cells, filtro1, filtro2);
                                    if (impuestos.Count > 0) lista.Add(impuestos);
                                    break;
                                case CEnums.TipoDocumento.Semaforo:
                                    // Only the semaforo and rectificado filters use filtro1 alone;
                                    // filtro2 is ignored for them.
                                    List<string> semaforo = DatosDetalleSemaforoFiscal(cells, filtro1);
                                    if (semaforo.Count > 0) lista.Add(semaforo);
                                    break;
                                case CEnums.TipoDocumento.DocumentoI:
                                    List<string> documentoI = DatosDetalleImportacion(cells, filtro1, filtro2);
                                    if (documentoI.Count > 0) lista.Add(documentoI);
                                    break;
                                case CEnums.TipoDocumento.DocumentoE:
                                    List<string> documentoE = DatosDetalleExportacion(cells, filtro1, filtro2);
                                    if (documentoE.Count > 0) lista.Add(documentoE);
                                    break;
                                case CEnums.TipoDocumento.Rectificado:
                                    List<string> rectificados = DatosDetalleRectificado(cells, filtro1);
                                    if (rectificados.Count > 0) lista.Add(rectificados);
                                    break;
                            }
                        }
                        // Cleared after every row, so only the physical first row counts as the
                        // header, even if it is empty.
                        primero = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al obtener los datos del archivo " + pathFile);
                    lista = null;
                }
            }
            return lista;
        }

        /// <summary>
        /// The filters compare fixed positions in the row's list of cells, not column letters;
        /// GetSheetData puts back the cells that the file leaves out. A row with fewer cells than
        /// the position throws ArgumentOutOfRangeException.
        /// </summary>
        private List<string> DatosDetalleDerechos(List<Cell> cells, string filtro1, string filtro2)
        {
            List<string> list = new List<string>();
            // Exact, case-sensitive match on cells 4 and 5. Importacion and exportacion use the
            // same two positions.
            if (cells[4].CellValue.Text == filtro1 && cells[5].CellValue.Text == filtro2)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
        private List<string> DatosDetalleImpuestos(List<Cell> cells, string filtro1, string filtro2)
        {
            List<string> list = new List<string>();
            // Impuestos uses cells 6 and 7.
            if (cells[6].CellValue.Text == filtro1 && cells[7].CellValue.Text == filtro2)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
        private List<string> DatosDetalleSemaforoFiscal(List<Cell> cells, string filtro1)
        {
            List<string> list = new List<string>();
            // Semaforo uses cell 8 only.
            if (cells[8].CellValue.Text == filtro1)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
        private List<string> DatosDetalleImportacion(List<Cell> cells, string filtro1, string filtro2)
        {
            List<string> list = new List<string>();
            if (cells[4].CellValue.Text == filtro1 && cells[5].CellValue.Text == filtro2)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
        private List<string> DatosDetalleExportacion(List<Cell> cells, string filtro1, string filtro2)
        {
            List<string> list = new List<string>();
            if (cells[4].CellValue.Text == filtro1 && cells[5].CellValue.Text == filtro2)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
        private List<string> DatosDetalleRectificado(List<Cell> cells, string filtro1)
        {
            List<string> list = new List<string>();
            // Rectificado matches on the first cell only.
            if (cells[0].CellValue.Text == filtro1)
            {
                foreach (Cell cell in cells)
                {
                    list.Add(cell.CellValue.Text);
                }
            }
            return list;
        }
    }
}
