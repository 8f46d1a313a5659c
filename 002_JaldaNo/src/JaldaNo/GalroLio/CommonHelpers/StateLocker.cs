namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// A flag shared between threads: set while an operation runs.
    /// </summary>
    public class StateLocker
    {
        private volatile bool _isSet;

        public StateLocker(bool isSet)
        {
            _isSet = isSet;
        }

        public bool IsSet => _isSet;

        public void Set() => _isSet = true;

        public void Reset() => _isSet = false;
    }
}
