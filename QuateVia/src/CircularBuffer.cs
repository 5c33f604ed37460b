/// <summary>
/// A queue of fixed capacity: when full, Enqueue drops the oldest item. Index 0 is the oldest.
/// </summary>
public class CircularBuffer<T>
{
    public readonly int capacity;
    readonly T[] items;
    int start;

    public int Count { get; private set; }

    public CircularBuffer(int capacity)
    {
        this.capacity = capacity;
        items = new T[capacity];
    }

    public void Enqueue(T item)
    {
        if (Count < capacity)
        {
            items[(start + Count++) % capacity] = item;
        }
        else
        {
            items[start] = item;
            start = (start + 1) % capacity;
        }
    }

    public T this[int index]
    {
        get { return items[(start + index) % capacity]; }
    }
}
