/*
 * Tries to acquire a mutex without blocking.
 */
using talnerex.LicenseManager.BizLogic;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    public static class ThreadingHelper
    {
        public static bool TryEnterMutex(System.Threading.Mutex mutex)
        {
            try
            {
                return mutex.WaitOne(0, false);
            }
            catch (System.Threading.AbandonedMutexException e)
            {
                // When WaitOne throws this exception, the abandoned mutex is still acquired by
                // this thread, so it counts as entered.
                return true;
            }
        }
    }
}
