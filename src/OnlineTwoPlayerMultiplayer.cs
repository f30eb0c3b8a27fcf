/*
 * Adds no members of its own to TwoPlayerEndlessLevel.
 */
using UnityEngine;

public class OnlineTwoPlayerMultiplayer : TwoPlayerEndlessLevel
{
}
