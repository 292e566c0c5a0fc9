/*
 * Reads the first worksheet of an Excel workbook with the Open XML SDK and turns its rows into
 * grouped summaries. GetSheetData loads the sheet and normalises it so every cell holds plain text
 * at its true column position. Each Get reader then skips the header row, reads fixed column
 * indices and passes each row to a matching SetElement method, which either starts a new group or
 * adds to an existing one. The readers depend on that normalised output, because raw shared-string
 * indices or skipped blank cells would put values at the wrong positions. GetRectificados501
 * builds the pedimento list that GetRectificados701 filters against, so it must run first.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TorneLor.catalogos;
using TorneLor.models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TorneLor.repository
{
    public class ResumenDatosRepository
    {

        /// <summary>
        /// Reports whether a file exists at the path. File.Exists already returns false for null,
        /// empty or invalid paths, and the catch turns any other failure into false as well.
        /// </summary>
        public bool ExisteArchivo(string path)
        {

            try
            {
                
                if (System.IO.File.Exists(path))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception e)
            {
                return false;
            }

        }

        /// <summary>
        /// Opens the first worksheet part of the workbook, read-only. Returns null when the file
        /// can't be opened or has no sheet, after showing a message, so callers must check for null.
        /// </summary>
        public SheetData GetSheetData(string excelPath)
        {
            SheetData sheetData = null;

            try
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(excelPath, false))
                {
                    // Only the first worksheet part and its first SheetData are read. A workbook
                    // with neither makes First throw, which goes to the catch and leaves sheetData
                    // null.
                    sheetData = spreadsheetDocument.WorkbookPart.WorksheetParts.First().Worksheet.Elements<SheetData>().First();
                    // A workbook saved by Excel keeps its text in the shared string table and leaves
                    // blank cells out. Each cell gets its text back, and each row a cell for every
                    // column up to the widest row before it, so the readers' positions hold.
                    List<SharedStringItem> textos = spreadsheetDocument.WorkbookPart.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().ToList();
                    // Width of the widest row so far. Each row is padded to this width before the
                    // value is stored, so it never shrinks, and the header row sets the minimum
                    // width for every row below it.
                    int columnas = 0;
                    foreach (Row fila in sheetData.Elements<Row>())
                    {
                        int columna = 0;
                        foreach (Cell celda in fila.Elements<Cell>().ToList())
                        {
                            int destino = 0;
                            // Converts the letters of a cell reference into a 1-based column
                            // number: "C5" gives 3, and "AB12" gives 1*26+2 = 28. A cell with no
                            // reference gives 0 and gets no padding before it.
                            foreach (char letra in (celda.CellReference?.Value ?? "").TakeWhile(char.IsLetter))
                            {
                                destino = destino * 26 + letra - 'A' + 1;
                            }
                            // Inserts blank text cells into the gap before this cell. With columna
                            // 0 and a cell in column C, two blanks go in and columna reaches 2;
                            // the increment below then makes it 3.
                            for (; columna < destino - 1; columna++)
                            {
                                fila.InsertBefore(new Cell { DataType = CellValues.String, CellValue = new CellValue("") }, celda);
                            }

                            // The cell's value is an index into the shared string table, so it is
                            // replaced by the text itself and retyped as a plain string. Readers
                            // can then use CellValue.Text directly. If the workbook has no shared
                            // string table, the index stays as the cell's text.
                            if (celda.DataType != null && celda.DataType.Value == CellValues.SharedString && textos != null)
                            {
                                celda.CellValue = new CellValue(textos[int.Parse(celda.CellValue.Text)].InnerText);
                                celda.DataType = CellValues.String;
                            }
                            else if (celda.CellValue == null)
                            {
                                // Cells without a value get an empty one, so readers never meet a
                                // null CellValue at a blank position.
                                celda.CellValue = new CellValue("");
                            }
                            columna++;
                        }
                        // Pads the end of a short row up to the width seen so far. For example, a
                        // row ending at column 5 below a 9-column header gets four blanks.
                        for (; columna < columnas; columna++)
                        {
                            fila.Append(new Cell { DataType = CellValues.String, CellValue = new CellValue("") });
                        }
                        columnas = columna;
                    }
                    // All changes above are made to the loaded element tree that is returned.
                    // Opening with false leaves the file on disk as it was.
                    spreadsheetDocument.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure ends up here, including a bad shared-string index. sheetData keeps
                // whatever was already assigned, so it is null only if the failure came before the
                // sheet was found.
                MessageBox.Show("Error al abrir el archivo: " + excelPath);
            }

            return sheetData;

        }

        /// <summary>
        /// Groups data rows by contribution key (column 4) and payment-form key (column 5),
        /// counting the rows and summing column 6. The first row is treated as a header and
        /// skipped. On any failure, such as a null sheet, an index past the row's end or an
        /// unparsable amount, a message is shown and the groups built so far are returned.
        /// </summary>
        public List<Result510> GetResumenDatos510(SheetData sheetData) { 
        
            List<Result510> result510 = new List<Result510>();

            string claveContribucion = "";
            string contribucion = "";
            string claveFormaPago = "";
            string formaPago = "";
            double importe = 0;

            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        claveContribucion = celdas[4].CellValue.Text;
                        // A key not in the catalog leaves contribucion null, and null is stored as
                        // the description; the row is still counted.
                        CContribuciones.Contribuciones.TryGetValue(claveContribucion, out contribucion);

                        claveFormaPago = celdas[5].CellValue.Text;
                        CFormasPago.FormasPago.TryGetValue(claveFormaPago, out formaPago);

                        // Amounts are written with a dot, whatever the machine's regional
                        // settings.
                        importe = Double.Parse(celdas[6].CellValue.Text, CultureInfo.InvariantCulture); 

                        SetElementResult510(result510, claveContribucion, contribucion, claveFormaPago, formaPago, importe);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }



            return result510;    

        }

        /// <summary>
        /// Merges one row into the groups with a linear search on the key pair. For example, rows
        /// (1,0,100.5), (1,0,20) and (3,0,10) give group (1,0) with count 2 and amount 120.5, and
        /// group (3,0) with count 1 and amount 10.
        /// </summary>
        public void SetElementResult510(List<Result510> lResult, string contribucionClave, string contribucion, string formaPagoClave, string formaPago, double importe)
        {

            Result510 r = lResult.Find(item => item.ClaveContribucion == contribucionClave && item.ClaveFormaPago == formaPagoClave);

            // Descriptions are set only when a group is created; later rows in the group only add
            // to its count and amount.
            if (r == null)
            {
                // Agrego el elemento a la lista
                Result510 r2 = new Result510();
                r2.Cantidad = 1;
                r2.ClaveContribucion = contribucionClave;
                r2.Contribucion = contribucion;
                r2.ClaveFormaPago = formaPagoClave;
                r2.FormaPago = formaPago;
                r2.Importe = importe;

                lResult.Add(r2);

            }
            else
            {
                // Incremento los valores de los valores existentes
                r.Cantidad += 1;
                r.Importe = r.Importe + importe;
            }

        }



        /// <summary>
        /// Same grouping as the 510 reader, but from columns 6, 7 and 8. The same header skip,
        /// catalog lookups and return of partial results on failure apply.
        /// </summary>
        public List<Result557> GetResumenDatos557(SheetData sheetData)
        {

            List<Result557> result557 = new List<Result557>();

            string claveContribucion = "";
            string contribucion = "";
            string claveFormaPago = "";
            string formaPago = "";
            double importe = 0;

            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        claveContribucion = celdas[6].CellValue.Text;
                        CContribuciones.Contribuciones.TryGetValue(claveContribucion, out contribucion);

                        claveFormaPago = celdas[7].CellValue.Text;
                        CFormasPago.FormasPago.TryGetValue(claveFormaPago, out formaPago);

                        // A blank padded cell holds empty text, which Double.Parse rejects, so a
                        // missing amount stops the loop at that row.
                        importe = Double.Parse(celdas[8].CellValue.Text, CultureInfo.InvariantCulture);

                        SetElementResult557(result557, claveContribucion, contribucion, claveFormaPago, formaPago, importe);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result557;

        }

        /// <summary>
        /// Merges one row into the 557 groups keyed by contribution key and payment-form key, the
        /// same way SetElementResult510 does for its type.
        /// </summary>
        public void SetElementResult557(List<Result557> lResult, string contribucionClave, string contribucion, string formaPagoClave, string formaPago, double importe)
        {

            Result557 r = lResult.Find(item => item.ClaveContribucion == contribucionClave && item.ClaveFormaPago == formaPagoClave);

            if (r == null)
            {
                // Agrego el elemento a la lista
                Result557 r2 = new Result557();
                r2.Cantidad = 1;
                r2.ClaveContribucion = contribucionClave;
                r2.Contribucion = contribucion;
                r2.ClaveFormaPago = formaPagoClave;
                r2.FormaPago = formaPago;
                r2.Importe = importe;

                lResult.Add(r2);

            }
            else
            {
                // Incremento los valores de los valores existentes
                r.Cantidad += 1;
                r.Importe = r.Importe + importe;
            }

        }


        /// <summary>
        /// Counts each data row as red or green from the text in column 8, skipping the header. If
        /// a row fails, the counts reached so far are returned.
        /// </summary>
        public ResultSel GetResumenDatosSel(SheetData sheetData)
        {
            ResultSel result = new ResultSel();

            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();
                        Cell celdaSemaforo = celdas[8];


                        SetElementResultSel(result, celdaSemaforo.CellValue.Text);


                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result;

        }

        public void SetElementResultSel(ResultSel result, string semaforo)
        {

            // Only the exact text "0" counts as red; anything else, including an empty padded cell
            // or "00", counts as green.
            if (semaforo == "0")
            {
                result.Rojos = result.Rojos + 1;
            } else
            {
                result.Verdes = result.Verdes + 1;
            }
        }

        /// <summary>
        /// Returns the text of the cell at a zero-based position in the row. Positions match sheet
        /// columns only after GetSheetData's padding. An index past the end throws, and nothing
        /// here catches it.
        /// </summary>
        public string GetDatoCell(Row fila, int column)
        {
            List<Cell> celdas = fila.Elements<Cell>().ToList();
            Cell celda = celdas[column];

            return celda.CellValue.Text;
        }


        /// <summary>
        /// Counts rows for each operation type (column 4) and document key (column 5).
        /// </summary>
        public List<Result501> GetResumenDatos501(SheetData sheetData)
        {

            List<Result501> result = new List<Result501>();

            string claveDocumento = "";
            string tipoOperacion = "";

            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        tipoOperacion = celdas[4].CellValue.Text;
                        claveDocumento = celdas[5].CellValue.Text;


                        SetElementResult501(result, tipoOperacion, claveDocumento);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result;

        }

        /// <summary>
        /// Groups on the exact pair of texts. For example, three rows with type "1" and key "A"
        /// plus one row with "2" and "A" give two groups, counted 3 and 1.
        /// </summary>
        public void SetElementResult501(List<Result501> lResult, string tipo, string clave)
        {

            Result501 r = lResult.Find(item => item.TipoOperacion == tipo && item.ClaveDocumento == clave);

            if (r == null)
            {
                // Agrego el elemento a la lista
                Result501 r2 = new Result501();
                r2.Cantidad = 1;
                r2.TipoOperacion = tipo;
                r2.ClaveDocumento = clave;

                lResult.Add(r2);

            }
            else
            {
                // Incremento los valores de los valores existentes
                r.Cantidad += 1;
            }

        }


        /// <summary>
        /// Groups data rows by the operation type in column 28 and sums columns 10 and 11 as
        /// decimals. A data row with fewer than 29 cells throws and ends the loop, leaving only the
        /// groups built so far.
        /// </summary>
        public List<Result551> GetDatos551(SheetData sheetData)
        {

            List<Result551> result = new List<Result551>();

            string tipoOperacion = "";
            decimal valorComercial = 0;
            decimal valorDolares = 0;


            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        tipoOperacion = celdas[28].CellValue.Text;
                        // Float plus AllowThousands under the invariant culture accepts a comma
                        // thousands separator, a dot decimal point and an exponent, so "1,234.50"
                        // reads as 1234.50. Empty text still fails.
                        valorComercial = decimal.Parse(celdas[10].CellValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
                        valorDolares = decimal.Parse(celdas[11].CellValue.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);


                        SetElementResult551(result, tipoOperacion, valorComercial, valorDolares);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result;

        }

        /// <summary>
        /// Groups by operation type alone. Decimal sums keep cents exact: 0.10 added ten times
        /// gives exactly 1.00.
        /// </summary>
        public void SetElementResult551(List<Result551> lResult, string tipo, decimal valorComercial, decimal valorDolares)
        {

            Result551 r = lResult.Find(item => item.TipoOperacion == tipo);

            if (r == null)
            {
                // Agrego el elemento a la lista
                Result551 r2 = new Result551();
                r2.Cantidad = 1;
                r2.TipoOperacion = tipo;
                r2.ValorComercial = valorComercial;
                r2.ValorDolares = valorDolares;

                lResult.Add(r2);

            }
            else
            {
                // Incremento los valores de los valores existentes
                r.Cantidad += 1;
                r.ValorComercial += valorComercial;
                r.ValorDolares += valorDolares;
            }

        }
        



        /// <summary>
        /// Collects the column 0 text of every data row in sheet order, duplicates included. The
        /// result is the lookup list that GetRectificados701 filters against.
        /// </summary>
        public List<string> GetRectificados501(SheetData sheetData)
        {

            List<string> result = new List<string>();

            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        string pedimento = celdas[0].CellValue.Text;

                        result.Add(pedimento);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result;

        }

        /// <summary>
        /// Keeps only data rows whose column 7 text matches an entry returned by
        /// GetRectificados501, copying six columns as text. Every data row must reach column 11
        /// after padding.
        /// </summary>
        public List<Result701> GetRectificados701(SheetData sheetData, List<string> lPedimentos)
        {

            List<Result701> result = new List<Result701>();
            
            try
            {
                Boolean first = true;

                foreach (Row row in sheetData.Elements<Row>())
                {
                    if (!first)
                    {
                        List<Cell> celdas = row.Elements<Cell>().ToList();

                        string NoPedimento = celdas[0].CellValue.Text;
                        string ClaveDocumento = celdas[4].CellValue.Text;
                        string FechaPago = celdas[5].CellValue.Text;
                        string PedimentoRectificado = celdas[7].CellValue.Text;
                        string DocumentoAnterior = celdas[10].CellValue.Text;
                        string FechaAnterior = celdas[11].CellValue.Text;

                        SetElementResult701(result, lPedimentos, NoPedimento, ClaveDocumento, FechaPago, PedimentoRectificado, DocumentoAnterior, FechaAnterior);

                    }
                    else
                    {
                        first = false;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al obtener los datos del archivo 510.");
            }

            return result;

        }

        public void SetElementResult701(List<Result701> lResult, List<string> lPedimentos, string NoPedimento, string ClaveDocumento, string FechaPago, string PedimentoRectificado, string DocumentoAnterior, string FechaAnterior)
        {
            // Does an exact, case-sensitive linear scan of the list. A matching 701 row is added
            // once even if its value appears twice in lPedimentos; rows with no match are dropped
            // without notice.
            string r = lPedimentos.Find(item => item == PedimentoRectificado);

            if (r != null)
            {
                // Agrego el elemento a la lista

                Result701 r2 = new Result701();
                r2.NoPedimento = NoPedimento;
                r2.ClaveDocumento = ClaveDocumento;
                r2.FechaPago = FechaPago;
                r2.PedimentoRectificado = PedimentoRectificado;
                r2.DocumentoAnterior = DocumentoAnterior;
                r2.FechaAnterior = FechaAnterior;
                
                lResult.Add(r2);

            }

        }

    }
}
