using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
public class InGameDumpTmp {
	static void D(Transform t, string p) { Console.WriteLine(p + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name).Where(n => n != "RectTransform")) + "]"); for (int i = 0; i < t.childCount; i++) D(t.GetChild(i), p + "  "); }
	[Fact] public void Dump() { var g = new GamePlayer(Path.GetTempFileName(), "InGame"); D(g.Find("Canvas").transform, ""); D(g.Find("Prefabs").transform, ""); }
}
