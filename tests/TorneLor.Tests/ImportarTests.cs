using System.IO;
using System.Linq;
using System.Reflection;
using TorneLor.forms;
using TorneLor.models;
using TorneLor.repository;
using Xunit;

namespace TorneLor.Tests
{
    public class ImportarTests
    {
        private readonly ArchivosRepository archivos = new ArchivosRepository();

        internal static FrmPrincipal Principal(string rfc)
        {
            FrmPrincipal frmPrincipal = new FrmPrincipal(new LoginResponsePayload { nombre = "Prueba" });
            frmPrincipal.Show();
            frmPrincipal.AgregarEmpresa(rfc, "Empresa de prueba");
            return frmPrincipal;
        }

        internal static string CarpetaEmpresas()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "files", "empresas");
        }

        [Fact]
        public void AgregarEmpresaLaGuardaCreaSusCarpetasYLaSelecciona()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc + "|X");
            frmPrincipal.AgregarEmpresa(rfc + "Y", "Comercial|Norte");

            Empresa[] empresas = new EmpresaRepository().ReadFileEmpresa().ToArray();
            Assert.Equal(new[] { rfc + "-X", rfc + "Y" }, empresas.Skip(empresas.Length - 2).Select(empresa => empresa.Rfc));
            Assert.Equal("Comercial-Norte", empresas.Last().Nombre);
            Assert.Equal(rfc + "Y", ((Empresa)frmPrincipal.cmbEmpresa.SelectedItem).Rfc);
            Assert.True(Directory.Exists(Path.Combine(CarpetaEmpresas(), rfc + "-X", "Historico")));
            frmPrincipal.Close();
        }

        [Fact]
        public void ImportarZipLlenaLosLibrosDelMesYLosHistoricos()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc);
            string mayo = DataStage.Mes(rfc, "2024-05-01");

            frmPrincipal.Importar(mayo);

            Assert.Equal(2024, frmPrincipal.numAnio.Value);
            Assert.Equal("05", frmPrincipal.cmbMes.SelectedItem);
            Assert.Contains("Correctos: 7    Con error: 0", frmPrincipal.txtResultado.Text);
            var filas510 = DataStage.Filas(archivos.GetFilePath("1234567_510.xlsx", rfc, "2024", "05"));
            Assert.Equal(("No de pedimento|" + DataStage.Encabezado510).Split('|'), filas510[0]);
            Assert.Equal(new[] { "470-3456-4000001", "3456", "4000001", "470", "1", "0", "408", "1", "2024-05-02" }, filas510[1]);
            Assert.Equal(4, filas510.Count);
            var filas701 = DataStage.Filas(archivos.GetFilePath("1234567_701.xlsx", rfc, "2024", "05"));
            Assert.Equal(new[] { "PedimentoAnterior", "No de pedimento anterior", "PatenteAnterior" }, filas701[0].Skip(6).Take(3));
            Assert.Equal(new[] { "4000001", "470-3456-4000001", "3456" }, filas701[1].Skip(6).Take(3));

            // Another month adds its rows to both histories, without a second header.
            frmPrincipal.Importar(DataStage.Mes(rfc, "2024-06-01"));
            Assert.Equal("06", frmPrincipal.cmbMes.SelectedItem);
            foreach (string historico in new[] { archivos.GetFileHistoricoAnualPath("510.xlsx", rfc, "2024"), archivos.GetFileHistoricoActualPath("510.xlsx", rfc) })
            {
                var filas = DataStage.Filas(historico);
                Assert.Equal(7, filas.Count);
                Assert.Single(filas, fila => fila[0] == "No de pedimento");
            }

            // The same zip again imports nothing.
            frmPrincipal.Importar(mayo);
            Assert.Contains("Correctos: 0    Con error: 7", frmPrincipal.txtResultado.Text);
            Assert.Equal(7, frmPrincipal.txtResultado.Lines.Count(linea => linea.EndsWith(": El archivo ya existe en la carpeta.")));
            Assert.Equal(7, DataStage.Filas(archivos.GetFileHistoricoActualPath("510.xlsx", rfc)).Count);
            frmPrincipal.Close();
        }

        [Fact]
        public void UnZipDeOtroRfcSoloSeImportaSinValidarRfc()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc);
            string zip = DataStage.Mes(DataStage.Rfc(), "2024-05-01");
            string archivo510 = archivos.GetFilePath("1234567_510.xlsx", rfc, "2024", "05");

            Assert.Equal(1, Mensajes.Cerrar(() => frmPrincipal.Importar(zip)));
            Assert.False(File.Exists(archivo510));

            frmPrincipal.chkSinValidarRfc.Checked = true;
            frmPrincipal.Importar(zip);
            Assert.Contains("Correctos: 7", frmPrincipal.txtResultado.Text);
            Assert.Equal(4, DataStage.Filas(archivo510).Count);
            frmPrincipal.Close();
        }

        [Fact]
        public void UnaEntradaMalNombradaSeRechazaYLasSiguientesSeImportan()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc);

            string zip = DataStage.Zip(("1_Resumen.asc", DataStage.Resumen(rfc, "2024-05-01")), ("leeme.txt", "hola"),
                ("1_510.asc", DataStage.Encabezado510 + "\n3456|4000001|470|1|0|408|1|2024-05-02"));

            Assert.Equal(0, Mensajes.Cerrar(() => frmPrincipal.Importar(zip)));

            Assert.Contains("Correctos: 2    Con error: 1", frmPrincipal.txtResultado.Text);
            Assert.Contains("leeme.txt: Error al guardar el archivo", frmPrincipal.txtResultado.Text);
            Assert.False(File.Exists(archivos.GetFilePath("leeme.txt", rfc, "2024", "05")));
            Assert.True(File.Exists(archivos.GetFilePath("1_510.xlsx", rfc, "2024", "05")));
            frmPrincipal.Close();
        }

        [Fact]
        public void Un701ConMenosColumnasSeImportaConElRestoDelZip()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc);
            string zip = DataStage.Zip(("1_Resumen.asc", DataStage.Resumen(rfc, "2024-05-01")),
                ("1_701.asc", "Patente|Pedimento|SeccionAduanera|ClaveDocumento|FechaPago|PedimentoAnterior|PatenteAnterior\n3456|4000009|470|R1|2024-05-20|4000001|3456"),
                ("1_510.asc", DataStage.Encabezado510 + "\n3456|4000001|470|1|0|408|1|2024-05-02"));

            Assert.Equal(0, Mensajes.Cerrar(() => frmPrincipal.Importar(zip)));
            Assert.Contains("Correctos: 3    Con error: 0", frmPrincipal.txtResultado.Text);

            frmPrincipal.AgregarEmpresa(DataStage.Rfc(), "Otra empresa");
            frmPrincipal.chkSinValidarRfc.Checked = true;
            Assert.Equal(0, Mensajes.Cerrar(() => frmPrincipal.Importar(zip)));
            Assert.Contains("Correctos: 3    Con error: 0", frmPrincipal.txtResultado.Text);
            frmPrincipal.Close();
        }

        [Fact]
        public void UnHistoricoAbiertoEnOtroProgramaNoSeBorra()
        {
            string rfc = DataStage.Rfc();
            FrmPrincipal frmPrincipal = Principal(rfc);
            frmPrincipal.Importar(DataStage.Mes(rfc, "2024-05-01"));
            string historico = archivos.GetFileHistoricoActualPath("510.xlsx", rfc);

            using (new FileStream(historico, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal(0, Mensajes.Cerrar(() => frmPrincipal.Importar(DataStage.Mes(rfc, "2024-06-01"))));
            }

            Assert.Contains("Correctos: 6    Con error: 1", frmPrincipal.txtResultado.Text);
            Assert.Contains("1234567_510.asc: Error guardar los datos del historico actual", frmPrincipal.txtResultado.Text);
            Assert.True(File.Exists(historico));
            Assert.Equal(4, DataStage.Filas(historico).Count);
            frmPrincipal.Close();
        }

        [Fact]
        public void UnaCarpetaQueNoSePuedeCrearDaFalse()
        {
            string rfc = DataStage.Rfc();
            EmpresaRepository empresaRepository = new EmpresaRepository();
            empresaRepository.CreateDirEmpresa();
            File.WriteAllText(Path.Combine(CarpetaEmpresas(), rfc), "");

            bool creada = true;
            Assert.Equal(1, Mensajes.Cerrar(() => creada = empresaRepository.CreateDirEmpresa(rfc)));
            Assert.False(creada);
        }
    }
}
