/*
 * Moves a rect along an ellipse of radii _size using Unity time, and can switch a canvas's sorting
 * order so the rect appears in front for half the orbit.
 */
using UnityEngine;

public class RotateAroundPoint : MonoBehaviour 
{
    [SerializeField]
    private RectTransform _rectTransform;

    [SerializeField]
    private Vector2 _speed;
    [SerializeField]
    private Vector2 _dephasage;
    [SerializeField]
    private Vector2 _size = Vector2.one;
    [Space]
    [SerializeField]
    private Canvas _overrideCanvas;
    [SerializeField]
    private bool _visibleAtTop;
    [SerializeField]
    private int _orderBehind = -10;
    [SerializeField]
    private int _orderFront = 10;

    void Update()
    {
        var d = _size;
        var x =  Mathf.Cos(Time.time * _speed.x + _dephasage.x);
        d.x *= x;
        var y =  Mathf.Sin(Time.time * _speed.y + _dephasage.y);
        d.y *= y;
        if(_overrideCanvas != null)
        {
            // Front order applies when y is positive with _visibleAtTop, or negative without it.
            // Otherwise the behind order applies.
            _overrideCanvas.sortingOrder = (((_visibleAtTop && y > 0) || (!_visibleAtTop && y < 0))?_orderFront:_orderBehind);
        }
        _rectTransform.anchoredPosition = d;
    }
}
