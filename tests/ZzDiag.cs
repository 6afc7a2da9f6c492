using System;
using System.IO;
using System.Linq;
using Example;
using GameServer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzDiag : IDisposable
{
    readonly ITestOutputHelper o;
    public ZzDiag(ITestOutputHelper o) { this.o = o; }
    public void Dispose() { GameServerHost.Stop(); }

    [Fact]
    public void Diag()
    {
        string save = Path.Combine(Path.GetTempPath(), "zzdiag");
        if (Directory.Exists(save)) Directory.Delete(save, true);
        Host.Reset(save);
        GameScene.Start(GameServerHost.Start(0), save);
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Gunman>())
        {
            o.WriteLine($"{g.name} enemy={g.IsEnemy} pos={g.transform.position} layer={g.gameObject.layer} canShoot={g.CanShoot}");
            foreach (var c in g.GetComponentsInChildren<Collider>(true)) o.WriteLine($"   col {c.GetType().Name} {c.name} trig={c.isTrigger} en={c.enabled} act={c.gameObject.activeInHierarchy} pos={c.transform.position}");
            foreach (var gun in g.GetComponentsInChildren<Gun>(true))
            {
                o.WriteLine($"   gun {gun.name} pos={gun.transform.position} fwd={gun.transform.forward} act={gun.gameObject.activeInHierarchy}");
                foreach (var h in Physics.RaycastAll(gun.transform.position, gun.transform.forward, 100f, ~(1 << 9)))
                    o.WriteLine($"      hit {h.collider.name} d={h.distance} trig={h.collider.isTrigger}");
            }
        }
    }
}
