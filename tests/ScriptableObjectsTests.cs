/*
 * Unit tests of the ScriptableObject building blocks without the stub server: game events with
 * their listeners, the numeric holders SOInt, SOFloat and SOStat, QuestFlagSO, SOCooldown and
 * SOAudioPool. Event tests start from a fresh scene with Host.NewScene and wire listeners while
 * inactive, as the shared helpers do.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class ScriptableObjectsTests
{
    [Fact]
    public void UnEventoLlegaAlOyenteHabilitadoYNoAlDeshabilitado()
    {
        Host.NewScene();
        var evento = ScriptableObject.CreateInstance<GameEventSO>();
        var go = new GameObject();
        go.SetActive(false);
        var oyente = go.AddComponent<GameEventListener>();
        oyente.Event = evento;
        oyente.Response = new UnityEvent();
        int veces = 0;
        oyente.Response.AddListener(() => veces++);

        // Only the raise while the object is active reaches the listener; after deactivation the
        // second raise is not counted.
        go.SetActive(true);
        evento.Raise();
        go.SetActive(false);
        evento.Raise();

        Assert.Equal(1, veces);
    }

    [Fact]
    public void UnEventoTipadoEntregaSusValores()
    {
        Host.NewScene();
        var evento = ScriptableObject.CreateInstance<GameEventIntStringSO>();
        var go = new GameObject();
        go.SetActive(false);
        var oyente = go.AddComponent<GameEventIntStringListener>();
        oyente.Event = evento;
        oyente.Response = new IntStringEvent();
        string recibido = null;
        // Both typed values arrive: 7 and "ok" give "7ok".
        oyente.Response.AddListener((n, s) => recibido = n + s);
        go.SetActive(true);

        evento.Raise(7, "ok");

        Assert.Equal("7ok", recibido);
    }

    [Fact]
    public void SOIntYSOFloatSumanRestanIncrementanYReducen()
    {
        var entero = ScriptableObject.CreateInstance<SOInt>();
        // 10 + 5 − 3 + 1 − 1 − 1 = 11; the float ends at 1.5 after + 2.5 − 1, so it starts from 0.
        entero.SetInt(10);
        entero.Add(5);
        entero.Subtract(3);
        entero.IncrementInt();
        entero.ReduceInt();
        entero.ReduceInt();
        var real = ScriptableObject.CreateInstance<SOFloat>();
        real.Add(2.5f);
        real.Subtract(1f);

        Assert.Equal(11, entero.GetInt());
        Assert.Equal(1.5f, real.GetFloat());
    }

    [Fact]
    public void QuestFlagActivateAlternaYSetQuestFlagObjectCopia()
    {
        var flag = ScriptableObject.CreateInstance<QuestFlagSO>();
        // Each Activate flips the condition; SetQuestFlagObject takes both id and condition from
        // the other flag.
        flag.Activate();
        Assert.True(flag.GetCondition());
        flag.Activate();
        Assert.False(flag.GetCondition());

        var origen = ScriptableObject.CreateInstance<QuestFlagSO>();
        origen.SetQuestFlag(4, true);
        flag.SetQuestFlagObject(origen);
        Assert.Equal((4, true), (flag.GetId(), flag.GetCondition()));
    }

    [Fact]
    public void SOStatSeDetieneEnElMaximoYEnCero()
    {
        var stat = ScriptableObject.CreateInstance<SOStat>();
        stat.maxAmount = 100;
        stat.currentAmount = 90;
        stat.defenseAmount = 5;

        // 90 + 20 stops at the maximum 100. Defense 5 comes off each reduction: 25 leaves 80 and 3
        // removes nothing; 200 floors at 0.
        stat.IncreasAmount(20);
        Assert.Equal((100f, true), (stat.currentAmount, stat.maxReached));

        stat.ReduceAmount(25);
        stat.ReduceAmount(3);
        Assert.Equal(80f, stat.currentAmount);
        Assert.False(stat.ceroReached);

        stat.ReduceAmount(200);
        Assert.Equal((0f, true), (stat.currentAmount, stat.ceroReached));
    }

    [Fact]
    public void SOStatDirectReduceAmountIgnoraLaDefensa()
    {
        var stat = ScriptableObject.CreateInstance<SOStat>();
        stat.currentAmount = 50;
        stat.defenseAmount = 40;

        // 50 − 30 = 20: defense 40 is not subtracted here.
        stat.DirectReduceAmount(30);

        Assert.Equal(20f, stat.currentAmount);
    }

    [Fact]
    public void SOCooldownEsperaSuTiempoYSeReiniciaConInitialize()
    {
        var cooldown = ScriptableObject.CreateInstance<SOCooldown>();
        // CooldownTime is private, so reflection sets it to 60.
        typeof(SOCooldown).GetField("CooldownTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(cooldown, 60f);
        Thread.Sleep(20);

        // Right after a timestamp the wait hasn't passed; Initialize makes CheckTime true at once.
        cooldown.SetTimeStamp();
        Assert.False(cooldown.CheckTime());
        cooldown.Initialize();
        Assert.True(cooldown.CheckTime());
    }

    [Fact]
    public void SOAudioPoolDevuelveUnoDeSusSonidos()
    {
        var pool = ScriptableObject.CreateInstance<SOAudioPool>();
        pool.Sounds = new[] { new AudioClip(), new AudioClip() };

        // The returned clip only has to be one of Sounds; which one is not checked.
        Assert.Contains(pool.GetRandomSound(), pool.Sounds);
    }
}
