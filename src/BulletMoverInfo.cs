/// <summary>
/// What a hit did to a bullet.
/// </summary>
public static class BulletMoverInfo {
    /// <summary>
    /// As a request: Hit deals damage, Destroyed removes the bullet whatever its life. As a result:
    /// Hit means damaged and still alive, Destroyed means killed or removed, Ignored means the hit did
    /// not count (the bullet was already dead).
    /// </summary>
    public enum HitStatus { Hit, Destroyed, Ignored }

    /// <summary>Whether the hit touched the bullet.</summary>
    public static bool satouch(HitStatus status) {
        return status != HitStatus.Ignored;
    }
}
