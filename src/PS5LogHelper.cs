/*
 * Writes messages to the Unity log with a fixed tag prefix.
 */
using UnityEngine;
using System;


public class PS5LogHelper
{
    public static void LogTaggedMessage(string message)
    {
        String newMessage = "[UNITY LOG] " + message;
        Debug.Log(newMessage);
    }
}
