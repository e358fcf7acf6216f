/// <summary>
/// An enemy: sprite, life and score, its weapons, its parts, and what it leaves when destroyed.
/// </summary>
public interface IEnnemyParam : ArmedI<IWeapon>, IMarkEnnemy
{
    bool count_killed { get; }
    EnnemyParam.EnnemyType ennemyType { get; }
    int sprite { get; }
    int life { get; }
    float ragIncrement { get; }
    int scoreIncrement { get; }
    int keepAlive { get; }
    RefAudioClip explosionAudio { get; }
    int explosionDecoupe { get; }
    IBulletWeaponScriptable ShootOnDestroy { get; }
    int ShootOnDestroy_indexBullet { get; }
    IEnnemyWave sub_ennemy { get; }
    int partLength { get; }
    [System.Obsolete("Enemy parts: read with partLength when spawning.")]
    ISubPart part(int i);
    void Preload();
}
