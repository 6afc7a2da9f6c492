/*
 * The engine stand-in: a first-commit component in a GameObject tree driven by frames, then the
 * engine behaviours that the game's jobs rest on (wake order, Instantiate, coroutine waits,
 * raycasts, trigger messages).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is one global state: the test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
    public EngineTests()
    {
        Host.Reset(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gunpuzzle-engine-tests"));
    }

    [Fact]
    public void FtueHandHidesAtWakeShowsOnEventAndHidesOnTouch()
    {
        GameObject hand = null;
        Host.Build(() =>
        {
            GameObject canvas = new GameObject("Canvas");
            new GameObject("TouchArea").AddComponent<TouchArea>().transform.SetParent(canvas.transform);
            hand = new GameObject("Hand");
            hand.transform.SetParent(canvas.transform);
            hand.AddComponent<FTUEHand>();
        });
        Assert.True(hand.activeSelf);

        Host.Frame();
        Assert.False(hand.activeSelf);

        GameplayEvents.SendShowFTUEHand(true);
        Assert.True(hand.activeSelf);

        Host.Pointer(new Vector3(500f, 900f, 0f), true);
        Host.Frame();
        Assert.False(hand.activeSelf);
    }

    class Probe : MonoBehaviour
    {
        public static readonly List<string> s_log = new List<string>();
        public string m_label;

        void Awake() { s_log.Add(m_label + ".Awake"); }
        void OnEnable() { s_log.Add(m_label + ".OnEnable"); }
        void Start() { s_log.Add(m_label + ".Start"); }
        void Update() { s_log.Add(m_label + ".Update"); }
        void LateUpdate() { s_log.Add(m_label + ".LateUpdate"); }
        void OnDisable() { s_log.Add(m_label + ".OnDisable"); }
        void OnDestroy() { s_log.Add(m_label + ".OnDestroy"); }
    }

    [Fact]
    public void BuiltObjectsWakeNextFrameInUnityOrderAndDestroyWaitsForFrameEnd()
    {
        Probe.s_log.Clear();
        Probe probe = null;
        Host.Build(() => probe = new GameObject("A").AddComponent<Probe>());
        probe.m_label = "A";
        Assert.Empty(Probe.s_log);

        Host.Frame();
        Assert.Equal(new[] { "A.Awake", "A.OnEnable", "A.Start", "A.Update", "A.LateUpdate" }, Probe.s_log);

        Probe.s_log.Clear();
        probe.gameObject.SetActive(false);
        probe.gameObject.SetActive(true);
        UnityEngine.Object.Destroy(probe.gameObject);
        Assert.True(probe != null);
        Host.Frame();
        Assert.Equal(new[] { "A.OnDisable", "A.OnEnable", "A.Update", "A.LateUpdate", "A.OnDisable", "A.OnDestroy" }, Probe.s_log);
        Assert.True(probe == null);
    }

    [Serializable]
    public class Payload
    {
        public List<int> values = new List<int>();
    }

    class Holder : MonoBehaviour
    {
        public static int s_awakes;
        [SerializeField] public Transform m_child;
        [SerializeField] public GameObject m_outside;
        public Payload m_payload;
        [NonSerialized] public int m_skipped = 3;

        void Awake() { s_awakes++; }
    }

    [Fact]
    public void InstantiateClonesTreeRemapsInsideReferencesAndWakesAtOnce()
    {
        Holder.s_awakes = 0;
        GameObject outside = new GameObject("Outside");
        GameObject prefab = Host.Asset("Prefab");
        GameObject child = new GameObject("Child");
        child.transform.SetParent(prefab.transform);
        child.transform.localPosition = new Vector3(0f, 2f, 0f);
        Holder holder = prefab.AddComponent<Holder>();
        holder.m_child = child.transform;
        holder.m_outside = outside;
        holder.m_payload = new Payload { values = { 1, 2 } };
        holder.m_skipped = 9;

        Host.Frame();
        Assert.Equal(0, Holder.s_awakes);

        GameObject parent = new GameObject("Parent");
        parent.transform.position = new Vector3(10f, 0f, 0f);
        Holder clone = UnityEngine.Object.Instantiate(holder, parent.transform);

        Assert.Equal(1, Holder.s_awakes);
        Assert.Equal("Prefab(Clone)", clone.name);
        Assert.NotSame(child.transform, clone.m_child);
        Assert.Same(clone.transform.GetChild(0), clone.m_child);
        Assert.Equal(new Vector3(10f, 2f, 0f), clone.m_child.position);
        Assert.Same(outside, clone.m_outside);
        Assert.NotSame(holder.m_payload, clone.m_payload);
        Assert.Equal(new[] { 1, 2 }, clone.m_payload.values);
        Assert.Equal(3, clone.m_skipped);
    }

    class Waiter : MonoBehaviour
    {
        public readonly List<string> m_log = new List<string>();
        public bool m_go;

        public IEnumerator Run()
        {
            yield return null;
            m_log.Add("frame " + Time.frameCount);
            yield return new WaitForSeconds(0.5f);
            m_log.Add("seconds " + Time.time.ToString("0.00"));
            yield return Nested();
            yield return new WaitUntil(() => m_go);
            m_log.Add("until " + Time.frameCount);
        }

        IEnumerator Nested()
        {
            m_log.Add("nested " + Time.frameCount);
            yield return null;
        }
    }

    [Fact]
    public void CoroutinesResumeAfterTheirWaits()
    {
        Waiter waiter = new GameObject("Waiter").AddComponent<Waiter>();
        waiter.StartCoroutine(waiter.Run());
        Host.Frame();
        Assert.Equal(new[] { "frame 1" }, waiter.m_log);

        Host.Run(0.5f);
        Assert.Equal("seconds 0.50", waiter.m_log[1]);
        Assert.Equal("nested 16", waiter.m_log[2]);

        Host.Run(0.2f);
        Assert.Equal(3, waiter.m_log.Count);
        waiter.m_go = true;
        Host.Frame();
        Assert.Equal("until 23", waiter.m_log[3]);

        Coroutine stopped = waiter.StartCoroutine(waiter.Run());
        waiter.StopCoroutine(stopped);
        Host.Frame();
        Assert.Equal(4, waiter.m_log.Count);
    }

    [Fact]
    public void RaycastHitsNearestActiveColliderInWorldSpace()
    {
        GameObject box = new GameObject("Box");
        box.transform.position = new Vector3(0f, 0f, 10f);
        box.transform.localScale = new Vector3(1f, 1f, 4f);
        box.AddComponent<BoxCollider>();
        GameObject capsule = new GameObject("Capsule");
        capsule.transform.position = new Vector3(0f, 0f, 5f);
        capsule.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
        capsule.AddComponent<CapsuleCollider>();
        GameObject ignored = new GameObject("Ignored");
        ignored.layer = 9;
        ignored.transform.position = new Vector3(0f, 0f, 3f);
        ignored.AddComponent<SphereCollider>().radius = 1f;

        RaycastHit hit = Physics.RaycastAll(Vector3.zero, Vector3.forward, 100f, ~(1 << 9)).OrderBy(h => h.distance).First();
        Assert.Same(capsule.transform, hit.transform);
        Assert.Equal(4.5f, hit.distance, 3);

        capsule.SetActive(false);
        hit = Assert.Single(Physics.RaycastAll(new Vector3(0f, 0.4f, -5f), Vector3.forward, 100f, ~(1 << 9)));
        Assert.Same(box.transform, hit.transform);
        Assert.Equal(13f, hit.distance, 3);
        Assert.Equal(new Vector3(0f, 0f, -1f), hit.normal);
    }

    class TriggerProbe : MonoBehaviour
    {
        public readonly List<Collider> m_entered = new List<Collider>();

        void OnTriggerEnter(Collider other) { m_entered.Add(other); }
    }

    [Fact]
    public void TriggerEnterIsSentOnceWhenABodyOverlaps()
    {
        TriggerProbe area = new GameObject("Area").AddComponent<TriggerProbe>();
        SphereCollider sphere = area.gameObject.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 2f;
        GameObject body = new GameObject("Body");
        body.transform.position = new Vector3(0f, 0f, 5f);
        BoxCollider box = body.AddComponent<BoxCollider>();
        Rigidbody rigidbody = body.AddComponent<Rigidbody>();

        Host.Frame();
        Assert.Empty(area.m_entered);

        rigidbody.velocity = new Vector3(0f, 0f, -30f);
        Host.Run(0.2f);
        Assert.Equal(new Collider[] { box }, area.m_entered);
    }
}
