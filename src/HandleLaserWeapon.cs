/*
 * Drives a laser attached to the player for a fixed time. Init reparents it, sets its scale and
 * requests a weapon override whose start callback activates the object and its loop sound.
 * LateUpdate then counts down on the mode's clock. Stop releases the override, hides the object,
 * stops the sound and calls onEnd.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(plasmaSize))]		
public class HandleLaserWeapon : MonoBehaviour
{
	private RectTransform __rect;
	private plasmaSize __plasma;

	[SerializeField]
	private RefAudioClip _loopSound;

	private System.Action _onEnd;
	private PapierAMusique.Mode _mode;

	private float _timeLeft;


	//*********

	public void Preload()
	{
		SoundEventManager.I.Preload(_loopSound);
	}


	private RectTransform rect
	{
		get
		{
			if(__rect == null)
			{
				__rect = GetComponent<RectTransform>();
			}
			return __rect;
		}
	}
	private plasmaSize plasma
	{
		get
		{
			if(__plasma == null)
			{
				__plasma = GetComponent<plasmaSize>();
			}
			return __plasma;
		}
	}

	public void Init(float duration,PapierAMusique.Mode mode,System.Action onEnd,Color color,float scale)
	{
		SetParent();

		plasma.SetScale(scale);

		_timeLeft = duration;
		_mode = mode;
		_onEnd = onEnd;

		GlobalWeapons.I.StartOverrideWeapon(StartLaser,true,color,duration);
	}

	private void StartLaser()
	{
		gameObject.SetActive(true);
		SoundEventManager.I.PlayLoop(_loopSound);
		Actualize();
	}


	private void SetParent()
	{
		Transform t = Player.Current.extendedWeaponsContainer.transform.parent;
		// Passing false keeps the local position, rotation and scale relative to the new parent.
		transform.SetParent(t,false);

		plasma.ResetPlayerBuffer();
	}

	private void LateUpdate()
	{
		Actualize();
	}

	private void Actualize()
	{
		_timeLeft -= PapierAMusique.I(_mode).deltaTime;
		if(_timeLeft <= 0f)
		{
			Stop(true);
		}
	}

	public void Stop(bool doWingsAnim)
	{
		GlobalWeapons.I.StopOverrideWeapon(null,doWingsAnim);
		// Deactivating the object also ends LateUpdate, so the countdown does not call Stop again.
		gameObject.SetActive(false);
		SoundEventManager.I.StopLoop(_loopSound);

		if(_onEnd != null)
		{
			_onEnd();
		}
	}


}
