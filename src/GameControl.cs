/*
 * Exposes one shared GameControl instance through the static field main.
 */
using DG.Tweening;
using UnityEngine;

public class GameControl
{

    public static GameControl main = new GameControl();

}
