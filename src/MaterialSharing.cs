/*
 * Hands out shared materials cached by shader name, or by shader name plus alpha texture name.
 * Entries are held through weak references, so an entry is rebuilt once its material is gone.
 * SetMat assigns a material to a UI graphic and copies the shared one when no alpha texture is
 * involved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MaterialSharing
{
	public MaterialSharing()
	{
		;
	}
	static Dictionary<string, System.WeakReference> dict = null;
	static Dictionary<string, Dictionary<string, System.WeakReference>> dict2 = null;
	static Material get(string name, Dictionary<string, System.WeakReference> dict, Shader s)
	{
		if (dict == null)
			dict = new Dictionary<string, System.WeakReference>();
		if (dict.ContainsKey(name))
		{
			var wr = dict[name];
			// The != null test uses Unity's object comparison, so a destroyed material also counts
			// as gone and is replaced under the same key.
			if (wr.IsAlive) {
				Material m = wr.Target as Material;
				if (m != null)
					return m;
			}
			Material newm = new Material(s);
			dict[name] = new System.WeakReference(newm);
			return newm;
		}
		else {
			Material newm = new Material(s);
			dict.Add(name, new System.WeakReference(newm));
			return newm;
		}
	}
	public static Material get(Shader s)
	{
		if (dict == null)
			dict = new Dictionary<string, System.WeakReference>();
		return get(s.name, dict, s);
	}
	static Material newM(Shader s, Texture alphatexture)
	{
		Material m = new Material(s);
		configure(m, alphatexture);
		return m;
	}
	static void configure(Material m, Texture alphatexture)
	{
		if (alphatexture != null) {
			m.EnableKeyword("USE_SPLIT_ALPHA");
			m.EnableKeyword("ETC1_EXTERNAL_ALPHA");
			m.SetTexture("_AlphaTex", alphatexture);
		}
	}
	/// <summary>
	/// Sums the entries of all inner dictionaries; a null outer dictionary counts as 0.
	/// </summary>
	static int count<A, B, C>(Dictionary<A, Dictionary<B, C>> d)
	{
		if (d == null)
			return 0;
		int sum = 0;
		foreach (var pair in d)
			sum += pair.Value.Count;
		return sum;
	}
	static int count<A, B>(Dictionary<A, B> d)
	{
		if (d == null)
			return 0;
		return d.Count;
	}
	public static Material get(Shader s, Texture alphatexture)
	{
		if (alphatexture == null)
			return get(s);
		// s: key, alpha: new key
		if (dict2 == null)
			dict2 = new Dictionary<string, Dictionary<string, System.WeakReference>>();
		if (dict2.ContainsKey(s.name))
		{
			// A cache hit is configured again; configure only enables keywords and sets _AlphaTex,
			// so repeating it leaves the same state.
			Material m = get(alphatexture.name, dict2[s.name], s);
			configure(m, alphatexture);
			return m;
		}
		else {
			var newdict = new Dictionary<string, System.WeakReference>();
			dict2.Add(s.name, newdict);
			Material newm = newM(s, alphatexture);
			newdict.Add(alphatexture.name, new System.WeakReference(newm));
			return newm;
		}
	}
	public static Material SetMat(MaskableGraphic m, Shader s)
	{
		Material newM = get(s);
		newM = new Material(newM);
		m.material = newM;
		return newM;
	}
	public static Material SetMat(MaskableGraphic m, Shader s, Texture alphatexture)
	{
		Material newM = get(s, alphatexture);
		// With an alpha texture the graphic receives the cached instance itself, shared by every
		// caller with the same shader and texture names.
		if( alphatexture == null )
			newM = new Material(newM);
		m.material = newM;
		return newM;
	}
}
