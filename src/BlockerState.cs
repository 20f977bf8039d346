/*
 * Two named states valued 1 and 2, so a default zero matches neither.
 */
using UnityEngine;

public enum BlockerState
{
    Init = 1,
    Active = 2,
}
