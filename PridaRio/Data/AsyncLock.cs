/*
 * Serializes async callers through a one-slot semaphore: await LockAsync, then dispose the
 * returned object to free the slot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PridaRio.Data
{
    public class AsyncLock : IDisposable
    {
        public async Task<AsyncLock> LockAsync()
        {
            await _semaphoreSlim.WaitAsync();
            return this;
        }

        public void Dispose()
        {
            // Releases unconditionally, so each Dispose must pair with one completed LockAsync.
            _semaphoreSlim.Release();
        }

        readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
    }
}
