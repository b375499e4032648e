/*
 * Tags a painted pixel with its map entry so erasing can find it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMapPainterPixel : MonoBehaviour
{
    public SpawnMapEditor.Entry MapEntry;
}
