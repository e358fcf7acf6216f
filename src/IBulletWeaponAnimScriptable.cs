/// <summary>
/// A weapon step that only switches the bullet's animation.
/// </summary>
public interface IBulletWeaponAnimScriptable : IBulletWeaponScriptableROOT
{
    int animationIndex { get; }
    void Anim(Bullets.BulletData bbd, PapierAMusique papierAMusique);
}
