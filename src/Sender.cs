using UnityEngine;
using velbevex.Signaler.Core;


/// <summary>
/// Broadcasts once in Start, after receivers have subscribed in Awake.
/// </summary>
public class Sender : MonoBehaviour, IBroadcaster
{
    // Send an exchanged message upon starting
    void Start()
    {
        // Create a signal by instantiation
        MySignal signal = new MySignal() { message = "Hello World!" };

        // Broadcast the signal
        Signaler.Instance.Broadcast<MySignal>(this, signal);
    }
}
