using System;

/// <summary>
/// Items sit at startingPos through startingPos+Count-1. Dequeued slots are reset to default so the
/// array drops its references.
/// </summary>
public class NoAllocQueue<T> {
  private T[] array;
  private int startingPos;

  public NoAllocQueue() {
    this.array = new T[4];
  }

  public int Count { get; private set; }

  public bool Contains(T item) {
    // A null item always reports false.
    if (item == null)
      return false;
    for (int index = 0; index < this.array.Length; ++index) {
      if ((object) this.array[index] != null && this.array[index].Equals((object) item))
        return true;
    }
    return false;
  }

  public void Enqueue(T item) {
    // Grows whenever the tail reaches the array end, even with free slots at the front. For
    // example, length 4, start 3, count 1 becomes length 8 with the item moved to index 0.
    if (this.startingPos + this.Count >= this.array.Length)
      this.Grow();
    this.array[this.startingPos + this.Count++] = item;
  }

  public T Dequeue() {
    if (this.Count == 0)
      throw new InvalidOperationException();
    T obj = this.array[this.startingPos];
    this.array[this.startingPos++] = default(T);
    --this.Count;
    return obj;
  }

  private void Grow() {
    T[] objArray = this.array;
    this.array = new T[this.array.Length * 2];
    Array.Copy((Array) objArray, this.startingPos, (Array) this.array, 0, this.Count);
    this.startingPos = 0;
  }

  private void Shrink() {
    T[] objArray = this.array;
    this.array = new T[this.array.Length / 2];
    Array.Copy((Array) objArray, this.startingPos, (Array) this.array, 0, this.Count);
    this.startingPos = 0;
  }
}
