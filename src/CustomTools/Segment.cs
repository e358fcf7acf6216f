/*
 * Plain 2D line segment value type from A to B, with its two difference vectors and Euclidean
 * length; Direction returns the same B − A as delta, not normalized.
 */
namespace CustomTools
{
    using UnityEngine;

    public struct Segment
    {
        public Vector2 A;
        public Vector2 B;

        public Segment(Segment segment)
        {
            this.A = segment.A;
            this.B = segment.B;
        }

        public Segment(Vector2 a, Vector2 b)
        {
            this.A = a;
            this.B = b;
        }

        public Vector2 negativeDelta
        {
            // Points from B back to A, the reverse of delta.
            get { return new Vector2(this.A.x - this.B.x, this.A.y - this.B.y); }
        }
        public Vector2 delta
        {
            get { return new Vector2(this.B.x - this.A.x, this.B.y - this.A.y); }
        }

        public float Length()
        {
            float x = this.delta.x, y = this.delta.y;
            return Mathf.Sqrt(x * x + y * y);
        }

        public Vector2 Direction
        {
            get { return this.B -this.A ; }
        }
    }
}
