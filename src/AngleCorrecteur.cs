/*
 * Bends the headings of bm's bullets toward bullets of targets each frame. For each on-screen
 * bullet it picks the target needing the smallest turn within a ±45° cone, and the shared rotation
 * step tourne is also used by AngleCorrecteurToPlayer.
 */
using UnityEngine;

public class AngleCorrecteur : MonoBehaviour
{
	public BulletMoverDirection bm;
	public BulletMover targets;

	void Update()
	{
		// Turn fraction, clamped to 1: a deltaTime of 0.004 gives 0.75, and above about 0.0053 the
		// whole angle is turned.
		float speed = Mathf.Min(1f,bm.bullets.papierAMusique.deltaTime*Mathf.PI*60f);
		for(int i = 0; i < bm.bullets.count; i++)
		{
			Vector2 pos = bm.bullets.bullets[i].center;
			if(pos.x >= 0f && pos.x <= 1f && pos.y >= 0f && pos.y <= 1f)
			{
				float mindist = float.PositiveInfinity;
				int mintar = -1;

				float minangular = 10000f;

				float angular_cur = Mathf.Atan2(bm.directions[i].y,bm.directions[i].x);

				for(int j = 0; j < targets.bullets.count; j++)
				{
					Vector2 d = targets.bullets.bullets[j].center - pos;
					float angular = Mathf.Atan2(d.y,d.x) - angular_cur;

					// Wraps the difference into (-π, π]: a raw 6 stays 6 after the modulo, then
					// becomes 6 - 2π ≈ -0.28, the shorter turn.
					angular = (Mathf.PI*2f + angular)%(Mathf.PI*2f);

					if(angular > Mathf.PI)
					{
						angular = angular - Mathf.PI*2f;
					}
					if(Mathf.Abs(angular) > 0.5f*Mathf.PI*0.5f)
					{
						continue;
					}


					float dist = d.sqrMagnitude;

					if(Mathf.Abs(angular) < Mathf.Abs(minangular))
					{
							mindist = dist;
							mintar = j;
							minangular = angular;
					}
				}

				if(mintar == -1)
				{
					continue;
				}

				tourne(bm,i,minangular,speed);
			}

		}
	}

	public static void tourne(BulletMoverDirection bm,int i,float angular,float dt)
	{
		// Rotates the heading by angle × dt with a 2D rotation; the stored angular is offset by a
		// quarter turn from the heading.
		angular *= dt;
		float cos = Mathf.Cos(angular);
		float sin = Mathf.Sin(angular);

		bm.directions[i] = new Vector2(bm.directions[i].x*cos - bm.directions[i].y*sin,
								bm.directions[i].y*cos + bm.directions[i].x*sin);

		bm.bullets.bullets[i].angular = Mathf.Atan2(bm.directions[i].y,bm.directions[i].x) - 0.5f*Mathf.PI;

	}

}
