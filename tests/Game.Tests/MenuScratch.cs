using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MenuScratch {
    readonly ITestOutputHelper o;
    public MenuScratch(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Smoke() {
        var sw = new StringWriter(); Console.SetOut(sw);
        var p = new GamePlayer(Path.GetTempFileName());
        o.WriteLine("EXC1 " + Engine.lastException); Engine.lastException = null; p.Step(5); o.WriteLine("EXC2 " + Engine.lastException);
        foreach (var r in Engine.RootObjects) o.WriteLine("root " + r.name + " " + r.activeSelf + " children " + r.transform.childCount);
        o.WriteLine(sw.ToString());
        o.WriteLine(p.Show());
    }
}
