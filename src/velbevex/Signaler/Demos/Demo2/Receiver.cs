namespace velbevex.Signaler.Demos.Demo2
{
	using velbevex.Signaler.Core;

	using UnityEngine;

	/// <summary>
	/// A cube that takes the colour of each CubeUpdate that reaches its group and logs its text. It
	/// subscribes in Awake, so Instantiate has registered it before SetGroup is called.
	/// </summary>
	public class Receiver : MonoBehaviour, ISubscriber
	{
		MessageSubscription<CubeUpdate>	_subscription;

		void Awake ()
		{
			_subscription = Signaler.Instance.Subscribe<CubeUpdate> (this, OnHandleCubeUpdate);
		}

		/// <summary>
		/// Null leaves the receiver in no group, so only broadcasts without a group reach it.
		/// </summary>
		public void SetGroup (long? group)
		{
			_subscription.Group = group;
		}

		private bool OnHandleCubeUpdate (CubeUpdate signal)
		{
			GetComponent<Renderer> ().material.color = signal.color;

			Debug.Log (name + " (group " + _subscription.Group + ") handles signal. Message: " + signal.text);

			return true;	//signal is consumed
		}

		void OnDestroy ()
		{
			_subscription.UnSubscribe ();
		}
	}
}
