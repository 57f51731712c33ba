/*
 * On Start, creates two receivers, then broadcasts one SaySomething signal carrying a text
 * message.
 */
namespace velbevex.Signaler.Demos.Demo1
{
	using velbevex.Signaler.Core;

	using UnityEngine;

	public class Demo1 : MonoBehaviour, IBroadcaster
	{
		void Start ()
		{
			new Receiver ("Receiver 1");

			new Receiver ("Receiver 2");

			Signaler.Instance.Broadcast (this, new SaySomething { text = "Hello World!" });
		}
	}
}
