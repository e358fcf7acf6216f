/*
 * Component exposing one inspector-set key binding, ActiveWeapon, with no behaviour of its own.
 */
using UnityEngine;

	public class PcController:MonoBehaviour
	{
		
		
		
		public KeyCode ActiveWeapon ;
		
		
				
	}
