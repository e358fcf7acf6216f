/*
 * Keeps reusable objects on a stack, creating them with the given constructor. An empty pool grows
 * by expandSize items before a Get. Optional callbacks run on each Get and Release.
 */
using System;
using System.Collections.Generic;
public class StackPool<T> where T : class
{
    private Func<T> _constructor;
    private Stack<T> _availables;
    private int _expandSize;

    private Action<T> _onGet;
    private Action<T> _onRelease;

    public StackPool(Func<T> constructor, int capacity = 10, int expandSize = 5, bool constructAtStart = true)
    {
        _constructor = constructor;
        _expandSize = expandSize;
        _availables = new Stack<T>(capacity);
        if (constructAtStart)
        {
            // With constructAtStart false, nothing is built until the first Get, which then
            // creates expandSize items.
            Expand(capacity);
        }
    }

    public void SetActions(Action<T> onGet, Action<T> onRelease)
    {
        _onGet = onGet;
        _onRelease = onRelease;
    }
    public T Get()
    {
        if (_availables.Count == 0)
        {
            // If expandSize is 0, Pop on the still-empty stack throws InvalidOperationException.
            Expand(_expandSize);
        }
        var t = _availables.Pop();
        if (_onGet != null)
            _onGet(t);
        return t;
    }
    public void Release(T t)
    {
        if (_onRelease != null)
            _onRelease(t);
        // Pushes the item with no duplicate check, so an item released twice is handed out twice.
        _availables.Push(t);
    }
    private void Expand(int size)
    {
        for (int i = 0; i < size; ++i)
        {
            _availables.Push(_constructor());
        }
    }
}
