using System.Diagnostics;

namespace ObtaRa
{
    /// <summary>
    /// Debug trace; written only in debug builds.
    /// </summary>
    public class CDebugPrint
    {
        public void print(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
