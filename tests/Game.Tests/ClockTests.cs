using System.Linq;
using UnityEngine;
using Xunit;
using Mode = PapierAMusique.Mode;

public class ClockTests {
    // Exact binary fractions: a tick is 5/128 s, a frame 1/32 s, so 32 frames are 1 s and 25 ticks.
    const float Frame = 1f / 32f;

    static void Frames(int n) {
        for (int i = 0; i < n; i++) Engine.Step(Frame);
    }

    [Fact]
    public void Ticks_fire_at_the_tick_period_and_stop_while_paused() {
        TestWorld.Fresh();
        PapierAMusique normal = PapierAMusique.I(Mode.Normal);
        PapierAMusique enemies = PapierAMusique.I(Mode.Freezable);
        PapierAMusique demo = PapierAMusique.I(Mode.Demo);
        Assert.Equal(0.0390625f, normal.timeTick);
        int ticks = 0, enemyTicks = 0, demoTicks = 0, menuTicks = 0;
        float first = -1;
        normal.tickCallbacks += t => { if (ticks++ == 0) first = t; };
        enemies.tickCallbacks += t => enemyTicks++;
        demo.tickCallbacks += t => demoTicks++;
        normal.tickCallbacks_demo += t => menuTicks++;

        Frames(32);
        Assert.Equal(25, ticks);
        Assert.Equal(0.0390625f, first); // the time of the tick, not of the frame
        Assert.Equal(1f, normal.time);
        Assert.Equal(Frame, normal.deltaTime);
        Assert.Equal(25, enemyTicks);

        // The game pause holds every game clock but not the demo one; menu previews keep ticking.
        PapierAMusique.Paused = true;
        Frames(32);
        Assert.Equal(25, ticks);
        Assert.Equal(25, enemyTicks);
        Assert.Equal(51, demoTicks);
        Assert.Equal(51, menuTicks);
        Assert.Equal(1f, normal.time);
        Assert.Equal(0f, normal.deltaTime);

        // The user pause holds them too; once both are off the ticks go on.
        PapierAMusique.Paused = false;
        PapierAMusique.truePause = true;
        Frames(32);
        Assert.Equal(25, ticks);
        PapierAMusique.truePause = false;
        Frames(32);
        Assert.Equal(51, ticks);

        // A level restart sets every clock back to 0 and waits, paused, for the countdown.
        PapierAMusique.Reset();
        Assert.Equal(0f, normal.time);
        Frames(8);
        Assert.Equal(51, ticks);
        PapierAMusique.Paused = false;
        Frames(32);
        Assert.Equal(76, ticks);
    }

    [Fact]
    public void Time_scales_slow_and_restore_a_clock() {
        TestWorld.Fresh();
        PapierAMusique normal = PapierAMusique.I(Mode.Normal);
        PapierAMusique enemies = PapierAMusique.I(Mode.Freezable);
        Frames(1);

        normal.SlowDeath();
        Frames(4);
        Assert.Equal(Frame / 4, normal.deltaTime);
        Assert.Equal(Frame * 2, normal.time); // 1 frame + 4 quarter frames
        normal.BackToNormal();
        Frames(1);
        Assert.Equal(Frame, normal.deltaTime);

        // A freeze stops the clock for 3 s of play, then it runs again; the others are not touched.
        enemies.Freeze();
        Frames(32);
        Assert.Equal(0f, enemies.deltaTime);
        Assert.Equal(Frame * 6, enemies.time);
        Assert.Equal(Frame, normal.deltaTime);
        Frames(64 + 1);
        Assert.Equal(Frame, enemies.deltaTime);

        // ResetTimeScales clears a slow-down and a freeze at once.
        normal.SlowDeath();
        enemies.Freeze();
        PapierAMusique.ResetTimeScales();
        Frames(1);
        Assert.Equal(Frame, normal.deltaTime);
        Assert.Equal(Frame, enemies.deltaTime);
    }

    [Fact]
    public void A_locked_sound_does_not_stack_and_calls_back_when_done() {
        TestWorld.Fresh();
        Resources.Register("hit", new AudioClip("hit", 0.5f));
        var hit = new RefAudioClip("hit");
        var sfx = SoundEventManager.I;
        int ended = 0;

        sfx.PlayLocked(hit, 0, () => ended++);
        sfx.PlayLocked(hit, 0, () => ended++); // ignored while the first plays
        Frames(8);
        Assert.Equal(1, sfx.playing.Count);
        Frames(8); // 0.5 s: the clip is over
        Assert.Equal(0, sfx.playing.Count);
        Assert.Equal(1, ended);
        sfx.PlayLocked(hit);
        Assert.Equal(1, sfx.playing.Count);

        // A plain one-shot stacks; a missing clip plays nothing but still calls back.
        sfx.Play(hit);
        Assert.Equal(2, sfx.playing.Count);
        sfx.Play(null, () => ended++, 0);
        sfx.PlayLocked(new RefAudioClip(""), 0, () => ended++);
        Assert.Equal(3, ended);
        Assert.Equal(2, sfx.playing.Count);
    }

    [Fact]
    public void A_loop_plays_until_stopped() {
        TestWorld.Fresh();
        Resources.Register("laser", new AudioClip("laser", 0.5f));
        var laser = new RefAudioClip("laser");
        var sfx = SoundEventManager.I;

        sfx.PlayLoop(laser);
        Frames(100);
        Assert.Equal(1, sfx.playing.Count);
        AudioSource source = sfx.playing[0].source;
        Assert.True(source.isPlaying);

        // StopLoop lets the current cycle finish: 3.125 s in, it ends at 3.5 s.
        sfx.StopLoop(laser);
        Frames(8);
        Assert.Equal(1, sfx.playing.Count);
        Frames(5);
        Assert.Equal(0, sfx.playing.Count);
        Assert.False(source.isPlaying);

        // StopLoopNow cuts it at once.
        sfx.PlayLoop(laser);
        Frames(3);
        sfx.StopLoopNow(laser);
        Assert.Equal(0, sfx.playing.Count);
        Assert.DoesNotContain(SoundEventManager.I.GetComponents<AudioSource>(), s => s.isPlaying);
    }
}
