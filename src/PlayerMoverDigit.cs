using UnityEngine;

/// <summary>
/// Touch control of a ship. Relative: the ship moves by the finger's travel since the press.
/// Absolute: the ship goes under the finger. Positions are clamped to the board (0..1). Each move
/// is reported through BoardEvent. The first fresh touch after a ship death brings the new ship in:
/// it clears Player.newShip and resumes the game clock.
/// </summary>
public class PlayerMoverDigit : MonoBehaviour {

    public enum Mode { Relative, Absolute }

    /// <summary>Keep following a finger that was already down when this ship took over.</summary>
    public bool continuedigit;

    Player player_;
    Player player {
        get {
            if (player_ == null) player_ = GetComponentInParent<Player>();
            return player_;
        }
    }

    bool pressed;
    bool wasDown;
    bool swapped;
    Vector3 clickPos;
    Vector2 start01;

    /// <summary>
    /// Starts a drag from screenPos with the ship where it is. resume (the countdown's go) also
    /// resumes a paused new ship, as any touch of a new ship does.
    /// </summary>
    public void InitClickPos(Vector3 screenPos, bool resume = false) {
        if ((resume || Player.newShip) && Player.Current == player) {
            Player.newShip = false;
            PapierAMusique.Paused = false;
        }
        clickPos = screenPos;
        start01 = player.center01;
        pressed = true;
    }

    /// <summary>Takes over the previous ship's drag; continuedigit decides whether it goes on.</summary>
    public void SwapFrom(PlayerMoverDigit previous) {
        pressed = previous.pressed;
        wasDown = previous.wasDown;
        clickPos = previous.clickPos;
        start01 = previous.start01;
        previous.pressed = false;
        swapped = true;
    }

    bool canMove {
        get {
            TimerBeforeStart tbs = Menu.I.timerBeforeStart;
            return !Player.newShip && !PapierAMusique.truePause && !ConfigIngame.levelEnded && (tbs.canPlay || tbs.inAnim);
        }
    }

    void Update() {
        if (swapped) {
            swapped = false;
            if (!continuedigit) pressed = false;
        }
        bool down = Input.GetMouseButton(0);
        if (down && !wasDown && (canMove || (Player.newShip && !PapierAMusique.truePause)))
            InitClickPos(Input.mousePosition);
        else if (down && pressed && canMove)
            Drag(Input.mousePosition);
        if (!down) pressed = false;
        wasDown = down;
    }

    void Drag(Vector3 screenPos) {
        RectTransform board = (RectTransform)ConfigIngame.I.transform;
        Rect r = board.rect;
        Vector3 min = board.TransformPoint(r.min);
        Vector3 max = board.TransformPoint(r.max);
        Vector2 size = new Vector2(max.x - min.x, max.y - min.y);
        Vector2 p;
        if (Data.I.pref_movingMode.val == Mode.Absolute)
            p = new Vector2((screenPos.x - min.x) / size.x, (screenPos.y - min.y) / size.y);
        else
            p = start01 + new Vector2((screenPos.x - clickPos.x) / size.x, (screenPos.y - clickPos.y) / size.y);
        p = new Vector2(Mathf.Clamp01(p.x), Mathf.Clamp01(p.y));
        player.transform.localPosition = player.bullets01.toLocalPosition(p);
        if (BoardEvent.I) BoardEvent.I.Move(player.transform.position);
    }
}
