/*
 * Tracks repeated attempts with a doubling sleep between them, capped at MaxSleepTime. Retry
 * counts each attempt and blocks the calling thread, and Reset restores the counter and the sleep
 * for a new run. Setters replace out-of-range limits with defaults.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    using System.Threading;

    public class TrySettings
    {
        /// <summary>
        /// Counts calls to Retry since the last Reset.
        /// </summary>
        private int _numberOfTries;

        internal int _initialSleepTime = 1000;
        internal int _maxSleepTime = 60000;
        internal int _maxNumOfTries = 10;

        /// <summary>
        /// The sleep for the next Retry; it doubles after each sleep.
        /// </summary>
        private int _currentSleepTime = 1000;

        public int InitialSleepTime
        {
            get { return _initialSleepTime; }
            set
            {
                if (_initialSleepTime != value)
                {
                    _initialSleepTime = value;

                    // Only when input below 100 is replaced is the current sleep also updated. A
                    // valid new value takes effect for sleeping only after Reset.
                    if (_initialSleepTime < 100)
                    {
                        _initialSleepTime = 1000;
                        _currentSleepTime = _initialSleepTime;
                    }
                }
            }
        }

        public int MaxSleepTime
        {
            get { return _maxSleepTime; }
            set
            {
                if (_maxSleepTime != value)
                {
                    _maxSleepTime = value;

                    // Input below 100 becomes 60000.
                    if (_maxSleepTime < 100)
                        _maxSleepTime = 60000;
                }
            }
        }

        public int MaxNumOfTries
        {
            get { return _maxNumOfTries; }
            set
            {
                if (_maxNumOfTries != value)
                {
                    _maxNumOfTries = value;

                    if (_maxNumOfTries < 1)
                        _maxNumOfTries = 10;
                }
            }
        }

        /// <summary>
        /// With the defaults of 1000 initial, 60000 maximum and 10 tries, calls 1 to 9 sleep 1000,
        /// 2000, 4000, 8000, 16000, 32000, 60000, 60000 and 60000 and return true. The tenth call,
        /// and every call after it, returns false without sleeping.
        /// </summary>
        public bool Retry()
        {
            _numberOfTries++;

            if (_numberOfTries < _maxNumOfTries)
            {
                Thread.Sleep(_currentSleepTime);

                _currentSleepTime *= 2;

                if (_currentSleepTime > MaxSleepTime)
                    _currentSleepTime = MaxSleepTime;
            
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reset all internal variables to default values.
        /// </summary>
        public void Reset()
        {
            // Needed before each new run, or Retry keeps the old count and the grown sleep time.
            _currentSleepTime = _initialSleepTime;
            _numberOfTries = 0;
        }
    }
}
