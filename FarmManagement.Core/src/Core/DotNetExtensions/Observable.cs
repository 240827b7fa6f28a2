/*
 * Wraps one value so that every assignment, even of an equal value, first raises the inherited
 * property notification for Value and then the Changed event. Set and direct assignment behave the
 * same.
 */
using System;

namespace FarmManagement.Core.DotNetExtensions
{
    public class Observable<T> : PropertyChangedViewModel
    {
        public event EventHandler Changed;

        private T v;
        public T Value
        {
            get
            {
                return v;
            }
            set
            {
                v = value;
                OnPropertyChanged(nameof(Value));
                TriggerChange();
            }
        }

        private void TriggerChange()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            // A null value gives an empty string.
            if (Value is not null)
            {
                return Value.ToString();
            }

            return string.Empty;
        }

        public void Set(T item)
        {
            Value = item;
        }

        /// <summary>
        /// A null wrapper converts to default(T) and does not throw.
        /// </summary>
        public static implicit operator T(Observable<T> item)
        {
            return item is null ? default : item.Value;
        }
    }
}
