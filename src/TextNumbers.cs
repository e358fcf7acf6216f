using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number shown in the Text on the same object.
/// </summary>
public class TextNumbers : MonoBehaviour {
    Text txt_;
    long number_;

    public long Number {
        get { return number_; }
        set {
            number_ = value;
            if (txt_ == null) txt_ = GetComponent<Text>();
            txt_.text = value.ToString();
        }
    }
}
