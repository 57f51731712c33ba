/*
 * Sends its cubeUpdate signal each frame a key is pressed. U sends it with a null group, and a
 * top-row or keypad digit from 0 to 6 sends it with that digit as the group.
 */
namespace velbevex.Signaler.Demos.Demo2
{
	using velbevex.Signaler.Core;

	using UnityEngine;

	public class Sender : MonoBehaviour, IBroadcaster
	{
		public CubeUpdate	cubeUpdate;

		// Update is called once per frame
		void Update ()
		{
			if(Input.GetKeyDown (KeyCode.U))
			{
				Broadcast (null);
			}

			// The digit checks form an else-if chain, so only the lowest digit pressed in a frame
			// is sent. U is checked on its own, so U and a digit can both send in the same frame.
			if(
					Input.GetKeyDown (KeyCode.Alpha0)
					|| Input.GetKeyDown (KeyCode.Keypad0)
			)
			{
				Broadcast (0);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha1)
					|| Input.GetKeyDown (KeyCode.Keypad1)
			)
			{
				Broadcast (1);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha2)
					|| Input.GetKeyDown (KeyCode.Keypad2)
			)
			{
				Broadcast (2);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha3)
					|| Input.GetKeyDown (KeyCode.Keypad3)
			)
			{
				Broadcast (3);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha4)
					|| Input.GetKeyDown (KeyCode.Keypad4)
			)
			{
				Broadcast (4);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha5)
					|| Input.GetKeyDown (KeyCode.Keypad5)
			)
			{
				Broadcast (5);
			}
			else if(
					Input.GetKeyDown (KeyCode.Alpha6)
					|| Input.GetKeyDown (KeyCode.Keypad6)
			)
			{
				Broadcast (6);
			}
		}

		/// <summary>
		/// The group value goes with every broadcast of the same cubeUpdate field.
		/// </summary>
		void Broadcast(long? group)
		{
			Signaler.Instance.Broadcast (this, cubeUpdate, group);
		}
	}
}
