// Stand-in for the application platform: using-blocks over the read, upgradeable read and write locks.
using System;
using System.Threading;

namespace Valnonex.Common.Extensions
{
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable Read(this ReaderWriterLockSlim locker)
        {
            locker.EnterReadLock();
            return new Releaser(locker.ExitReadLock);
        }

        public static IDisposable UpgradeableRead(this ReaderWriterLockSlim locker)
        {
            locker.EnterUpgradeableReadLock();
            return new Releaser(locker.ExitUpgradeableReadLock);
        }

        public static IDisposable Write(this ReaderWriterLockSlim locker)
        {
            locker.EnterWriteLock();
            return new Releaser(locker.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private Action _release;

            public Releaser(Action release) => _release = release;

            public void Dispose()
            {
                _release?.Invoke();
                _release = null;
            }
        }
    }
}
