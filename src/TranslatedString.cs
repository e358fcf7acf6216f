using System;

/// <summary>
/// A text given by its TextManager key.
/// </summary>
[Serializable]
public class TranslatedString {
    public string key;

    public string str {
        get { return TextManager.translate[key]; }
    }
}
