/// <summary>
/// An inspector picker whose f is the picked value, or null when none is picked.
/// </summary>
public interface IScriptField<T> {
    T f { get; }
}
