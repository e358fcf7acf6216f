/*
 * Each frame turns every on-screen bullet of bm toward the player, but only while the player lies
 * within 90° either side of its heading. It turns at 2π per second of the bullet clock, capped at
 * the full angle.
 */
using UnityEngine;

public class AngleCorrecteurToPlayer : MonoBehaviour
{
	public BulletMoverDirection bm;

	void Update()
	{
		float speed = Mathf.Min(1f,bm.bullets.papierAMusique.deltaTime*Mathf.PI*2f);
		for(int i = 0; i < bm.bullets.count; i++)
		{
			Vector2 pos = bm.bullets.bullets[i].center;
			if(pos.x >= 0f && pos.x <= 1f && pos.y >= 0f && pos.y <= 1f)
			{
				float angular_cur = Mathf.Atan2(bm.directions[i].y,bm.directions[i].x);
				
				Player player = Player.Current;
				Vector2 toplayer = bm.bullets.to01Position(player.transform.localPosition);


				Vector2 d = toplayer - pos;
				float angular = Mathf.Atan2(d.y,d.x) - angular_cur;
				angular = (Mathf.PI*2f + angular)%(Mathf.PI*2f);

				if(angular > Mathf.PI)
				{
					angular = angular - Mathf.PI*2f;
				}

				if(Mathf.Abs(angular) < 0.5f*Mathf.PI)
				{
					AngleCorrecteur.tourne(bm,i,angular,speed);
				}
			}

		}
	}
}
