using System;

/// <summary>
/// A value that can be read and watched. Global on purpose: it takes precedence over
/// System.IObservable in files that use System.
/// </summary>
public interface IObservable<T> {
    T Get();
    void addObserver(Action<T> observer);
}
