using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzScratch : IDisposable
{
    ITestOutputHelper o; public ZzScratch(ITestOutputHelper o){this.o=o;}
    public void Dispose(){ GameServer.GameServerHost.Stop(); }
    [Fact] public void Debug1()
    {
        var save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gp-scratch");
        if (System.IO.Directory.Exists(save)) System.IO.Directory.Delete(save, true);
        Example.GameScene.Start(GameServer.GameServerHost.Start(0), save);
        o.WriteLine(string.Join(",", Example.GameScene.OpenScreens()));
        o.WriteLine("state " + GameManager.Instance.GameState);
        Host.RunUntil(() => false, 2f);
        var cont = GameObject.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "ContinueButton" && t.gameObject.activeInHierarchy);
        o.WriteLine("cont " + cont);
        Host.Click(cont.gameObject); Host.Run(0.3f);
        o.WriteLine("state " + GameManager.Instance.GameState);
        foreach (var g in GameObject.FindObjectsOfType<Gunman>()) o.WriteLine($"{g.name} enemy={g.IsEnemy} canShoot={g.CanShoot} guns={g.Guns.Count} pos={g.transform.position} gunpos={g.Guns[0].transform.position} fwd={g.Guns[0].transform.forward}");
        int shots=0; GameplayEvents.ShootEvent += () => shots++;
        Host.Pointer(new Vector3(540,960,0), true); Host.Pointer(new Vector3(540,960,0), false); Host.Run(0.3f);
        o.WriteLine("shots " + shots);
        foreach (var g in GameObject.FindObjectsOfType<Gunman>()) o.WriteLine($"{g.name} layer={g.gameObject.layer}");
        var hits = Physics.RaycastAll(new Vector3(0,1,0.6f), Vector3.forward, 100, ~(1<<9));
        foreach (var h in hits) o.WriteLine($"hit {h.collider.name} {h.distance} trig={h.collider.isTrigger}");
    }
}
