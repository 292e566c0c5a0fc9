/*
 * Saves and loads a user name and password hash as the two lines of a text file in files/data,
 * beside the running program's executable. WriteFileUser first makes sure the folder exists
 * through CreateDirDataUser, then writes the lines. ReadFileUser reads them back in the same
 * order.
 */
using TorneLor.models;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace TorneLor.repository
{
    public class UsuarioRepository
    {

        private readonly string DATA_USER_DIR = "files/data";
        private readonly string DATA_USER_FILE_NAME = "user.txt";

        /// <summary>
        /// A missing file or any read error is swallowed and gives a UsuarioLogin with null fields.
        /// A file with one line fills only NameUser.
        /// </summary>
        public UsuarioLogin ReadFileUser()
        {
            UsuarioLogin resultLogin = new UsuarioLogin();
            try
            {
                string _directoryLocal = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string _fileLocal = Path.Combine(_directoryLocal, DATA_USER_DIR);
                string _filePath = Path.Combine(_fileLocal, DATA_USER_FILE_NAME);

                string[] readText = File.ReadAllLines(_filePath, Encoding.UTF8);

                if (readText.Length > 0)
                {
                    resultLogin.NameUser = readText[0];
                }
                if (readText.Length > 1)
                {
                    resultLogin.PasswordHash = readText[1];
                }
            }
            catch (Exception e)
            {
            }
            return resultLogin;
        }
        public void WriteFileUser(string user, string pass)
        {
            try
            {
                string _directoryLocal = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                string _fileLocal = Path.Combine(_directoryLocal, DATA_USER_DIR);

                // CreateDirDataUser has already shown its own message when it fails, so nothing is
                // written here.
                if(CreateDirDataUser() == false)
                {
                    return;
                }

                string[] lines = { user, pass };
                // A StreamWriter opened with only a path replaces any existing file and writes
                // UTF-8, the encoding ReadFileUser reads with.
                using (StreamWriter writer = new StreamWriter(Path.Combine(_fileLocal, DATA_USER_FILE_NAME)))
                {
                    foreach (string line in lines)
                    {
                        writer.WriteLine(line);
                    }
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("Error al guardar los datos del usuario");
            }
        }


        /// <summary>
        /// Returns true whether the folder already existed or was just created. Returns false,
        /// after showing a message, when creation fails.
        /// </summary>
        public bool CreateDirDataUser()
        {
            string _directoryLocal = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string _fileLocal = Path.Combine(_directoryLocal, DATA_USER_DIR);
            try
            {
                if (Directory.Exists(_fileLocal)) { 
                    return true;

                } else
                {
                    Directory.CreateDirectory(_fileLocal);
                    return true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al crear el directorio");
                return false;
            }
        }
    }
}
