/*
 * Indexes bullets in a quadtree so overlap queries skip distant cells. Rebuild computes each live
 * bullet's box into boxes, stored by bullet index, then pushes the index down from the root into
 * the child that fully contains the box. A box crossing a child edge stays in the parent. A leaf
 * holding more than Split items splits into four, down to MaxDepth. find then walks only the cells
 * that overlap the query and tests each stored box.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spatial index of the bullets of one set, rebuilt by its mover each frame. Each bullet is kept
/// with its bounding box (radius = contentSize * size, x scaled by rewidth) in the smallest cell that holds it.
/// </summary>
public class QuadTree {
    const int MaxDepth = 6;
    const int Split = 8;

    class Node {
        public Rect r;
        public int depth;
        public List<int> items = new List<int>();
        public Node[] kids;
        public Node(Rect r, int depth) { this.r = r; this.depth = depth; }
    }

    readonly Bullets b;
    Node root;
    Rect[] boxes = new Rect[0];

    public QuadTree(Bullets b) {
        this.b = b;
    }

    public void Clear() {
        root = null;
    }

    /// <summary>Indexes the live bullets inside bounds.</summary>
    public void Rebuild(Rect bounds) {
        root = new Node(bounds, 0);
        b.Fit(ref boxes);
        for (int i = 0; i < b.count; i++) {
            Bullets.BulletData d = b.bullets[i];
            float r = b.s[d.sprite].contentSize * d.size;
            // Only the horizontal half-width is scaled by rewidth. For example, r 2 and rewidth
            // 1.5 give a box 6 wide and 4 tall.
            float rx = r * b.rewidth;
            boxes[i] = new Rect(d.center.x - rx, d.center.y - r, 2 * rx, 2 * r);
            Insert(root, i);
        }
    }

    void Insert(Node n, int i) {
        while (true) {
            if (n.kids == null) {
                n.items.Add(i);
                // The ninth item triggers a split, and nodes at depth 6 never split, so their
                // lists grow without limit.
                if (n.items.Count > Split && n.depth < MaxDepth) Divide(n);
                return;
            }
            Node k = KidFor(n, boxes[i]);
            if (k == null) {
                n.items.Add(i);
                return;
            }
            n = k;
        }
    }

    void Divide(Node n) {
        float w = n.r.width / 2, h = n.r.height / 2;
        n.kids = new Node[] {
            new Node(new Rect(n.r.x, n.r.y, w, h), n.depth + 1),
            new Node(new Rect(n.r.x + w, n.r.y, w, h), n.depth + 1),
            new Node(new Rect(n.r.x, n.r.y + h, w, h), n.depth + 1),
            new Node(new Rect(n.r.x + w, n.r.y + h, w, h), n.depth + 1)
        };
        List<int> old = n.items;
        n.items = new List<int>();
        // Items already held are passed on to the quarters; those crossing a quarter edge stay in
        // n, and Insert may split a quarter again.
        foreach (int i in old) {
            Node k = KidFor(n, boxes[i]);
            if (k == null) n.items.Add(i); else Insert(k, i);
        }
    }

    static Node KidFor(Node n, Rect box) {
        foreach (Node k in n.kids) {
            if (box.xMin >= k.r.xMin && box.xMax <= k.r.xMax && box.yMin >= k.r.yMin && box.yMax <= k.r.yMax) return k;
        }
        return null;
    }

    /// <summary>Writes the indices of the bullets whose box overlaps area (at most result.Length).</summary>
    public void find(Rect area, int[] result, out int count) {
        count = 0;
        if (root != null) Find(root, area, result, ref count);
    }

    void Find(Node n, Rect area, int[] result, ref int count) {
        foreach (int i in n.items) {
            // Matches past result.Length are dropped silently, and indices at or above the current
            // count are skipped.
            if (count < result.Length && i < b.count && boxes[i].Overlaps(area)) result[count++] = i;
        }
        if (n.kids == null) return;
        foreach (Node k in n.kids) {
            if (k.r.Overlaps(area)) Find(k, area, result, ref count);
        }
    }
}
