using System.Collections;

namespace MideRel.Coroutines.Yields.ConcereteYields
{
    /// <summary>
    /// Yielded from a coroutine, waits exactly one frame: as a nested routine it yields once and ends.
    /// </summary>
    public class WaitForFrame : IEnumerator
    {
        private bool _waited;

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            if (_waited)
            {
                return false;
            }
            _waited = true;
            return true;
        }

        public void Reset()
        {
            _waited = false;
        }
    }
}
