/*
 * A plain subscriber that registers for SaySomething in its constructor and logs each signal with
 * its own name.
 */
namespace velbevex.Signaler.Demos.Demo1
{
	using UnityEngine;
	using velbevex.Signaler.Core;

	public class Receiver : ISubscriber
	{
		string _name;

		public Receiver(string name)
		{
			_name = name;

			Signaler.Instance.Subscribe<SaySomething> (this, OnHandleSaySomething);
		}

		private bool OnHandleSaySomething (SaySomething signal)
		{
			Debug.Log(_name + " handles signal. Message: " + signal.text);

			return true;    //signal is consumed
		}
	}
}
