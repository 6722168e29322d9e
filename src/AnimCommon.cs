/*
 * Declares AnimCallback, a callback type that takes no arguments and returns nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public delegate void AnimCallback ();
