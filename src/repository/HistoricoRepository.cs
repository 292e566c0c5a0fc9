/*
 * Finds and opens each company's Historico.xlsx under files\empresas\<rfc> beside the entry
 * assembly, the same per-rfc folder that EmpresaRepository.CreateDirEmpresa(rfc) creates.
 * ValidarExistenciaHistorico makes an empty workbook when none exists. OpenHistorico passes the
 * path to Process.Start without checking it, so calling the validation first ensures there is a
 * file to open.
 */
using System;
using System.Reflection;
using OfficeOpenXml;
using System.IO;
using System.Windows.Forms;

namespace TorneLor.repository
{
    public class HistoricoRepository
    {
        readonly string DATA_HISTORICO_DIR = "files\\empresas";
        readonly string DATA_HISTORICO_FILE_NAME = "Historico.xlsx";


        public void OpenHistorico(string rfc)
        {
            System.Diagnostics.Process.Start(System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location),
                    DATA_HISTORICO_DIR, rfc, DATA_HISTORICO_FILE_NAME));
        }

        /// <summary>
        /// Creates an empty workbook with one "Resultados" sheet if none exists. It returns false,
        /// after a message, when creation fails. SaveAs needs the rfc folder to exist already.
        /// </summary>
        public bool ValidarExistenciaHistorico(string rfc)
        {
            string path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), DATA_HISTORICO_DIR, rfc, DATA_HISTORICO_FILE_NAME);
            try
            {
                if (System.IO.File.Exists(path)) return true;
                // The new workbook gets only the "Resultados" sheet; an existing file is never
                // overwritten, because of the early return above.
                using (var package = new ExcelPackage())
                {
                    package.Workbook.Worksheets.Add("Resultados");
                    FileInfo fi = new FileInfo(path);
                    package.SaveAs(fi);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al crear el archivo");
                return false;
            }
        }
    }
}
