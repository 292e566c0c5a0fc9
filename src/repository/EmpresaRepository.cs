/*
 * Keeps a plain-text list of companies and the folders used for them, with every path resolved
 * against the directory of the entry assembly. WriteFileEmpresa appends one "rfc|nombre" line to
 * files/data/empresa.txt, and ReadFileEmpresa splits each line back on '|' into an Empresa. The
 * CreateDir methods build files/data, files/empresas and the per-rfc folders below it, which
 * HistoricoRepository also uses. Reading and writing catch every exception, so a failure gives an
 * empty list or a message box instead of an error.
 */
using TorneLor.models;
using System;
using System.Collections.Generic;
using System.Text;

namespace TorneLor.repository
{
    public class EmpresaRepository
    {
        /// <summary>
        /// These relative folders are always combined with the entry assembly's directory, not the
        /// current working directory.
        /// </summary>
        readonly string EMPRESAS_DIR = "files/empresas";
        readonly string DATA_EMPRESA_DIR = "files/data";
        readonly string DATA_EMPRESA_FILE_NAME = "empresa.txt";
        /// <summary>
        /// Each line becomes one Empresa, blank lines included: "R1|Nombre" gives Rfc "R1" and
        /// Nombre "Nombre", a line without '|' sets only Rfc, and any fields after the second are
        /// ignored.
        /// </summary>
        public List<Empresa> ReadFileEmpresa()
        {
            List<Empresa> list = new List<Empresa>();
            // A missing or unreadable file is swallowed by the catch below, so the caller gets an
            // empty list and cannot tell it apart from a file with no lines.
            try
            {
                string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(System.IO.Path.Combine(
                   System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), DATA_EMPRESA_DIR), DATA_EMPRESA_FILE_NAME)
                   , Encoding.UTF8);
                for (int i = 0; i<lines.Length; ++i)
                {
                    Empresa empresa = new Empresa();
                    string[] datos = lines[i].Split('|');
                    if (datos.Length > 0) empresa.Rfc = datos[0];
                    if (datos.Length > 1) empresa.Nombre = datos[1];
                    list.Add(empresa);
                }
            }
            catch (Exception ex)
            {

            }
            return list;
        }

        /// <summary>
        /// There is no check for an existing rfc, so saving the same company twice leaves two lines
        /// and ReadFileEmpresa returns both.
        /// </summary>
        public void WriteFileEmpresa(string rfc, string nombre)
        {
            try
            {
                string path = System.IO.Path.Combine(System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location),
                    DATA_EMPRESA_DIR), DATA_EMPRESA_FILE_NAME);

                // The data folder has to exist before CreateText or AppendText can open the file;
                // if it cannot be made, nothing is written and CreateDirDataEmpresa has already
                // shown its message.
                if (!CreateDirDataEmpresa()) return;
                // A null nombre or rfc throws here and ends in the save-error message below. Only
                // rfc is trimmed; the name keeps its surrounding spaces.
                nombre = nombre.Replace('|', '-');
                // A '|' in the rfc or in the name becomes '-', so the line always splits into
                // exactly two fields.
                rfc = rfc.Replace('|', '-').Trim();
                string text = rfc + '|' + nombre;

                // Both branches write the same single line with a trailing newline, so each
                // company stays on its own line whether or not the file existed.
                if (!System.IO.File.Exists(path))
                {
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(path))
                    {
                        sw.WriteLine(text);
                    }
                }
                else
                {
                    using (System.IO.StreamWriter sw = System.IO.File.AppendText(path))
                    {
                        sw.WriteLine(text);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error al guardar los datos del usuario");
            }
        }

        /// <summary>
        /// Each CreateDir method returns false, after a message box, when creation fails.
        /// </summary>
        public bool CreateDirDataEmpresa()
        {
            string path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), DATA_EMPRESA_DIR);
            try
            {
                if (System.IO.Directory.Exists(path)) return true;
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }

        public bool CreateDirEmpresa()
        {
            string path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), EMPRESAS_DIR);
            try
            {
                if (System.IO.Directory.Exists(path)) return true;
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also makes any missing parent folders, so this works without
        /// calling CreateDirEmpresa() first; the rfc is used as the folder name as given.
        /// </summary>
        public bool CreateDirEmpresa(string rfc)
        {
            string path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), EMPRESAS_DIR, rfc);
            try
            {
                if (System.IO.Directory.Exists(path)) return true;
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }

        public bool CreateDirHistoricoEmpresa(string rfc)
        {
            string path = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), EMPRESAS_DIR, rfc, "Historico");
            try
            {
                if (System.IO.Directory.Exists(path)) return true;
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }
    }
}
