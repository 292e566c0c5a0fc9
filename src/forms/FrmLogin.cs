using TorneLor.models;
using TorneLor.repository;
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace TorneLor.forms
{
    /// <summary>
    /// Sign-in window. It remembers the last user who signed in; an empty password with that same
    /// e-mail signs in with the remembered hash.
    /// </summary>
    public class FrmLogin : Form
    {
        private readonly UsuarioRepository usuarioRepository = new UsuarioRepository();
        private readonly LoginRepository loginRepository = new LoginRepository();
        private readonly UsuarioLogin usuarioRecordado;

        private readonly TextBox txtCorreo = new TextBox { Name = "txtCorreo", Location = new Point(110, 20), Size = new Size(220, 20) };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Location = new Point(110, 52), Size = new Size(220, 20), PasswordChar = '*' };
        private readonly Button btnEntrar = new Button { Name = "btnEntrar", Text = "Iniciar sesión", Location = new Point(210, 88), Size = new Size(120, 28) };

        public LoginResponsePayload Usuario { get; private set; }

        public FrmLogin()
        {
            Text = "TorneLor - Iniciar sesión";
            ClientSize = new Size(350, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Correo", Location = new Point(15, 23), AutoSize = true });
            Controls.Add(new Label { Text = "Contraseña", Location = new Point(15, 55), AutoSize = true });
            Controls.AddRange(new Control[] { txtCorreo, txtPassword, btnEntrar });
            AcceptButton = btnEntrar;
            btnEntrar.Click += btnEntrar_Click;

            usuarioRecordado = usuarioRepository.ReadFileUser();
            txtCorreo.Text = usuarioRecordado.NameUser;
        }

        private void btnEntrar_Click(object sender, EventArgs e)
        {
            string correo = txtCorreo.Text.Trim();
            string passwordHash = txtPassword.Text == "" && correo == usuarioRecordado.NameUser && !string.IsNullOrEmpty(usuarioRecordado.PasswordHash)
                ? usuarioRecordado.PasswordHash
                : GetPasswordHash(txtPassword.Text);

            LoginResponse respuesta = loginRepository.Login(correo, passwordHash);
            if (respuesta == null) return;
            if (!respuesta.success)
            {
                MessageBox.Show("Correo o contraseña incorrectos.");
                return;
            }

            usuarioRepository.WriteFileUser(correo, passwordHash);
            Usuario = respuesta.payload;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// SHA-256 of the password in lower-case hex.
        /// </summary>
        private static string GetPasswordHash(string password)
        {
            StringBuilder hash = new StringBuilder();
            using (SHA256 sha256 = SHA256.Create())
            {
                foreach (byte b in sha256.ComputeHash(Encoding.UTF8.GetBytes(password)))
                {
                    hash.Append(b.ToString("x2"));
                }
            }
            return hash.ToString();
        }
    }
}
