/*
 * Imports zip archives of pipe-delimited .asc text files into Excel workbooks and keeps running
 * history workbooks for each company. OpenFileZip first checks, through IsRfcCorrect and
 * GetRfcArchivo, that the RFC read from the archive's _Resumen or _501 entry matches the chosen
 * one; OpenFileZipSinValidacionRfc skips that check. Each entry is split line by line with
 * GetTitulosArchivo and GetLineArchivo or GetLineArchivo701, which can add joined columns built
 * from three fields. BuildExcel writes the resulting table to a monthly file, then UpdateExcel or
 * BuildExcel adds it to a yearly and an overall history workbook. Target paths are built under
 * files\empresas next to the executable and checked with EstaDentroDe before writing.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ICSharpCode.SharpZipLib.Zip;
using TorneLor.models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TorneLor.repository
{
    /// <summary>
    /// Keeps no state besides the base folder. Every path it builds is rooted at the folder of the
    /// entry assembly, so results do not depend on the process working directory.
    /// </summary>
    public class ArchivosRepository
    {
        /// <summary>
        /// Relative folder under the executable's directory. The Get*Path methods combine the RFC,
        /// year, month or Historico subfolders beneath it.
        /// </summary>
        private readonly string DATA_HISTORICO_DIR = "files\\empresas";
        /// <summary>
        /// Splits a header line on '|' and returns the pieces in order. Empty fields are kept, so
        /// 'a||b' gives three titles with an empty middle one, and an empty line yields a single
        /// empty title.
        /// </summary>
        public List<string> GetTitulosArchivo(string lineArchivo)
        {
            List<string> headerTitle = new List<string>();
            string[] arrayHeader = lineArchivo.Split('|');

            if (arrayHeader.Length > 0)
            {
                for (int i = 0; i < arrayHeader.Length; i++)
                {
                    headerTitle.Add(arrayHeader[i]);
                }
            }

            return headerTitle;
        }

        /// <summary>
        /// Splits a data line on '|'. When concatenar is set, it puts one extra value in front,
        /// built as column2-column0-column1. For 'A|B|C|D' with concatenar true the result is
        /// 'C-A-B','A','B','C','D'; with false it is 'A','B','C','D'. The extra value lines up with
        /// the 'No de pedimento' label that OpenFileZip inserts at index 0 of the header.
        /// </summary>
        public List<string> GetLineArchivo(string lineArchivo, bool concatenar)
        {
            List<string> arrayLine = new List<string>();
            string[] lineTemp = lineArchivo.Split('|');

            if (lineTemp.Length > 0)
            {
                for (int i = 0; i < lineTemp.Length; i++)
                {
                    if (i == 0 && concatenar)
                    {
                        string concatenado = "";
                        //0=pedimento, 1=patente, 2= sección aduanera  PEDIMENTO=PATENTE-NUM_PEDIMENTO-1 ADUANA
                        string parte1 = lineTemp.Length >= 3 ? lineTemp[0] : "";
                        string parte2 = lineTemp.Length >= 3 ? lineTemp[1] : "";
                        string parte3 = lineTemp.Length >= 3 ? lineTemp[2] : "";

                        // The order is third, first, then second field. For a header accepted by
                        // OpenFileZip (patente, pedimento, seccionaduanera) this gives
                        // seccionaduanera-patente-pedimento.
                        concatenado = parte3 + "-" + parte1 + "-" + parte2;
                        arrayLine.Add(concatenado);
                        // The original first field still follows, so every original column shifts
                        // right by one.
                        arrayLine.Add(lineTemp[i]);
                    }
                    else
                    {
                        arrayLine.Add(lineTemp[i]);
                    }
                }
            }

            return arrayLine;
        }

        /// <summary>
        /// Same as GetLineArchivo, plus an optional second joined value placed after original
        /// column 5 when concatenar701 is set. With both flags, 'c0|...|c5|c6|c7' becomes
        /// 'c2-c0-c1', c0..c5, 'c7-c6-c5', c6, c7 and so on. This matches the header after 'No de
        /// pedimento' is inserted at 0 and 'No de pedimento anterior' at 7.
        /// </summary>
        public List<string> GetLineArchivo701(string lineArchivo, bool concatenar, bool concatenar701)
        {
            List<string> arrayLine = new List<string>();
            string[] lineTemp = lineArchivo.Split('|');

            if (lineTemp.Length > 0)
            {
                for (int i = 0; i < lineTemp.Length; i++)
                {
                    if (i == 0)
                    {
                        if (concatenar)
                        {
                            string concatenado = "";
                            //0=pedimento, 1=patente, 2= sección aduanera  PEDIMENTO=PATENTE-NUM_PEDIMENTO-1 ADUANA
                            string parte1 = lineTemp.Length >= 3 ? lineTemp[0] : "";
                            string parte2 = lineTemp.Length >= 3 ? lineTemp[1] : "";
                            string parte3 = lineTemp.Length >= 3 ? lineTemp[2] : "";

                            concatenado = parte3 + "-" + parte1 + "-" + parte2;
                            arrayLine.Add(concatenado);
                            arrayLine.Add(lineTemp[i]);
                        }
                        else
                        {
                            arrayLine.Add(lineTemp[i]);
                        }
                    }
                    else if (i == 5)
                    {
                        // This branch runs only when the loop reaches index 5. Lines with five or
                        // fewer columns never get the second joined value, so such rows come out
                        // shorter than the header.
                        if (concatenar701)
                        {
                            string concatenado = "";
                            //0=pedimento, 1=patente, 2= sección aduanera  PEDIMENTO=PATENTE-NUM_PEDIMENTO-1 ADUANA
                            string parte1 = lineTemp.Length >= 8 ? lineTemp[6] : "";
                            string parte2 = lineTemp.Length >= 8 ? lineTemp[5] : "";
                            string parte3 = lineTemp.Length >= 8 ? lineTemp[7] : "";

                            concatenado = parte3 + "-" + parte1 + "-" + parte2;
                            // Column 5 itself is kept first and the joined value goes right after
                            // it.
                            arrayLine.Add(lineTemp[i]);
                            arrayLine.Add(concatenado);
                        }
                        else
                        {
                            arrayLine.Add(lineTemp[i]);
                        }
                    }
                    else
                    {
                        arrayLine.Add(lineTemp[i]);
                    }
                }
            }

            return arrayLine;
        }

        /// <summary>
        /// Builds exeDir\files\empresas\rfc\anio\mes\nombreArchivo without touching the disk.
        /// Called with an empty name, Path.Combine skips that segment and the month folder itself
        /// is returned; OpenFileZip uses that folder as the base for EstaDentroDe.
        /// </summary>
        public string GetFilePath(string nombreArchivo, string rfcEmpresa, string anio, string mes)
        {
            string filePath = "";

            // GetEntryAssembly is the started executable, so the data tree sits next to it.
            string thisExePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            filePath = Path.Combine(thisExePath, DATA_HISTORICO_DIR, rfcEmpresa, anio, mes, nombreArchivo);

            return filePath;
        }

        /// <summary>
        /// Yearly history file: exeDir\files\empresas\rfc\anio\Historico\nombreArchivo. An empty
        /// name gives the Historico folder of that year.
        /// </summary>
        public string GetFileHistoricoAnualPath(string nombreArchivo, string rfcEmpresa, string anio)
        {
            string filePath = "";

            string thisExePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            filePath = Path.Combine(thisExePath, DATA_HISTORICO_DIR, rfcEmpresa, anio, "Historico", nombreArchivo);

            return filePath;
        }

        /// <summary>
        /// Overall history file shared across years:
        /// exeDir\files\empresas\rfc\Historico\nombreArchivo.
        /// </summary>
        public string GetFileHistoricoActualPath(string nombreArchivo, string rfcEmpresa)
        {
            string filePath = "";

            string thisExePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            filePath = Path.Combine(thisExePath, DATA_HISTORICO_DIR, rfcEmpresa, "Historico", nombreArchivo);

            return filePath;
        }

        /// <summary>
        /// Creates the folder and any missing parents; an existing folder counts as success. Any
        /// failure shows a message box and returns false instead of throwing.
        /// </summary>
        public bool CreateDirEmpresa(string path)
        {
            try
            {
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }

        /// <summary>
        /// Returns true only for an existing file. A directory at that path gives false, and any
        /// exception is turned into false.
        /// </summary>
        public bool ExisteArchivo(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks, ignoring case, that filePath lies under
        /// baseDir. The separator is appended so that a base ending in \03 does not accept a path
        /// under \031. An entry name such as '..\..\x_y.asc' resolves outside the month folder and
        /// is refused.
        /// </summary>
        private static bool EstaDentroDe(string filePath, string baseDir)
        {
            string baseCompleta = Path.GetFullPath(baseDir);
            if (!baseCompleta.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseCompleta += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(filePath).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Small factory that pairs an entry name with the message reported for it.
        /// </summary>
        public ErrorArchivo SetErrorArchivo(string archivo, string error)
        {
            return new ErrorArchivo
            {
                Archivo = archivo,
                Error = error
            };
        }

        /// <summary>
        /// Imports one archive into the monthly folder and the two history workbooks, and returns
        /// counts of good and failed entries plus their messages. If the RFC check fails, or any
        /// exception escapes, a message box is shown and the counts gathered so far are returned.
        /// </summary>
        public ResultArchivo OpenFileZip(string path, string rfc, string anio, string mes)
        {
            ResultArchivo resultado = new ResultArchivo();
            resultado.Noks = 0;
            resultado.Oks = 0;
            resultado.Errores = new List<ErrorArchivo>();

            try
            {
                //Aquí se obtiene el archivo
                if(IsRfcCorrect(path, rfc))
                {
                    // Opens two readers over the same file. ZipInputStream walks the entries in
                    // stored order, while ZipFile gives random access so each entry's content can
                    // be opened with GetInputStream.
                    ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(path));
                    ZipFile zipFile = new ZipFile(new FileStream(path, FileMode.Open, FileAccess.Read));

                    resultado.Zip = zipFile.Name;

                    ZipEntry zipEntry;

                    while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        var nombreArchivo = zipEntry.Name;

                        // Entry names must contain exactly one underscore. For 'X_501.asc' the
                        // tokens are 'X' and '501.asc', and the second token later names the
                        // history workbook. Names with no underscore or with several count as
                        // failures.
                        string[] tokens = nombreArchivo.Split('_');
                        if(tokens.Length != 2)
                        {
                            resultado.Noks += 1;
                            resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al guardar el archivo, revisar que el nombre del archivo este correcto."));
                            continue;
                        }

                        // Only the extension changes: 'X_501.asc' is saved as 'X_501.xlsx' in the
                        // month folder.
                        string nombreArchivoExcel = nombreArchivo.Replace(".asc", ".xlsx");

                        string path_destino = GetFilePath(nombreArchivoExcel, rfc, anio, mes);

                        // Rejects any entry whose name resolves outside the month folder.
                        if (!EstaDentroDe(path_destino, GetFilePath("", rfc, anio, mes)))
                        {
                            resultado.Noks += 1;
                            resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al guardar el archivo, revisar que el nombre del archivo este correcto."));
                            continue;
                        }

                        // An existing monthly file is never overwritten. Importing the same
                        // archive twice reports each entry as already present and leaves the
                        // histories untouched.
                        if (ExisteArchivo(path_destino))
                        {
                            resultado.Noks += 1;
                            resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "El archivo ya existe en la carpeta."));
                            continue;
                        }

                        //aqui se sacan los datos para guardarlos en excel.
                        using (StreamReader reader = new StreamReader(zipFile.GetInputStream(zipEntry)))
                        {
                            // The whole entry is read into memory before any workbook is written.
                            // The counter i tracks lines so that only the first line is treated as
                            // the header.
                            List<List<string>> dataTable = new List<List<string>>();
                            int i = 0;
                            // Both flags are set from the header and then applied to every data
                            // line of this entry, so they are decided before any data row is
                            // split.
                            bool concatenar = false;
                            bool concatenar701 = false;
                            // Peek returns -1 at the end of the entry. An empty entry therefore
                            // leaves dataTable empty, and BuildExcel then reports failure.
                            while (reader.Peek() >= 0)
                            {
                                List<string> dataLine = new List<string>();
                                //usamos el pipe para dividir las columnas, agregamos a la fila

                                if(nombreArchivo.Contains("_701"))
                                {
                                    // For _701 entries the header is tested twice: first for
                                    // patente, pedimento and seccionaduanera in the first three
                                    // places, then for the pedimentoanterior, patenteanterior and
                                    // seccionaduaneraanterior trio.
                                    if (i == 0)
                                    {
                                        dataLine = GetTitulosArchivo(reader.ReadLine());
                                        if (dataLine.Count >= 3)
                                        {
                                            if(dataLine[2].ToLower() == "seccionaduanera" && dataLine[1].ToLower() == "pedimento" && dataLine[0].ToLower() == "patente")
                                            {
                                                concatenar = true;
                                                dataLine.Insert(0, "No de pedimento");
                                            }
                                        }

                                        // These indices are read after any insertion at 0. With
                                        // the first label added, they are the original columns 5,
                                        // 6 and 7, and inserting at 7 puts the new label right
                                        // after pedimentoanterior, as GetLineArchivo701 does for
                                        // the data.
                                        if (dataLine.Count >= 9)
                                        {
                                            if (dataLine[8].ToLower() == "seccionaduaneraanterior" && dataLine[6].ToLower() == "pedimentoanterior" && dataLine[7].ToLower() == "patenteanterior")
                                            {
                                                concatenar701 = true;
                                                dataLine.Insert(7, "No de pedimento anterior");
                                            }
                                        }
                                        dataTable.Add(dataLine);
                                    }
                                    else
                                    {
                                        dataLine = GetLineArchivo701(reader.ReadLine(), concatenar, concatenar701);

                                        dataTable.Add(dataLine);
                                    }
                                }
                                else
                                {
                                    // Other entries accept the accented or plain seccionaduanera
                                    // and need more than three titles. Only the first joined
                                    // column is possible here.
                                    if (i == 0)
                                    {
                                        dataLine = GetTitulosArchivo(reader.ReadLine());
                                        if (dataLine.Count > 3)
                                        {
                                            if (dataLine[2].ToLower() == "secciónaduanera" || dataLine[2].ToLower() == "seccionaduanera")
                                            {
                                                if (dataLine[1].ToLower() == "pedimento" && dataLine[0].ToLower() == "patente")
                                                {
                                                    concatenar = true;
                                                    dataLine.Insert(0, "No de pedimento");

                                                    dataTable.Add(dataLine);
                                                    // Advances the line counter itself, because continue
                                                    // skips the increment at the end of the loop.
                                                    i++;
                                                    continue;
                                                }
                                            }
                                        }

                                        dataTable.Add(dataLine);
                                    }
                                    else
                                    {
                                        dataLine = GetLineArchivo(reader.ReadLine(), concatenar);

                                        dataTable.Add(dataLine);
                                    }
                                }

                                
                                i++;
                            }

                            // The monthly file is written first; the history workbooks are touched
                            // only when it succeeds.
                            bool excelGuardado = BuildExcel(dataTable, path_destino);

                            if (excelGuardado)
                            {
                                bool addExcelAnio = false;
                                bool addExcelActual = false;

                                // History files are named by the part after the underscore. So
                                // every 'anything_501.asc' is accumulated in Historico\501.xlsx,
                                // both for the year and for the whole RFC.
                                string nombreArchivoBaseDiaria = tokens[1].Replace(".asc", ".xlsx");

                                string dirHistoricoAnual = GetFileHistoricoAnualPath(nombreArchivoBaseDiaria, rfc, anio);

                                string dirHistoricoActual = GetFileHistoricoActualPath(nombreArchivoBaseDiaria, rfc);

                                // A history path outside its folder counts as a failed write. An
                                // existing history gets the new rows appended without their
                                // header; otherwise it is created with the header.
                                if (!EstaDentroDe(dirHistoricoAnual, GetFileHistoricoAnualPath("", rfc, anio)))
                                {
                                    addExcelAnio = false;
                                }
                                else if (ExisteArchivo(dirHistoricoAnual))
                                {
                                    addExcelAnio = UpdateExcel(dataTable, dirHistoricoAnual);
                                }
                                else
                                {
                                    addExcelAnio = BuildExcel(dataTable, dirHistoricoAnual);
                                }

                                // The overall history is handled independently of the yearly one,
                                // so one can succeed while the other fails.
                                if (!EstaDentroDe(dirHistoricoActual, GetFileHistoricoActualPath("", rfc)))
                                {
                                    addExcelActual = false;
                                }
                                else if (ExisteArchivo(dirHistoricoActual))
                                {
                                    addExcelActual = UpdateExcel(dataTable, dirHistoricoActual);
                                }
                                else
                                {
                                    addExcelActual = BuildExcel(dataTable, dirHistoricoActual);
                                }

                                // An entry counts as good only when both histories were written.
                                // Otherwise it counts once as failed but may add two messages, and
                                // the monthly file already saved stays in place.
                                if (addExcelActual && addExcelAnio)
                                {
                                    resultado.Oks += 1;
                                }
                                else
                                {
                                    resultado.Noks += 1;

                                    if (!addExcelAnio)
                                    {
                                        resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error guardar los datos del historico anual, favor de agregarlos manualmente."));
                                    }

                                    if (!addExcelActual)
                                    {
                                        resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error guardar los datos del historico actual, favor de agregarlos manualmente."));
                                    }
                                }
                            }
                            else
                            {
                                // BuildExcel failed, for example because the month folder does not
                                // exist or the entry produced no rows. Nothing was added to the
                                // histories.
                                resultado.Noks += 1;
                                resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al procesar el archivo, revisar que los datos esten correctos."));
                            }
                        }
                    }

                    zipFile.Close();
                    zipInputStream.Close();
                }
                else
                {
                    // Nothing is imported, and the returned counts stay at zero.
                    MessageBox.Show("Los archivos no coinciden con el Rfc seleccionado.");
                }
            }
            catch (Exception ex)
            {
                // An exception while opening the archive or reading an entry ends the whole
                // import. Files and history rows written for earlier entries remain on disk.
                MessageBox.Show("Error al leer el archivo zip.");
            }

            return resultado;
        }

        /// <summary>
        /// Same import as OpenFileZip without the RFC check. Entries are written under the given
        /// rfc folder whatever RFC the archive holds.
        /// </summary>
        public ResultArchivo OpenFileZipSinValidacionRfc(string path, string rfc, string anio, string mes)
        {
            ResultArchivo resultado = new ResultArchivo();
            resultado.Noks = 0;
            resultado.Oks = 0;
            resultado.Errores = new List<ErrorArchivo>();

            try
            {
                //Aquí se obtiene el archivo
                ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(path));
                // As in OpenFileZip, entries are listed with ZipInputStream and their content is
                // read through ZipFile.
                ZipFile zipFile = new ZipFile(new FileStream(path, FileMode.Open, FileAccess.Read));

                resultado.Zip = zipFile.Name;

                ZipEntry zipEntry;

                while ((zipEntry = zipInputStream.GetNextEntry()) != null)
                {
                    var nombreArchivo = zipEntry.Name;

                    // Same one-underscore rule as OpenFileZip.
                    string[] tokens = nombreArchivo.Split('_');
                    if (tokens.Length != 2)
                    {
                        resultado.Noks += 1;
                        resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al guardar el archivo, revisar que el nombre del archivo este correcto."));
                        continue;
                    }

                    string nombreArchivoExcel = nombreArchivo.Replace(".asc", ".xlsx");

                    string path_destino = GetFilePath(nombreArchivoExcel, rfc, anio, mes);

                    // Same folder containment and no-overwrite rules as the validated import.
                    if (!EstaDentroDe(path_destino, GetFilePath("", rfc, anio, mes)))
                    {
                        resultado.Noks += 1;
                        resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al guardar el archivo, revisar que el nombre del archivo este correcto."));
                        continue;
                    }

                    if (ExisteArchivo(path_destino))
                    {
                        resultado.Noks += 1;
                        resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "El archivo ya existe en la carpeta."));
                        continue;
                    }

                    //aqui se sacan los datos para guardarlos en excel.
                    using (StreamReader reader = new StreamReader(zipFile.GetInputStream(zipEntry)))
                    {
                        List<List<string>> dataTable = new List<List<string>>();
                        int i = 0;
                        bool concatenar = false;
                        bool concatenar701 = false;
                        while (reader.Peek() >= 0)
                        {
                            List<string> dataLine = new List<string>();
                            //usamos el pipe para dividir las columnas, agregamos a la fila

                            if (nombreArchivo.Contains("_701"))
                            {
                                // Header handling is identical to OpenFileZip, including the check
                                // of columns 6 to 8 after the insertion at 0.
                                if (i == 0)
                                {
                                    dataLine = GetTitulosArchivo(reader.ReadLine());
                                    if (dataLine.Count >= 3)
                                    {
                                        if (dataLine[2].ToLower() == "seccionaduanera" && dataLine[1].ToLower() == "pedimento" && dataLine[0].ToLower() == "patente")
                                        {
                                            concatenar = true;
                                            dataLine.Insert(0, "No de pedimento");
                                        }
                                    }

                                    if (dataLine.Count >= 9)
                                    {
                                        if (dataLine[8].ToLower() == "seccionaduaneraanterior" && dataLine[6].ToLower() == "pedimentoanterior" && dataLine[7].ToLower() == "patenteanterior")
                                        {
                                            concatenar701 = true;
                                            dataLine.Insert(7, "No de pedimento anterior");
                                        }
                                    }
                                    dataTable.Add(dataLine);
                                }
                                else
                                {
                                    dataLine = GetLineArchivo701(reader.ReadLine(), concatenar, concatenar701);

                                    dataTable.Add(dataLine);
                                }
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    dataLine = GetTitulosArchivo(reader.ReadLine());
                                    if (dataLine.Count > 3)
                                    {
                                        if (dataLine[2].ToLower() == "secciónaduanera" || dataLine[2].ToLower() == "seccionaduanera")
                                        {
                                            if (dataLine[1].ToLower() == "pedimento" && dataLine[0].ToLower() == "patente")
                                            {
                                                concatenar = true;
                                                dataLine.Insert(0, "No de pedimento");

                                                dataTable.Add(dataLine);
                                                i++;
                                                continue;
                                            }
                                        }
                                    }

                                    dataTable.Add(dataLine);
                                }
                                else
                                {
                                    dataLine = GetLineArchivo(reader.ReadLine(), concatenar);

                                    dataTable.Add(dataLine);
                                }
                            }


                            i++;
                        }

                        // The monthly file comes first, then the yearly and overall histories,
                        // exactly as in OpenFileZip.
                        bool excelGuardado = BuildExcel(dataTable, path_destino);

                        if (excelGuardado)
                        {
                            bool addExcelAnio = false;
                            bool addExcelActual = false;

                            string nombreArchivoBaseDiaria = tokens[1].Replace(".asc", ".xlsx");

                            string dirHistoricoAnual = GetFileHistoricoAnualPath(nombreArchivoBaseDiaria, rfc, anio);

                            string dirHistoricoActual = GetFileHistoricoActualPath(nombreArchivoBaseDiaria, rfc);

                            if (!EstaDentroDe(dirHistoricoAnual, GetFileHistoricoAnualPath("", rfc, anio)))
                            {
                                addExcelAnio = false;
                            }
                            else if (ExisteArchivo(dirHistoricoAnual))
                            {
                                addExcelAnio = UpdateExcel(dataTable, dirHistoricoAnual);
                            }
                            else
                            {
                                addExcelAnio = BuildExcel(dataTable, dirHistoricoAnual);
                            }

                            if (!EstaDentroDe(dirHistoricoActual, GetFileHistoricoActualPath("", rfc)))
                            {
                                addExcelActual = false;
                            }
                            else if (ExisteArchivo(dirHistoricoActual))
                            {
                                addExcelActual = UpdateExcel(dataTable, dirHistoricoActual);
                            }
                            else
                            {
                                addExcelActual = BuildExcel(dataTable, dirHistoricoActual);
                            }

                            // Counted as good only when both histories were written.
                            if (addExcelActual && addExcelAnio)
                            {
                                resultado.Oks += 1;
                            }
                            else
                            {
                                resultado.Noks += 1;

                                if (!addExcelAnio)
                                {
                                    resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error guardar los datos del historico anual, favor de agregarlos manualmente."));
                                }

                                if (!addExcelActual)
                                {
                                    resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error guardar los datos del historico actual, favor de agregarlos manualmente."));
                                }
                            }
                        }
                        else
                        {
                            resultado.Noks += 1;
                            resultado.Errores.Add(SetErrorArchivo(nombreArchivo, "Error al procesar el archivo, revisar que los datos esten correctos."));
                        }
                    }
                }

                zipFile.Close();
                zipInputStream.Close();
            }
            catch (Exception ex)
            {
                // Errors end the import and return the counts gathered so far.
                MessageBox.Show("Error al leer el archivo zip.");
            }

            return resultado;
        }

        /// <summary>
        /// Returns the data from the first entry whose name contains _Resumen. Returns null when no
        /// such entry exists or its second line lacks an RFC or date. Exceptions, such as a
        /// malformed date, reach the caller.
        /// </summary>
        public DatosResumen GetDatosResumen(string path)
        {
            ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(path));

            ZipEntry zipEntry;
            DatosResumen datos = null;

            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
            {
                var nombreArchivo = zipEntry.Name;

                if (nombreArchivo.Contains("_Resumen"))
                {
                    // ZipInputStream is positioned at the matching entry, so reading from it
                    // yields only that entry's content.
                    datos = GetDatosResumenArchivo(zipInputStream);
                    break;
                }
            }

            zipInputStream.Close();
            return datos;
        }

        /// <summary>
        /// Takes the RFC from whichever _Resumen or _501 entry appears first in the archive and
        /// compares it with the chosen one, ignoring case.
        /// </summary>
        public bool IsRfcCorrect(string path, string rfc)
        {
            ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(path));
            ZipFile zipFile = new ZipFile(new FileStream(path, FileMode.Open, FileAccess.Read));

            ZipEntry zipEntry;
            string rfcArchivo = "";

            while ((zipEntry = zipInputStream.GetNextEntry()) != null)
            {
                var nombreArchivo = zipEntry.Name;

                if (nombreArchivo.Contains("_Resumen"))
                {
                    // The summary holds the RFC in column 1 of its second line, while _501 entries
                    // hold it in column 7.
                    rfcArchivo = GetRfcArchivo(zipInputStream, true);
                    break;
                }
                else
                {
                    if (nombreArchivo.Contains("_501"))
                    {
                        rfcArchivo = GetRfcArchivo(zipInputStream, false);
                        break;
                    }
                }
            }
            zipFile.Close();
            zipInputStream.Close();

            // ToLower uses the current culture on both sides of the comparison.
            if (rfcArchivo.ToLower() == rfc.ToLower())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Skips the header and returns the requested column of the second line. A second line with
        /// too few columns throws ArgumentOutOfRangeException. Disposing the reader also disposes
        /// zipStream.
        /// </summary>
        public string GetRfcArchivo(Stream zipStream, bool isResumen)
        {
            string rfc = "";
            using (StreamReader reader = new StreamReader(zipStream))
            {
                int i = 0;
                while (reader.Peek() >= 0)
                {
                    List <string> dataLine = GetLineArchivo(reader.ReadLine(), false);
                    if (i == 1)
                    {
                        if (isResumen)
                        {
                            rfc = dataLine[1];
                            break;
                        }
                        else
                        {
                            rfc = dataLine[7];
                            break;
                        }
                       
                    }
                    i++;
                }
            }

            return rfc;
        }

        /// <summary>
        /// Reads the RFC from column 1 and a yyyy-MM-dd date from column 2 of the second line, then
        /// fills the year and month from that date.
        /// </summary>
        public DatosResumen GetDatosResumenArchivo(Stream zipStream)
        {
            DatosResumen datos = new DatosResumen();
            string fecha = "";
            using (StreamReader reader = new StreamReader(zipStream))
            {
                int i = 0;
                while (reader.Peek() >= 0)
                {
                    List<string> dataLine = GetLineArchivo(reader.ReadLine(), false);
                    if (i == 1)
                    {
                        datos.rfc = dataLine[1];
                        fecha = dataLine[2];
                        break;
                    }
                    i++;
                }


                // Returns null when the entry has fewer than two lines or either field is blank.
                // ParseExact throws FormatException for any other date layout.
                if(!string.IsNullOrWhiteSpace(fecha) && !string.IsNullOrWhiteSpace(datos.rfc))
                {
                    var fechaDatos = DateTime.ParseExact(fecha, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    datos.anio = fechaDatos.Year;

                    // Pads the month to two digits: 3 becomes '03', while 11 stays '11'.
                    datos.mes = fechaDatos.Month < 10 ? "0" + fechaDatos.Month : fechaDatos.Month.ToString();
                    return datos;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Creates a new workbook at ExcelPath with one sheet named Resultados. It holds one row
        /// per inner list, with every cell stored as text. Returns false when dataTable yields no
        /// rows. On any exception the file at ExcelPath is deleted and false is returned.
        /// </summary>
        public bool BuildExcel(List<List<string>> dataTable, string ExcelPath)
        {
            //Create a spreadsheet document by supplying the filepath.
            //By default,AutoSave = true, Editable = true, and Type = xlsx.
            try
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(ExcelPath, SpreadsheetDocumentType.Workbook))
                {
                    //Creamos nuestra tabla completa
                    var sheetData = CreateSheetData(dataTable);

                    // A null result from CreateSheetData and an empty table are both treated as
                    // failure.
                    if (sheetData != null && sheetData.Count > 0)
                    {
                        // Add a WorkbookPart to the document.
                        WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();

                        // Add a WorksheetPart to the WorkbookPart.
                        WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
                        // The relationship id links the Sheet entry in the workbook to this
                        // worksheet part; without it the sheet would not resolve to its rows.
                        string workSheetID = workbookpart.GetIdOfPart(worksheetPart);

                        //Creamos la hoja
                        var fileVersion = new FileVersion() { ApplicationName = "Microsoft Office Excel" };

                        //Añadimos una hoja de trabajo al libro
                        var sheets = new Sheets();
                        // Creates a single sheet with SheetId 1. UpdateExcel later appends to the
                        // first worksheet part, which here is the only one.
                        var sheet = new Sheet() { Name = "Resultados", SheetId = 1, Id = workSheetID };
                        sheets.Append(sheet);

                        //Finalmente agregamos todo al workbookpart, lo guardamos y listo!
                        var newSheetData = new SheetData(sheetData);

                        // The workbook holds the file version and the sheet list, and the
                        // worksheet holds the rows. Both parts are saved before the document is
                        // closed.
                        workbookpart.Workbook = new Workbook();
                        workbookpart.Workbook.Append(fileVersion);
                        workbookpart.Workbook.Append(sheets);

                        // Construct the worksheet. Append cells to SheetData and SheetData to Worksheet.
                        worksheetPart.Worksheet = new Worksheet(newSheetData);
                        worksheetPart.Worksheet.Save();

                        spreadsheetDocument.WorkbookPart.Workbook.Save();
                        spreadsheetDocument.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Deleting the partial file means a later import will not find it through
                // ExisteArchivo and skip that entry.
                System.IO.File.Delete(ExcelPath);
                return false;
            }
        }

        /// <summary>
        /// Appends dataTable to the first worksheet of an existing workbook. The first row is
        /// dropped because it is the header already present in the file. If anything throws, false
        /// is returned and the workbook at ExcelPath is left in place.
        /// </summary>
        public bool UpdateExcel(List<List<string>> dataTable, string ExcelPath)
        {
            try
            {
                using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(ExcelPath, isEditable: true))
                {
                    //Creamos nuestra tabla completa
                    var sheetData = CreateSheetData(dataTable);


                    // A null or empty result is reported as failure without changing the workbook.
                    if (sheetData != null && sheetData.Count > 0)
                    {
                        // When dataTable holds only the header, nothing is appended, yet the call
                        // still returns true. The dropped header is not compared with the one
                        // already stored, so columns are appended by position.
                        sheetData.RemoveAt(0);
                        WorkbookPart workbookPart = spreadsheetDocument.WorkbookPart;
                        // Uses the first worksheet part of the package; workbooks made by
                        // BuildExcel have only one.
                        WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();

                        //Add a element into the worksheet that we want
                        SheetData sheetDataExistente = worksheetPart.Worksheet.Elements<SheetData>().First();
                        // Rows carry no RowIndex or cell references, so the new rows follow the
                        // existing ones in document order.
                        sheetData.ForEach(row => {
                            sheetDataExistente.Append(row);
                        });

                        worksheetPart.Worksheet.Save();
                        spreadsheetDocument.WorkbookPart.Workbook.Save();
                        spreadsheetDocument.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up a sheet by its Name and returns its part through the relationship id. Returns
        /// null when no sheet has that name.
        /// </summary>
        private static WorksheetPart GetWorksheetPartByName(SpreadsheetDocument document, string sheetName)
        {
            IEnumerable<Sheet> sheets = document.WorkbookPart.Workbook.GetFirstChild<Sheets>().Elements<Sheet>().Where(s => s.Name == sheetName);

            if (sheets.Count() == 0)
            {
                // The specified worksheet does not exist.

                return null;
            }

            string relationshipId = sheets.First().Id.Value;
            WorksheetPart worksheetPart = (WorksheetPart)document.WorkbookPart.GetPartById(relationshipId);
            return worksheetPart;

        }
        /// <summary>
        /// Finds the cell whose reference equals columnName plus rowIndex, ignoring case; for
        /// example, 'b' and 2 match 'B2'. First throws InvalidOperationException when the row has
        /// no such cell.
        /// </summary>
        private static Cell GetCell(Worksheet worksheet, string columnName, uint rowIndex)
        {
            Row row = GetRow(worksheet, rowIndex);

            if (row == null)
                return null;

            return row.Elements<Cell>().Where(c => string.Compare(c.CellReference.Value, columnName + rowIndex, true) == 0).First();
        }

        /// <summary>
        /// Matches on RowIndex. Rows written by CreateSheetData have no RowIndex set, so they are
        /// not found here. First throws when no row matches.
        /// </summary>
        private static Row GetRow(Worksheet worksheet, uint rowIndex)
        {
            return worksheet.GetFirstChild<SheetData>().
              Elements<Row>().Where(r => r.RowIndex == rowIndex).First();
        }

        /// <summary>
        /// Turns each inner list into one Row and each string into one cell, keeping ragged rows as
        /// they are: [['a','b'],['c']] gives a row of two cells and a row of one. Any exception
        /// makes the whole result null, which BuildExcel and UpdateExcel treat like an empty table.
        /// </summary>
        private static List<OpenXmlElement> CreateSheetData(List<List<string>> dataTable)
        {
            // Create the new SheetData.

            //Cada elemento representa una fila entera
            //O será la cabecera con los pedimentos o la información de cada una de las líneas del archivo

            List<OpenXmlElement> rows = new List<OpenXmlElement>();

            try
            {
                for (int i = 0; i < dataTable.Count; i++)
                {
                    // Create the new Row.
                    Row row = new Row();
                    List<string> columnas = dataTable[i];
                    //El tamaño del arreglo será = al tamaño de la fila
                    Cell[] cells = new Cell[columnas.Count];

                    //Por cada columna en la ubicación y==i | Se agrega la información correspondiente a esa ubicación
                    for (int j = 0; j < columnas.Count; j++)
                    {
                        cells[j] = new Cell();
                        // The String type stores the text in the cell itself rather than in a
                        // shared string table, so the workbook needs no SharedStringTablePart.
                        cells[j].DataType = CellValues.String;
                        cells[j].CellValue = new CellValue(columnas[j]);
                    }

                    // Append the Cells to the Row.
                    row.Append(cells);
                    rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                rows = null;
            }

            return rows;
        }
    }
}
