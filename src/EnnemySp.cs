/*
 * Loads a level from a text asset resource, splits it into parallel sequences that each get a
 * LevelProgress cursor, and spawns enemy waves on every tick callback of the mover's
 * papierAMusique. LoadLevel shows the Preload object and clears Level. Its asynchronous callback
 * parses the bytes, builds a mask of the enemy kinds used, preloads resources and initialises the
 * handled bullet pools with that mask. It then hides Preload through a 0.01 s Invoke and raises
 * OnLevelLoaded. OnTick advances every sequence until all have ended and no configured enemy
 * bullets remain, then counts down delay seconds before setting ConfigIngame.levelEnded.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;



public class EnnemySp : MonoBehaviour {

    public BulletEnnemyMover ennemysMover;
    public BulletLife ennemys;
    public BulletKeeper keeper;
    public BonusSpawner BonusesSpawner;

    public BulletMoverParts ennemysMoverPart;
    public BulletLife ennemysPart;

    public BonusSpawner BonusesSpawnerPart;

    public BulletShooter bulletShooterPart;
    public BulletMoverDirection ennemysBullets;
    private bool _endingTimeSet;
    private float _endingTime;

    public ILevel Level;

    List<LevelProgress> levelProgresses;
    /// <summary>
    /// Each entry gets InitBullets with the active-enemy mask once a level is loaded, which is why
    /// the header asks for autoInit off.
    /// </summary>
    [SerializeField]
    [Header("Handled Bullets need to have \"autoInit=False\"")]
    Bullets[] _handledEnnemies;



    [PreselectPan]
    public GameObject Preload;
    #region preload level


    /// <summary>
    /// Starts as an empty lambda, so the invocation in LoadLevel works with no subscribers.
    /// </summary>
    public event Action OnLevelLoaded = () => {

    };

    void OnDestroy() {
        this.Level = null;
    }

    void OnEnable() {
        this.ennemysMover.bullets.papierAMusique.tickCallbacks += this.OnTick;
    }

    void OnDisable() {
        // Unsubscribing is skipped when papierAMusique has already been destroyed.
        if (ennemysMover.bullets.papierAMusique) {
            this.ennemysMover.bullets.papierAMusique.tickCallbacks -= this.OnTick;
        }

    }



    /// <summary>
    /// lvl indexes GameLib.I.levels_flat_res. Level stays null until the resource callback runs.
    /// </summary>
    public void LoadLevel(int lvl) {
        Preload.SetActive(true);

        Level = null;
        ResLoader.I.WithRes<TextAsset>(GameLib.I.levels_flat_res[lvl].res, (TextAsset level0) => {
            ILevel l = new EnnemyWaveMultiSeqFlat(new WimpNet.NetStream(level0.bytes, 0, level0.bytes.Length));
            this.Level = l;
            this.levelProgresses = l.ConvertAll<LevelProgress>(x => new LevelProgress(x));


            // Sized by GameLib.I.count_ennemys; every sequence sets the entries for the enemy
            // kinds its waves use, and the full mask must exist before the handled pools'
            // InitBullets reads it.
            bool[] _activeEnnemies = new bool[GameLib.I.count_ennemys];

            levelProgresses.ForEach(x => {
                x.MarkActiveEnnemies(_activeEnnemies);
            });

            levelProgresses.ForEach(x => x.Preload());

            ConfigIngame.I.OnLevelLoaded(l, Data.I.pref_lastDifficulty.val);
            ConfigIngame.I.preload();
            SoundLibrary.instance.Preload();
            foreach (ConfigIngame.BulletSEnnemyConfig config in ConfigIngame.I.all_ennemys_config) {
                config.bl.Preload();
            }

            for (int i = 0; i < this._handledEnnemies.Length; i++) {
                this._handledEnnemies[i].InitBullets(_activeEnnemies);
            }

            GlobalWeapons.I.current.Preload();

            // Invoke finds the method by its string name, so renaming Loaded would leave Preload
            // visible.
            this.Invoke("Loaded", 0.01f);

            this.OnLevelLoaded();
        });
    }

    void Loaded() {
        this.Preload.SetActive(false);
    }
    /// <summary>
    /// Takes the minimum over all sequences, so the slowest sequence decides. Sequences at 0.5 and
    /// 0.8 give 0.5, and an empty list gives the starting 1.
    /// </summary>
    public float progress {
        get {
            float r = 1f;
            for (int i = 0; i < levelProgresses.Count; i++) {
                r = Mathf.Min(r, levelProgresses[i].progress);
            }
            return r;
        }
    }

    #endregion

    /// <summary>
    /// On the first ended tick it stores delay and animates the UI for delay + 0.1. Later ticks
    /// subtract the Normal clock's deltaTime, not lastTick. With delay 2 and deltaTime 0.5 the
    /// value goes 1.5, 1, 0.5, 0, -0.5, so levelEnded is set on the fifth tick after the first.
    /// </summary>
    void OnTick(float lastTick) {
        if (this.ended) {
            if (!_endingTimeSet) {
                _endingTimeSet = true;
                _endingTime = this.delay;
                Menu.I.ui.animateFor(delay + 0.1f);
            }
            else {
                _endingTime -= PapierAMusique.I(PapierAMusique.Mode.Normal).deltaTime;
                if (_endingTime < 0) {
                    ConfigIngame.levelEnded = true;
                }
            }
        }
        else {
            foreach (var lvlp in levelProgresses) {
                lvlp.Tick(this);
            }
        }
    }

    /// <summary>
    /// Has a side effect: any live enemy or unfinished sequence clears _endingTimeSet, so the end
    /// countdown restarts from delay if enemies appear again.
    /// </summary>
    bool ended {
        get {
            foreach (ConfigIngame.BulletSEnnemyConfig ennemyConfig in ConfigIngame.I.all_ennemys_config) {
                if (ennemyConfig.bm.bullets.count != 0) {
                    _endingTimeSet = false;
                    return false;
                }
            }
            for (int i = 0; i < levelProgresses.Count; i++) {
                if (!levelProgresses[i].ended) {
                    _endingTimeSet = false;
                    return false;
                }
            }

            return true;
        }
    }



    public float delay = 2f;
    /// <summary>
    /// Cursor over one sequence. wave_i is the current wave, wave_dec_indice is the dec offset to
    /// resume from, ntickToWait is a tick countdown, and Shot_since_last counts consecutive steps
    /// that land on the same wave object.
    /// </summary>
    public class LevelProgress {
        int ntickToWait;
        int wave_i;
        int wave_dec_indice;
        ISequence<IEnnemyWaveRoot> sequence;
        int Shot_since_last;
        public LevelProgress(ISequence<IEnnemyWaveRoot> sequence) {
            this.sequence = sequence;
        }

        public void MarkActiveEnnemies(bool[] buffer) {
            for (int i = 0; i < sequence.ItemsLength; i++) {
                sequence.getItem(i).MarkActiveEnnemies(buffer);
            }
        }

        public IEnnemyWaveRoot wave {
            get {
                return wave_i >= sequence.count ? null : sequence[wave_i];
            }
        }

        public bool ended {
            get {
                return wave_i >= sequence.count;
            }
        }

        /// <summary>
        /// For example, 3 waves done out of 12 gives 0.25.
        /// </summary>
        public float progress {
            get {
                return ((float)this.wave_i) / this.sequence.count;
            }
        }

        public void Preload() {
            for (int i = 0; i < sequence.ItemsLength; i++) {
                sequence.getItem(i).Preload();
            }

        }
        /// <summary>
        /// While ntickToWait is at least 1 it only counts down. Otherwise it handles the current
        /// wave by kind and then either advances to the next wave or moves to the next dec offset.
        /// A curve wave with dec length 3 and ntickToWait 2 spawns offset 0, waits two ticks, then
        /// spawns offset 1, and so on. After the last offset and its wait, the next call advances.
        /// </summary>
        public void Tick(EnnemySp esp) {
            if (ntickToWait >= 1) {
                ntickToWait--;
                return;
            }

            IEnnemyWaveRoot wave = this.wave;
            if (wave == null) {
                return;
            }

            if (wave is IEnnemyWaveWithCurve) {
                var w = wave as IEnnemyWaveWithCurve;
                // The scream and boss music play on every call that reaches this wave, including
                // calls that resume a later offset.
                if (w.ennemy != null) {
                    SoundLibrary.instance.PlayScream(w.ennemy.ennemyType);
                    switch (w.ennemy.ennemyType) {
                        case EnnemyParam.EnnemyType.BossInsectoid:
                        case EnnemyParam.EnnemyType.BossAsteroid:
                        case EnnemyParam.EnnemyType.BossLaser:
                            SoundLibrary.instance.PlayBossMusic();
                            break;
                    }
                }

                // The loop stops as soon as ntickToWait becomes non-zero. A wave whose ntickToWait
                // is 0 therefore spawns every offset in one call.
                for (int indice = this.wave_dec_indice; indice < w.dec.Length && ntickToWait == 0; indice++) {
                    for (int i = 0; i < w.nPerCircle; i++) {
                        if (w.phasesLength == 0) {
                            Debug.LogError("0 phases for " + w.ennemy);
                        }

                        var pos = w.GetPhase(0).curve[0] + w.dec[indice];
                        // The returned slot index is shared by the life, keeper and bonus pools,
                        // so all of them must register with it. Shooting is allowed only when
                        // EnnemyWave.ShotAllowed agrees and a random draw exceeds percentSilent.
                        var indice_mover = esp.ennemysMover.AddBullet(w.ennemy.sprite, pos, 0, w, EnnemyWave.ShotAllowed(w, indice) && ConfigIngame.I.Random() > w.percentSilent, w.dec[indice],
                            i / ((float)w.nPerCircle), Shot_since_last, w.GetPhase(0).munitions, i * (indice + 1), indice);
                        esp.ennemys.AddBullet(indice_mover, w.ennemy);
                        esp.keeper.AddBullet(indice_mover, w.ennemy);
                        if (w.ennemy.count_killed) {
                            PlayerStats.stats.countEnnemySpawned++;
                        }
                        esp.BonusesSpawner.AddBullet(indice_mover, w);
                        for (int j = 0; j < w.ennemy.partLength; j++) {
#pragma warning disable CS0618 // Le type ou le membre est obsolète
                            ISubPart partData = w.ennemy.part(j);
#pragma warning restore CS0618 // Le type ou le membre est obsolète
                            if (!partData.enabled) { continue; }
                            if (partData.p.count_killed) {
                                PlayerStats.stats.countEnnemySpawned++;
                            }
                            // Each enabled part is attached to its parent's slot. Its own returned
                            // index links the part's life, bonus and shooter entries.
                            int indice_mover_part = esp.ennemysMoverPart.AddBullet(partData.p.sprite, indice_mover, partData.rayon, partData.angular, partData.immortel, partData.nextPhaseOnDestroy);
                            esp.ennemysPart.AddBullet(indice_mover_part, partData.p);
                            esp.BonusesSpawnerPart.AddBullet(indice_mover_part, w);
                            esp.bulletShooterPart.Add(indice_mover_part,
                                ConfigIngame.I.PickWeapons<IWeapon>(partData.p),
                                partData.munitions, partData.waitShot, partData.shotDirectionPlayer, partData.angularShotDec, partData.silent
                                );

                        }
                    }
                    this.ntickToWait = wave.ntickToWait;
                }
            }
            else if (wave is IEnnemyWaveLikeBullet) {
                var w = wave as IEnnemyWaveLikeBullet;

                for (int indice = this.wave_dec_indice; indice < w.dec.Length && ntickToWait == 0; indice++) {
                    // CircleShoot returns how many enemies it created, and that count is added to
                    // the spawn statistic.
                    int count = Player.BulletShotData0<BulletWeaponMultiSeq>.CircleShoot(w.bulletShape,
                        ConfigIngame.I.ennemyBulletSpawnConfig[w.indice_spawn], 0,
                    w.origin + w.dec[indice], w.angular, 0, w.ennemy, w);

                    this.ntickToWait = wave.ntickToWait;
                    if (w.ennemy.count_killed) {
                        PlayerStats.stats.countEnnemySpawned += count;
                    }
                }

            }
            else if (wave is IMessageLevel) {
                var m = wave as IMessageLevel;
                Score.I.Message(m);
                if (m.playSound)
                {
                    if (m.isWarningBoss)
                    {
                        SoundLibrary.instance.PlayWarningBoss(m.sound);
                    }
                    else{
                        SoundEventManager.I.PlayLocked(m.sound);
                    }
                }
            }




            // When the wave is done, the cursor moves on. If the sequence returns the same wave
            // object again, Shot_since_last grows. Otherwise it resets to 0. The wait before the
            // next wave is that wave's ntickToWaitAfter, or 0 past the end.
            if (ntickToWait == 0) {
                this.wave_dec_indice = 0;
                var w = wave;
                this.wave_i++;
                if (!ReferenceEquals(w, this.wave)) {
                    Shot_since_last = 0;
                }
                else {
                    Shot_since_last++;
                }
                ntickToWait = this.wave != null ? this.wave.ntickToWaitAfter : 0;
            }
            else {
                this.wave_dec_indice++;
            }
        }
    }
}
