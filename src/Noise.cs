using UnityEngine;

/// <summary>
/// 2D Perlin noise over a size×size lattice of random gradients (wrapping), seeded so the same seed
/// gives the same field.
/// </summary>
public class Noise
{
    int size;
    Vector2[] gradients;

    public Noise(int size, int seed)
    {
        this.size = size;
        gradients = new Vector2[size * size];
        var rnd = new System.Random(seed);
        for (int i = 0; i < gradients.Length; i++)
        {
            float a = (float)(rnd.NextDouble() * 2 * Mathf.PI);
            gradients[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
        }
    }

    Vector2 gradient(int x, int y)
    {
        x %= size; if (x < 0) x += size;
        y %= size; if (y < 0) y += size;
        return gradients[y * size + x];
    }

    float dot(int ix, int iy, float x, float y)
    {
        Vector2 g = gradient(ix, iy);
        return g.x * (x - ix) + g.y * (y - iy);
    }

    static float fade(float t)
    {
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    /// <summary>
    /// Noise at (x, y), in about -1..1; 0 on lattice points.
    /// </summary>
    public float perlin(float x, float y)
    {
        int x0 = Mathf.FloorToInt(x);
        int y0 = Mathf.FloorToInt(y);
        float u = fade(x - x0);
        float v = fade(y - y0);
        float a = Mathf.Lerp(dot(x0, y0, x, y), dot(x0 + 1, y0, x, y), u);
        float b = Mathf.Lerp(dot(x0, y0 + 1, x, y), dot(x0 + 1, y0 + 1, x, y), u);
        // Unit gradients give at most sqrt(2)/2 in magnitude; scaled to about -1..1.
        return Mathf.Lerp(a, b, v) * 1.41421356f;
    }
}
