using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A radio group bound to an enum pref: the i-th child Button stands for the i-th enum value.
/// A click stores that value; the button of the current value is shown non-interactable.
/// </summary>
public class RadioPlayerPrefEnum<TEnum, TPref, TField> : MonoBehaviour
    where TPref : PlayerPreferenceValue<TEnum>
    where TField : IScriptField<TPref> {
    public TField field;
    Button[] buttons;

    void Awake() {
        buttons = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++) {
            TEnum v = Value(i);
            buttons[i].onClick.AddListener(() => field.f.val = v);
        }
    }

    void OnEnable() {
        field.f.onchange += Show;
        Show(field.f.val);
    }

    void OnDisable() {
        field.f.onchange -= Show;
    }

    void Show(TEnum current) {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = !Value(i).Equals(current);
    }

    static TEnum Value(int i) {
        return (TEnum)Enum.GetValues(typeof(TEnum)).GetValue(i);
    }
}
