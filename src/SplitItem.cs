/*
 * Runs a coroutine on GlobalWeapons for _duration on the mode's clock. It sweeps a point from the
 * player straight up to the top edge and pushes every bullet of _targets sideways away from that
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SplitItem : WeaponItem
{

	[SerializeField]
	private BulletMoverDirection[] _targets;
	[SerializeField]
	private float _duration = 2f;
	[SerializeField]
	private float _strength = 0.05f;
	[SerializeField,Header("Progression")]
	private int _scaleTimePerlevel;
	[SerializeField]
	private float _rangePerTier;

	protected override void OnAction(int level,int tier)
	{
		base.OnAction(level,tier);
		
		Vector2 position = Player.Current.center01;

		GlobalWeapons.I.StartCoroutine(SplitIE(position));
	}

	private IEnumerator SplitIE(Vector2 playerPos)
	{
		float start = PapierAMusique.I(_mode).time;

		while( PapierAMusique.I(_mode).time - start < _duration)
		{
			float f = Mathf.Clamp01((PapierAMusique.I(_mode).time - start)/_duration);

			// Halfway through, with the player at y 0.2, the point is at y 0.6.
			Vector2 position = new Vector2(playerPos.x,playerPos.y + (1f - playerPos.y)*f);

			foreach(BulletMoverDirection bullets in _targets)
			{
				int i = bullets.bullets.count - 1;
				while(i >= 0)
				{
					Vector2 vec = bullets.bullets.bullets[i].center - position;
					float d = vec.magnitude;
					// Inverse-cube falloff: a distance of 0.1 gives 1000 and 0.2 gives 125. The
					// scale by (1, 0) below keeps only the horizontal part.
					float force = 1f/(d*d*d);

					bullets.Move(i, force*Vector2.Scale(new Vector2(1f,0f),vec)*_strength*PapierAMusique.I(_mode).deltaTime);

					--i;
				}
			}

			yield return false;
		}
	}
}
