/*
 * Serializable pair of sprites for an avatar's active and inactive looks.
 */
using System;
using UnityEngine;


[Serializable]
public class PlayerAvatarScore
{
    public Sprite Active;
    public Sprite InActive;
}
