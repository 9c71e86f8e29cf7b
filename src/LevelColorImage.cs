/*
 * Adds nothing to LevelImage; only its type differs, so it behaves exactly like one.
 */
using UnityEngine;

public class LevelColorImage : LevelImage
{
	
}
