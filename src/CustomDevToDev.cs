/*
 * Empty handlers for push-notification events: a received payload, an opened message with its
 * button, and token success or failure. Each body is empty, so these events change nothing.
 */
using System.Collections;
using System.Collections.Generic;
using DevToDev;
using UnityEngine;

public class CustomDevToDev : MonoBehaviour
{
    public void PushReceived(IDictionary<string, string> pushAdditionalData)
    {

    }
    public void PushOpened(PushMessage pushMessage, ActionButton actionButton)
    {

    }
    public void PushTokenFailed(string error)
    {

    }
    public void PushTokenReceived(string pushToken)
    {

    }
}
