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
    for (int index = this.startingPos; index < this.startingPos + this.Count; ++index) {
      if (this.array[index] != null && this.array[index].Equals(item))
        return true;
    }
    return false;
  }

  public void Enqueue(T item) {
    // When the tail reaches the array end, the items move to the front if slots are free there,
    // else the array grows. For example, length 4, start 3, count 1 keeps length 4 with the item
    // moved to index 0.
    if (this.startingPos + this.Count >= this.array.Length) {
      if (this.Count < this.array.Length) {
        Array.Copy(this.array, this.startingPos, this.array, 0, this.Count);
        Array.Clear(this.array, this.Count, this.startingPos);
        this.startingPos = 0;
      } else
        this.Grow();
    }
    this.array[this.startingPos + this.Count++] = item;
  }

  public T Dequeue() {
    if (this.Count == 0)
      throw new InvalidOperationException();
    T item = this.array[this.startingPos];
    this.array[this.startingPos++] = default(T);
    --this.Count;
    return item;
  }

  private void Grow() {
    T[] oldArray = this.array;
    this.array = new T[this.array.Length * 2];
    Array.Copy(oldArray, this.startingPos, this.array, 0, this.Count);
    this.startingPos = 0;
  }

  private void Shrink() {
    T[] oldArray = this.array;
    this.array = new T[this.array.Length / 2];
    Array.Copy(oldArray, this.startingPos, this.array, 0, this.Count);
    this.startingPos = 0;
  }
}
