/*
 * Groups a Zip name with Oks and Noks counts, held as double, and a list of ErrorArchivo entries.
 * Each entry pairs a file name with an error text.
 */
using System.Collections.Generic;

namespace TorneLor.models
{
    public class ResultArchivo
    {
        public string Zip { get; set; }
        public double Oks { get; set; }
        public double Noks { get; set; }
        public List<ErrorArchivo> Errores { get; set; }
    }

    public class ErrorArchivo
    {
        public string Archivo { get; set; }
        public string Error { get; set; }
    }
}
