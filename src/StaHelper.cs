using System;
using System.Threading;

namespace RenroVik {
    abstract class StaHelper {

        private readonly ManualResetEvent _complete;

        protected abstract void Work();

        public void Go() {
            Thread t = new Thread(new ThreadStart(DoWork));
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public bool DontRetryWorkOnFailed {
            get {
                return _dontRetryWorkOnFailed;
            }
            set {
                _dontRetryWorkOnFailed = value;
            }
        }

        private bool _dontRetryWorkOnFailed;

        /// <summary>
        /// The event is reset before the first attempt and always set in finally, even when the
        /// retry fails or no retry is made.
        /// </summary>
        private void DoWork() {
            try {
                try {
                    _complete.Reset();
                    Work();
                } catch (Exception) {
                    // With retries disabled, the failed work ends here, as a failed retry does.
                    if (this.DontRetryWorkOnFailed) {
                        return;
                    }
                    // If work fails, try one more time after delay
                    try {
                        // A single retry after one second; a failure on the retry is swallowed.
                        Thread.Sleep(1 * 1000);
                        Work();
                    } catch {
                    }
                }
            } finally {
                _complete.Set();
            }
        }

        protected StaHelper() {
            _complete = new ManualResetEvent(false);
        }

    }

}
