/*
 * Drives the game's small visual behaviours through the engine's frame loop and checks what they
 * visibly do. Each test builds bare objects with Make or Child and sets the public fields a
 * component reads. It then advances time with Engine.Frame or Run and asserts on transforms,
 * material colours, text and whether objects were destroyed. The checks are ordered by elapsed
 * time, so each Run call decides which timers have fired before the next assertion. Moving or
 * removing a Run shifts which expectations hold.
 */
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    /// <summary>
    /// Every made object gets a Renderer before T is added, so a renderer and its material exist
    /// for the component and for the assertions that read them back, such as
    /// shine.renderer.material.color.
    /// </summary>
    static T Make<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Renderer>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Same as Make, but parented under another component's transform, so localPosition checks on
    /// the child are relative to that parent.
    /// </summary>
    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<Renderer>();
        go.transform.parent = parent.transform;
        return go;
    }

    [Fact]
    public void G14_TimersMoversAndSpinnersDoTheirWork()
    {
        // The camera tagged MainCamera sits at x = 10. Behind stays at the origin, 10 units short
        // of it on x, and is expected gone after a single frame.
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(10, 0, 0);
        AutoDestroy behind = Make<AutoDestroy>("Behind");
        AutoDestroyTime timed = Make<AutoDestroyTime>("Timed");
        // With LastTime 0.5 the object survives the first 0.1 s run and is gone by the 0.6 s mark.
        timed.LastTime = 0.5f;
        MagnetEffectSpark spark = Make<MagnetEffectSpark>("Spark");
        QuanScale ring = Make<QuanScale>("Ring");
        ring.Direction = new Vector3(0, 1, 0);
        AutoRotate spin = Make<AutoRotate>("Spin");
        // Both rotators turn at 90 degrees per second. Runs of 0.1, 0.5 and 1 s follow the
        // baseline reads, so the angles grow by 90 × 1.6 = 144 degrees.
        spin.RotateSpeed = 90;
        AutoRotateItem item = Make<AutoRotateItem>("Item");
        item.RotateSpeed = 90;
        RandomMovePos scatter = Make<RandomMovePos>("Scatter");
        // Offset x = 1 bounds the scatter: after one frame x must lie in [-1, 1] and must not be
        // exactly 0. The fixed random seed makes this draw repeat from run to run.
        scatter.Offset = new Vector3(1, 0, 0);
        MoveUpDown bob = Make<MoveUpDown>("Bob");
        MoveRightLeft slide = Make<MoveRightLeft>("Slide");
        TitleTextShake shake = Make<TitleTextShake>("Shake");
        FollowObject follow = Make<FollowObject>("Follow");
        // The follower tracks spin, which is placed at (3, 0, 0.4). The expected (4, 2, 0.2) is
        // the target's x and y plus Offset (1, 2, 0), and its z of 0.4 scaled by ZScaleValue 0.5.
        follow.FollowTarget = spin.transform;
        follow.Offset = new Vector3(1, 2, 0);
        follow.ZScaleValue = 0.5f;
        spin.transform.position = new Vector3(3, 0, 0.4f);
        Engine.Frame();
        Assert.True(behind == null);
        Assert.InRange(scatter.transform.position.x, -1f, 1f);
        Assert.NotEqual(0f, scatter.transform.position.x);
        shake.StartShake(true);
        // Baselines are read after the first frame, so the 144-degree check covers only the 1.6 s
        // of runs that follow.
        float z = spin.transform.eulerAngles.z, y = item.transform.eulerAngles.y;
        Run(0.1f);
        // The ring is expected to be destroyed within the first 0.1 s.
        Assert.True(ring == null);
        Assert.InRange(bob.transform.localPosition.y, 0.1f, 5f);
        Assert.InRange(slide.transform.localPosition.x, -10f, -0.1f);
        Assert.Equal(new Vector3(4, 2, 0.2f), follow.transform.position);
        Run(0.5f);
        Assert.True(timed == null);
        // By the 0.6 s mark the slide has come to rest at local x = -10, checked to three
        // decimals.
        Assert.Equal(-10f, slide.transform.localPosition.x, 3);
        Assert.InRange(shake.transform.position.x, 5f, 10f);
        // After StopShake the x position is sampled once and must not move during the following
        // second.
        shake.StopShake();
        float stopped = shake.transform.position.x;
        Run(1);
        Assert.Equal(stopped, shake.transform.position.x);
        Assert.Equal(z + 90f * 1.6f, spin.transform.eulerAngles.z, 0);
        Assert.Equal(y + 90f * 1.6f, item.transform.eulerAngles.y, 0);
        Run(1);
        // The spark outlives none of the 2.6 s total; only its absence at the end is checked.
        Assert.True(spark == null);
    }

    [Fact]
    public void G14_ShinesFadesCountersAndCameras()
    {
        // The shine components are pointed at their own objects, whose renderers the sampling loop
        // below reads.
        AutoShine shine = Make<AutoShine>("Shine");
        shine.mesh = shine.gameObject;
        AutoShine2Color two = Make<AutoShine2Color>("Two");
        two.mesh = two.gameObject;
        two.ColorLow = new Color(1, 0, 0);
        two.ColorHigh = new Color(0, 0, 1);
        MagnetEffect magnet = Make<MagnetEffect>("Magnet");
        magnet.Left = Child(magnet, "Left");
        magnet.Right = Child(magnet, "Right");
        SpeedParticleControl speed = Make<SpeedParticleControl>("Speed");
        speed.SpeedEffect = speed.gameObject.AddComponent<ParticleSystem>();
        // These three checks run before the first Engine.Frame, so the values must already be in
        // place when the components are added.
        Camera store = Make<Camera>("StoreCam");
        store.gameObject.AddComponent<CameraControlPortrait>();
        Camera ui = Make<Camera>("UICam");
        ui.gameObject.AddComponent<CameraInGameControlPortrait>();
        Assert.Equal(100f, store.orthographicSize);
        Assert.Equal(0.667f, ui.aspect);
        Assert.Equal(60, Application.targetFrameRate);
        AudioManager audio = Make<AudioManager>("AudioManager");
        // The AudioManager gets no background objects and a child named EndGetCoin with an
        // AudioSource for the counter to run alongside.
        audio.BGs = new GameObject[0];
        Child(audio, "EndGetCoin").AddComponent<AudioSource>();
        SpriteText total = Make<SpriteText>("Total");
        // The Shake clip gives ShakeCoinText an animation to start; the isPlaying check right
        // after the call depends on it.
        total.gameObject.AddComponent<Animation>().AddClip("Shake", 0.5f);
        CoinTextChange counter = total.gameObject.AddComponent<CoinTextChange>();
        counter.AddCoin = Child(counter, "Add");
        counter.TotalCoin = Child(counter, "TotalCoin");
        BoxItemShow show = Make<BoxItemShow>("Show");
        show.Delay = 0.2f;
        Engine.Frame();
        speed.SetSpeed(0.5f);
        // SetSpeed(0.5) is expected to give an emission rate of exactly 30, with no frame in
        // between.
        Assert.Equal(30f, speed.SpeedEffect.emissionRate);
        // The count runs from 0 to 100. After the last Run(1) the text reads "100" and AddCoin has
        // reached local x = 100.
        counter.SetUpCount(0, 100);
        counter.HideWhenDone(0.1f);
        counter.ShakeCoinText();
        Assert.True(total.animation.isPlaying);
        Run(0.3f);
        Assert.NotEqual(0f, magnet.Left.transform.localPosition.z);
        // At 0.3 s the magnet's two children are displaced by equal and opposite amounts on local
        // z.
        Assert.Equal(-magnet.Left.transform.localPosition.z, magnet.Right.transform.localPosition.z);
        // With Delay 0.2, the show object is part way through its fade at 0.3 s: alpha must lie
        // strictly between 0.01 and 0.9.
        Assert.InRange(show.renderer.material.color.a, 0.01f, 0.9f);
        // Each extreme starts at the opposite end (low 1, high 0, red 1, blue 0), so the min and
        // max over the 45 frames record only the range actually reached.
        float low = 1, high = 0, red = 1, blue = 0, rise = 0;
        for (int i = 0; i < 45; i++)
        {
            Engine.Frame();
            low = Mathf.Min(low, shine.renderer.material.color.r);
            high = Mathf.Max(high, shine.renderer.material.color.r);
            red = Mathf.Min(red, two.renderer.material.color.r);
            blue = Mathf.Max(blue, two.renderer.material.color.b);
            // rise keeps the last y seen while show still exists, since the object is destroyed
            // somewhere inside the loop.
            if (show != null) rise = show.transform.position.y;
        }
        // The single-colour shine swings its red between 0.7 and 1. The two-colour one reaches
        // ColorLow's absent red (0) and ColorHigh's full blue (1).
        Assert.Equal(0.7f, low, 2);
        Assert.Equal(1f, high, 2);
        Assert.Equal(0f, red, 2);
        Assert.Equal(1f, blue, 2);
        Assert.True(magnet == null);
        // The show object's last height is 55, to one decimal, before it is removed.
        Assert.Equal(55f, rise, 1);
        Assert.True(show == null);
        // After End and one second, the shine rests at the bottom of its range, red 0.7.
        shine.End();
        Run(1);
        Assert.Equal(0.7f, shine.renderer.material.color.r, 2);
        Assert.Equal("100", total.Text);
        Assert.Equal(100f, counter.AddCoin.transform.localPosition.x, 1);
    }
}
