/*
 * On Start, creates three receivers with no group, then one receiver for each group from 0 to 6
 * and a second one for each even group, giving 3 + 7 + 4 = 14 receivers.
 */
namespace velbevex.Signaler.Demos.Demo2
{
	using UnityEngine;

	public class ReceiverCreator : MonoBehaviour
	{
		public Receiver	receiverPrefab;

		void Start ()
		{
			for(int i = 0; i < 3; i++)
			{
				Create (null);
			}

			for(long group = 0; group <= 6; group++)
			{
				Create (group);

				if(group % 2 == 0)	//every other group add a second receiver
				{
					Create (group);
				}
			}
		}

		void Create (long? group)
		{
			Receiver receiver = (Receiver) Instantiate (receiverPrefab);
			receiver.SetGroup (group);
		}
	}
}
