using System.Reflection;

/// <summary>
/// Resolves the member names that ScriptField pickers store.
/// </summary>
public static class ScriptField {
    /// <summary>
    /// The field or property named member on Data.I, else on QuestsRecompenses.I, as a T; null
    /// when member is empty.
    /// </summary>
    public static T Find<T>(string member) where T : class {
        if (string.IsNullOrEmpty(member))
            return null;
        return (Get(Data.I, member) ?? Get(QuestsRecompenses.I, member)) as T;
    }

    static object Get(object target, string member) {
        FieldInfo fi = target.GetType().GetField(member);
        if (fi != null)
            return fi.GetValue(target);
        PropertyInfo pi = target.GetType().GetProperty(member);
        return pi != null ? pi.GetValue(target, null) : null;
    }
}
