using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class XinScratch {
	readonly ITestOutputHelper o;
	public XinScratch(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Clean() {
		var err = new StringWriter(); var old = Console.Error; Console.SetError(err);
		var outw = new StringWriter(); var oldo = Console.Out; Console.SetOut(outw);
		try {
			var g = new GamePlayer(Path.GetTempFileName(), "InGame");
			LevelSelector.SetLevelTrack();
			g.Tap("Canvas/Menu/HelpItems/btn_Shield"); g.Wait(1f); g.Press("Canvas/Menu/StartPlaying"); g.Wait(2f);
			o.WriteLine("shield rot0 " + g.Find("Canvas/Board/Players/Shield").transform.localEulerAngles + g.Find("Canvas/Board/Players/Shield").activeSelf);
			o.WriteLine("after go: " + Engine.lastException);
			var rope = g.Get<Rope>("Canvas/Board/Garage/Rope"); o.WriteLine("rope verts " + rope.canvasMesh.vertices.Length + " v0 " + rope.canvasMesh.vertices[0] + " v5 " + rope.canvasMesh.vertices[5]);
			var gr = g.Find("Canvas/Board/Gradient").GetComponent<UnityEngine.UI.Graphic>(); o.WriteLine("grad " + gr.GetType().Name + " " + gr.canvasMesh.vertices.Length + " " + gr.canvasMesh.triangles.Length + " v3 " + gr.canvasMesh.vertices[3]);
			var mf = g.Find("Canvas/Board/Meshes/SkyGradient").GetComponent<MeshFilter>(); o.WriteLine("sky " + mf.mesh.vertices.Length + " " + mf.mesh.vertices[1]);
			var sd = g.Get<SpriteDeformee>("Canvas/Board/Backdrop"); o.WriteLine("sd " + sd.canvasMesh.vertices.Length + " tri " + sd.canvasMesh.triangles.Length);
			g.Wait(5f);
			g.Tap("Canvas/Menu/Game/WeaponsBar/btn_SwitchShip");
			g.Wait(2f);
			o.WriteLine("lightning1 " + g.Find("Canvas/Board/Players/Lightning1").activeSelf + " lightning0 " + g.Find("Canvas/Board/Players/Lightning0").activeSelf);
			o.WriteLine("L1 pos " + g.Find("Canvas/Board/Players/Lightning1").transform.position + " ship1 " + g.Find("Canvas/Board/Players/Ship1").transform.position);
			g.Tap("Canvas/Menu/Game/TopBar/UIPause/btn_Pause");
			g.Wait(1f);
			o.WriteLine("passif " + g.Find("Canvas/Menu/Pause/Passifs/Passif0").transform.position + " spot " + g.Find("Canvas/Menu/Pause/PassifSpot").transform.position);
			o.WriteLine("shield rot " + g.Find("Canvas/Board/Players/Shield").transform.localEulerAngles + " moon " + ((RectTransform)g.Find("Canvas/Board/Moon").transform).anchoredPosition);
			o.WriteLine("timer exists " + (Engine.Find("Canvas/Menu/Game/TopBar/TimerInGame") != null));
			g.Tap("Canvas/Menu/Pause/btn_Retry");
			g.Wait(1f); g.Press("Canvas/Menu/StartPlaying"); g.Wait(5f);
			o.WriteLine("after 20s: " + Engine.lastException);
			g.Tap("Canvas/Menu/Game/TopBar/UIPause/btn_Pause");
			g.Tap("Canvas/Menu/Pause/btn_LevelSelector");
			g.Wait(3f);
			o.WriteLine("scene " + SceneManager.GetActiveScene().name + " " + Engine.lastException);
		} finally { Console.SetError(old); Console.SetOut(oldo); }
		o.WriteLine("STDERR:\n" + err);
		string so = outw.ToString(); o.WriteLine("STDOUT len " + so.Length + "\n" + (so.Length > 3000 ? so.Substring(0, 3000) : so));
	}
}
