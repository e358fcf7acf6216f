/*
 * Lets a counter point at any of several int sources. Reading and watching use the first source
 * set, in field order, and indice1 to indice3 select the element in array sources.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SelectIntObservable {
    public ScriptFieldPlayerPreference pp_int;
    public ScriptFieldIntObservable pp_intObs;
    public ScriptFieldPlayerPreferenceTransaction pp_tr;
    public ScriptFieldPlayerPreferenceArrayInt pp_arrayInt;
    public ScriptFieldPlayerPreferenceArray2DInt pp_array2DInt;
    public ScriptFieldPlayerPreferenceArray3DInt pp_array3DInt;
    /// <summary>
    /// Element positions inside the array sources; higher indices are ignored by lower-dimension
    /// arrays.
    /// </summary>
    public int indice1;
    public int indice2;
    public int indice3;

    /// <summary>
    /// Checks the sources in field order and returns 0 when none is set.
    /// </summary>
    public int value {
        get {
            if (pp_int.f != null) {
                return pp_int.f.val;
            } else if (pp_intObs.f != null) {
                return pp_intObs.f.Get();
            } else if (pp_tr.f != null) {
                return pp_tr.f.val;
            } else if (pp_arrayInt.f != null) {
                return pp_arrayInt.f[indice1];
            } else if (pp_array2DInt.f != null) {
                return pp_array2DInt.f[indice1, indice2];
            } else if (pp_array3DInt.f != null) {
                return pp_array3DInt.f[indice1, indice2, indice3];
            }
            return 0;
        }
        // Writes to every source that is set, not just the first; a set observable source throws
        // after the others have been written.
        set {
            if (pp_int.f != null) {
                pp_int.f.val = value;
            }
            if (pp_tr.f != null) {
                pp_tr.f.val = value;
            }
            if (pp_arrayInt.f != null) {
                pp_arrayInt.f[indice1] = value;
            }
            if (pp_array2DInt.f != null) {
                pp_array2DInt.f[indice1, indice2] = value;
            }
            if (pp_array3DInt.f != null) {
                pp_array3DInt.f[indice1, indice2, indice3] = value;
            }
            if (pp_intObs.f != null) {
                throw new System.NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Subscribes to the same source the getter reads. Array callbacks fire only for the chosen
    /// element and pass its new value, so a change at index 2 is ignored when indice1 is 1.
    /// </summary>
    public void AddOnChange(Action<int> act) {
        if (pp_int.f != null) {
            pp_int.f.onchange += act;
        } else if (pp_intObs.f != null) {
            pp_intObs.f.addObserver(act);
        } else if (pp_tr.f != null) {
            pp_tr.f.onchange += act;
        } else if (pp_arrayInt.f != null) {
            pp_arrayInt.f.onchange += (arg1, arg2) => {
                if (arg1 == indice1) {
                    act.Invoke(arg2);
                }
            };
        } else if (pp_array2DInt.f != null) {
            pp_array2DInt.f.onchange += (arg1, arg2, arg3) => {
                if (arg1 == indice1 && arg2 == indice2) {
                    act.Invoke(arg3);
                }
            };
        } else if (pp_array3DInt.f != null) {
            pp_array3DInt.f.onchange += (arg1, arg2, arg3, arg4) => {
                if (arg1 == indice1 && arg2 == indice2 && arg3 == indice3) {
                    act.Invoke(arg4);
                }
            };
        }
    }
}
