/*
 * Sets a value through a getter and setter pair and puts the earlier value back when disposed, for
 * use in using blocks.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities
{
    public struct PushValue<T> : IDisposable
    {
        private Action<T> setValue;
        private T oldValue;
        public PushValue(T value, Func<T> getValue, Action<T> setValue)
        {
            if (getValue == null)
                throw new ArgumentNullException();
            if (setValue == null)
                throw new ArgumentNullException();
            this.setValue = setValue;
            // The old value is captured before the new one is applied, so Dispose restores the
            // state from before construction.
            this.oldValue = getValue();
            setValue(value);
        }

        public void Dispose()
        {
            Action<T> action = this.setValue;
            // A default struct has no setter, so disposing it does nothing.
            if (action == null)
                return;
            action(this.oldValue);
        }
    }
}
