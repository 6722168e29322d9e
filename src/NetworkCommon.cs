/*
 * Declares a callback type that receives a Unity WWW object.
 */
using UnityEngine;
using UnityEngine.Networking;

public delegate void WWWCallback (WWW www);
