/*
 * Spins the object around Z at _speed degrees per second, on the game clock or Unity time.
 */
using UnityEngine;

public class RotateAnim : MonoBehaviour
{

    [SerializeField]
    private float _speed;
    [SerializeField]
    private bool _usePapierAMusique = true;

    void Update()
    {
        var t = _usePapierAMusique ? PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime : Time.deltaTime;
        var d = _speed * t;
        transform.Rotate(new Vector3(0, 0, d));
    }
}
