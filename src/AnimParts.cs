/*
 * Drives a set of UI images through a timed sequence: an apparition, then optional idle steps that
 * can loop, then a disappearance on request. StartAnim resets the state and starts the apparition.
 * Each frame, Update calls Actualize, which picks the current AnimInfo and lets Anim push its
 * progress onto every Target. When a step finishes, the next step starts from the values the
 * previous step was heading to. The sequence index, the ending flag and the two callbacks are
 * shared state read by GetCurrent and GetNext.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimParts : MonoBehaviour
{
    private RectTransform _rect;

    /// <summary>
    /// Side length, in UI units, that StartAnim gives each target's rect before the first frame is
    /// applied.
    /// </summary>
    [SerializeField]
    [HeaderAttribute("Infos")]
    private float _size = 150;
    [SerializeField]
    private Target[] _targets = new Target[0];
    [Space]


    [HeaderAttribute("Anims")]
    [SerializeField]
    private Vector2 _startSize;
    [SerializeField]
    private float _startAlpha;
    [SerializeField]
    private float _startAngle;
    [SerializeField]
    private AnimInfo _apparition;
    [SerializeField]
    private bool _loop;
    [SerializeField]
    private AnimInfo[] _idle;
    [SerializeField]
    private AnimInfo _disapear;

    /// <summary>
    /// Sequence position: -1 is the apparition, 0 and up index _idle, and past the end (without
    /// looping) means nothing is playing.
    /// </summary>
    private int _animIndex;
    private bool _ending;
    private float _scale = 1;
    private float _apparitionSpeed;

    private Action _onEndApparition;
    private Action _onEnd;

    /// <summary>
    /// The apparition speed multiplier applies only while the apparition plays; idle steps and the
    /// disappearance run at speed 1.
    /// </summary>
    private float speed
    {
        get
        {
            return (_animIndex == -1 && !_ending) ? _apparitionSpeed : 1;
        }
    }

    public float apparitionDuration
    {
        get
        {
            return _apparition.duration;
        }
    }

    public RectTransform rect
    {
        get
        {
            if(!_rect)
            {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }

    public void SetColor(Color c)
    {
        for(int i = 0; i < _targets.Length; ++i)
        {
            _targets[i].Image.color = c;
        }
    }
    public void SetColor(Color c, int index)
    {
        _targets[index].Image.color = c;
    }
    public void SetActiveTarget (bool active)
    {
        for(int i = 0; i < _targets.Length; ++i)
        {
            _targets[i].Image.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// scale multiplies only the animated size. apparitionSpeed stretches the apparition's clock,
    /// so 2 plays a 1 s apparition in 0.5 s.
    /// </summary>
    public void StartAnim(Action onEndApparition = null, float scale = 1f, float apparitionSpeed = 1)
    {
        _scale = scale;
        _apparitionSpeed = apparitionSpeed;
        _ending = false;
        gameObject.SetActive(true);
        _onEndApparition = onEndApparition;
        for (int i = 0; i < _targets.Length; ++i)
        {
            _targets[i].Rect.sizeDelta = Vector2.one * _size;
        }
        _animIndex = -1;
        float time = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
        _apparition.Start(time, _startSize, _startAlpha, _startAngle);
        // Applied at once so the object shows its start values on this frame instead of the
        // previous sequence's last pose.
        Actualize();
    }

    public void Stop(Action onEnd = null)
    {
        _onEnd = onEnd;
        float time = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
        AnimInfo current = GetCurrent();
        // A sequence already played out (past its last idle, not looping) is hidden: it only calls
        // back.
        if (current == null)
        {
            if (onEnd != null)
                onEnd();
            return;
        }
        // The disappearance starts from the current step's target values, not from the partly
        // played pose.
        _disapear.Start(time, current);
        _ending = true;
    }
    // Update is called once per frame
    void Update()
    {
        Actualize();
    }

    void Actualize()
    {
        float time = PapierAMusique.I(PapierAMusique.Mode.Normal).time;
        AnimInfo info = GetCurrent();
        if (info != null)
        {
            Anim(info, time);
        }
    }

    void Anim(AnimInfo anim, float t)
    {
        bool finished;
        // For example, with duration 2, speed 0.5 and 2 s elapsed, totalTime is 1 and progress01
        // is 0.5.
        var progress = anim.GetProgress(t, out finished, _scale, speed);
        for (int i = 0; i < _targets.Length; ++i)
        {
            _targets[i].Set(progress);
        }
        if (finished)
        {
            // A finished disappearance hides the object and then fires the Stop callback.
            if (_ending)
            {
                gameObject.SetActive(false);
                if(_onEnd != null)
                {
                    _onEnd();
                }
            }
            else
            {
                var next = GetNext();
                // Chaining from the finished anim keeps the values continuous from one step to the
                // next.
                if (next != null)
                    next.Start(t, anim);
                else
                {
                    // No next step, such as after the last idle without looping, or with an empty
                    // idle list, so the object is hidden and no callback runs.
                    gameObject.SetActive(false);
                }
            }
        }
    }

    AnimInfo GetCurrent()
    {
        if (_ending)
        {
            return _disapear;
        }
        if (_animIndex < 0)
            return _apparition;
        else if (_animIndex >= _idle.Length)
            return null;
        else
            return _idle[_animIndex];
    }
    /// <summary>
    /// The apparition-end callback runs only when leaving index -1, before the index moves to the
    /// first idle step.
    /// </summary>
    AnimInfo GetNext()
    {
        if(_animIndex < 0)
        {
            if (_onEndApparition != null)
                _onEndApparition();
        }
        _animIndex++;
        // Looping wraps the index to the first idle step. With an empty _idle, GetCurrent still
        // returns null.
        if(_loop && _animIndex >= _idle.Length)
        {
            _animIndex = 0;
        }
        return GetCurrent();
    }

    public struct AnimProgress
    {
        public Vector2 size;
        public float alpha;
        public float angle;

        public AnimProgress(Vector2 size, float alpha, float angle)
        {
            this.size = size;
            this.alpha = alpha;
            this.angle = angle;
        }
    }
    [Serializable]
    public class AnimInfo
    {
        public float duration;
        [SerializeField]
        private Vector2 targetSize;
        [SerializeField]
        private AnimationCurve _apparitionXCurve01;
        [SerializeField]
        private AnimationCurve _apparitionYCurve01;
        [SerializeField]
        private float targetAlpha;
        [SerializeField]
        private AnimationCurve _apparitionAlphaCurve01;
        [SerializeField]
        private float _targetAngle;
        [SerializeField]
        private AnimationCurve _rotation01;

        private Vector2 _startSize;
        private float _startAlpha;
        private float _startTime;
        private float _startAngle;

        public void Start(float startTime, AnimInfo anim)
        {
            _startTime = startTime;
            var p = anim.GetEnding();
            _startSize = p.size;
            _startAlpha = p.alpha;
            _startAngle = p.angle;
        }
        public void Start(float startTime, Vector2 startSize, float startAlpha, float startAngle)
        {
            _startTime = startTime;
            _startSize = startSize;
            _startAlpha = startAlpha;
            _startAngle = startAngle;
        }

        public AnimProgress GetProgress(float currentTime, out bool finished, float scale, float speed)
        {
            AnimProgress res = new AnimProgress();

            // Elapsed time is scaled by speed before it is normalised by duration.
            float totalTime = (currentTime - _startTime) * speed;
            float progress01 = totalTime / duration;

            // Only values strictly above 1 count as finished, so an exact 1 is shown once and
            // completion is reported on a later frame.
            if (progress01 > 1f)
            {
                progress01 = 1f;
                finished = true;
            }
            else
            {
                finished = false;
            }

            float pX = _apparitionXCurve01.Evaluate(progress01);
            // The curve output is the lerp factor, and LerpUnclamped lets a curve overshoot, such
            // as 1.2 going past targetSize.
            float x = Mathf.LerpUnclamped(_startSize.x, targetSize.x, pX);
            res.size.x = x * scale;

            float pY = _apparitionYCurve01.Evaluate(progress01);
            float y = Mathf.LerpUnclamped(_startSize.y, targetSize.y, pY);
            res.size.y = y * scale;

            float pA = _apparitionAlphaCurve01.Evaluate(progress01);
            float alpha = Mathf.LerpUnclamped(_startAlpha, targetAlpha, pA);
            res.alpha = alpha;

            float pAngle = _rotation01.Evaluate(progress01);
            // LerpAngle turns along the shortest way round, so 350 to 10 degrees goes through 0
            // rather than back through 180.
            float angle = Mathf.LerpAngle(_startAngle, _targetAngle, pAngle);
            res.angle = angle;

            return res;
        }

        /// <summary>
        /// Returns the lerp at factor 1, meaning the targets, whatever the curves give at 1. The
        /// next step starts from these values.
        /// </summary>
        AnimProgress GetEnding()
        {
            float x = Mathf.LerpUnclamped(_startSize.x, targetSize.x, 1);
            float y = Mathf.LerpUnclamped(_startSize.y, targetSize.y, 1);
            float alpha = Mathf.LerpUnclamped(_startAlpha, targetAlpha, 1);
            float angle = Mathf.LerpAngle(_startAngle, _targetAngle, 1);
            return new AnimProgress(new Vector2(x, y), alpha, angle);
        }
    }

    [Serializable]
    public class Target
    {
        public RectTransform Rect;
        public Image Image;
        /// <summary>
        /// Multiplies the animated angle for this target only, so -1 turns it the opposite way.
        /// </summary>
        public float Rotate = 1f;

        public void Set(AnimProgress progress)
        {
            SetSize(progress.size);
            SetAlpha(progress.alpha);
            SetRotation(progress.angle);
        }
        public void SetSize(Vector2 size)
        {
            Rect.sizeDelta = size;
        }
        public void SetAlpha(float alpha)
        {
            // Keeps the color's RGB, which SetColor may have set, and replaces only its alpha.
            var c = Image.color;
            c.a = alpha;
            Image.color = c;
        }
        public void SetRotation(float angle)
        {
            Rect.rotation = Quaternion.Euler(0, 0, Rotate * angle);
        }
    }
}
