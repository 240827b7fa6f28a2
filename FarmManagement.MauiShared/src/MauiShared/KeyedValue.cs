/*
 * A mutable pair binding a key to a value; both can be changed after construction.
 */
namespace FarmManagement.MauiShared
{
    public class KeyedValue<K,T>
    {
        public K Key { get; set; }
        public T Value { get; set; }

        public KeyedValue(K key, T value)
        {
            Key = key;
            Value = value;
        }
    }
}
