using System.Drawing;

namespace RenroVik
{
    /// <summary>
    /// The program that opens a file, as found by Utils.GetProgramInfo.
    /// </summary>
    public class ProgramInfo
    {
        public string Name { get; set; }

        public Icon Icon { get; set; }
    }
}
