/*
 * Declares a callback type that receives a list of Unity sprites.
 */
using System.Collections.Generic;

public delegate void ThemeLoaderCardfacesCallback (List<UnityEngine.Sprite> cardfaces);
