/*
 * Relays the FSM's Activate call as the configured message to another GameObject.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SendMessageOnActivate : MonoBehaviour
{
    public GameObject messagee;
    public String message;

    public void Activate()
    {
        messagee.SendMessage(message);
    }
}
