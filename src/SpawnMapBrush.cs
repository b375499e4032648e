/*
 * Asset describing one placeable unit: its ident, cost, and footprint in editor cells, with a
 * display colour taken from its material, or white when it has none.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpawnMapBrush", menuName = "Spawn map brush")]
public class SpawnMapBrush : ScriptableObject {
	public SpawnableUnitIdent UnitIdent;
	public string Name;
	public string Description;
	public Material UnitMaterial;
	public Color _Color { get { return (UnitMaterial != null) ? UnitMaterial.color : Color.white; } }
	public int Width = 1;
	public int Height = 1;
    public int Cost = 100;
}
