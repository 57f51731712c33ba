/*
 * Subscribes to MySignal on Awake and logs each received signal's message together with this
 * object's name.
 */
using UnityEngine;
using velbevex.Signaler.Core;


public class Receiver : MonoBehaviour, ISubscriber
{
    void Awake()
    {
        Signaler.Instance.Subscribe<MySignal>(this, OnMySignal);
    }

    private bool OnMySignal(MySignal signal)
    {
        Debug.Log(name + " received signal. Message = '" + signal.message + "'");
        return true;
    }
}
