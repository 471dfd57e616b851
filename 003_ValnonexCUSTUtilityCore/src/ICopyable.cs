using System.Runtime.InteropServices;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Binary copy with new instance
    /// </summary>
    [ComVisible(true)]
    public interface ICopyable<T>
    {
        /// <summary>
        /// Copy
        /// </summary>
        T Copy();
    }
}
