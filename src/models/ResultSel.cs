/*
 * Counts of red and green traffic-light rows, filled by the Sel reader.
 */
namespace TorneLor.models
{
    public class ResultSel
    {
        public int Rojos { get; set; }
        public int Verdes { get; set; }
    }
}
