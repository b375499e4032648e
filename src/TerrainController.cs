/*
 * Edits a Terrain's texture weights and heights inside a world-space circle and undoes all edits
 * when destroyed. Awake runs ComponentReference.Init, then copies the full heightmap and alphamap,
 * and OnDestroy writes those copies back. SetAlphaMap and SetHeightMap convert the circle's bounds
 * to sample indices with the helper conversions, read only that clamped block, apply a caller's
 * function to each sample within radius and write the block back.
 */
using System;
using UnityEngine;

/// <summary>
/// Controls terrain textures and heightmap.
/// sets alphaMap value layerIndex z location x,y
/// TerrainController terrainController;
/// terrainController.SetAlphaMap(Vector3 position, float radius, TerrainController.AlphaFunc alphaFunc, 0);
/// alphaFunc(float dist, float alpha) return alphaChange;
/// sets heightMap value z location x,y
/// </summary>
public class TerrainController : MonoBehaviour
{
    public string[] TextureNames;

    #region Components

    [ComponentReference]
    Terrain Terrain;

    #endregion

    #region Backup
    /// <summary>
    /// Full copies taken in Awake and restored in OnDestroy, so edits do not persist in the
    /// TerrainData.
    /// </summary>
    float[,] OldHeightMap;
    float[,,] OldAlphaMap;
    #endregion

    #region Public

    public int GetLayerIndexByName(string name)
    {
        for (int index = 0; index < TextureNames.Length; ++index)
        {
            if (TextureNames[index] == name)
            {
                return index;
            }
        }
        // -1 when no entry matches; that value is not a valid layer index for SetAlphaMap.
        return -1;
    }

    void TouchHeightMap()
    {
        Terrain terrain = Terrain;
        float[,] oldHeight = terrain.terrainData.GetHeights(0, 0, 0, 0);
        terrain.terrainData.SetHeights(0, 0, oldHeight);
    }

    /// <summary>
    /// Receives the horizontal distance from the center and the layer's current weight, and returns
    /// its new weight.
    /// </summary>
    public delegate float AlphaFunc(float dist, float alpha);

	public void SetAlphaMap(Vector3 position, float radius, AlphaFunc alphaFunc, int layerIndex)
    {
		TerrainData terrainData = Terrain.terrainData;
		Vector3 topLeft = WorldToAlphaPosition(new Vector3(position.x - radius, position.y, position.z - radius));
		Vector3 bottomRight = WorldToAlphaPosition(new Vector3(position.x + radius, position.y, position.z + radius));

		// Floor and ceiling widen the block to whole samples and the clamps keep it in the map, so
		// a circle hanging off the edge edits only its inside part.
		int minX = Math.Max(0, Mathf.FloorToInt(topLeft.x));
		int minY = Math.Max(0, Mathf.FloorToInt(topLeft.z));
		int maxX = Math.Min(terrainData.alphamapWidth - 1, Mathf.CeilToInt(bottomRight.x));
		int maxY = Math.Min(terrainData.alphamapHeight - 1, Mathf.CeilToInt(bottomRight.z));
		// The returned array is indexed [y, x, layer], hence the swapped indices below.
		float[,,] alphaMap = terrainData.GetAlphamaps(minX, minY, maxX - minX + 1, maxY - minY + 1);

		for (int x = minX; x <= maxX; ++x)
        {
			for (int y = minY; y <= maxY; ++y)
            {
				Vector3 localPos = AlphaToWorldPosition(new Vector3(x, 0, y));
				// The sample takes the center's height, so distance is measured in the horizontal
				// plane only.
				localPos.y = position.y;
				float dist = Vector3.Distance(position, localPos);
				if (dist <= radius)
				{
					float oldAlpha = alphaMap[y - minY, x - minX, layerIndex];
					float alpha = alphaFunc(dist, oldAlpha);
					// Other layers are scaled so weights still sum to 1 if they did: old 0.5 and
					// new 0.8 give factor 0.2 / 0.5 = 0.4, so other weights totalling 0.5 become
					// 0.2. An old weight of 1 gives factor 0.
					float changeFactor = oldAlpha < 1 ? (1 - alpha) / (1 - oldAlpha) : 0;
					for (int layer = 0; layer < terrainData.alphamapLayers; ++layer)
                    {
						if (layer == layerIndex)
                        {
							alphaMap[y - minY, x - minX, layer] = alpha;
						} else
                        {
							alphaMap[y - minY, x - minX, layer] = alphaMap[y - minY, x - minX, layer] * changeFactor;
                        }
					}
				}
			}
		}

		// Writes the edited block back at the same offset it was read from.
		terrainData.SetAlphamaps(minX, minY, alphaMap);
	}

	/// <summary>
	/// Receives the distance from the center and the sample's current world height, and returns the
	/// new world height.
	/// </summary>
	public delegate float DistanceFunc(float dist, float height);

	public void SetHeightMap(Vector3 position, float radius, DistanceFunc distFunc)
    {
		TerrainData terrainData = Terrain.terrainData;
		Vector3 topLeft = WorldToHeightPosition(new Vector3(position.x - radius, 0, position.z - radius));
		Vector3 bottomRight = WorldToHeightPosition(new Vector3(position.x + radius, 0, position.z + radius));

		int minX = Math.Max(0, Mathf.FloorToInt(topLeft.x));
		int minY = Math.Max(0, Mathf.FloorToInt(topLeft.z));
		int maxX = Math.Min(terrainData.heightmapWidth - 1, Mathf.CeilToInt(bottomRight.x));
		int maxY = Math.Min(terrainData.heightmapHeight - 1, Mathf.CeilToInt(bottomRight.z));
		float[,] heightMap = terrainData.GetHeights(minX, minY, maxX - minX + 1, maxY - minY + 1);

		for (int x = minX; x <= maxX; ++x)
        {
			for (int y = minY; y <= maxY; ++y)
            {
				Vector3 localPos = HeightToWorldPosition(new Vector3(x, 0, y));
				// The sample gets its real surface height, so unlike SetAlphaMap the distance is
				// 3D and only samples whose surface lies inside a sphere change.
				localPos.y = heightMap[y - minY, x - minX] * terrainData.size.y + gameObject.transform.position.y;
				float dist = Vector3.Distance(position, localPos);
				if (dist <= radius)
				{
					float newValue = distFunc(dist, localPos.y);
					// Converts world height back to the normalized heightmap value; e.g. terrain
					// at y 0 with height 600 stores world height 150 as 0.25.
					heightMap[y - minY, x - minX] = (newValue - gameObject.transform.position.y)/ terrainData.size.y;
				}
			}
		}

		terrainData.SetHeights(minX, minY, heightMap);
	}

	public void SetHeightMap(Vector3 position, float radius, float amount)
	{
		// Puts every sample within radius at world height amount.
		SetHeightMap(position, radius, (d, h) => amount);
	}
		
	public void ShiftHeightMap(Vector3 position, float radius, float amount)
	{
		// Raises each sample within radius by amount world units, or lowers it for a negative
		// amount.
		SetHeightMap(position, radius, (d, h) => h + amount);
	}
    #endregion

    #region Helpers

    public Vector3 TerrainToWorldPosition(Vector3 position)
    {
		Vector3 size = Terrain.terrainData.size;
		Vector3 myPos = gameObject.transform.position;
		return Vector3.Scale(size, position) + myPos;
    }

    public Vector3 WorldToTerrainPosition(Vector3 position)
    {
		Vector3 size = Terrain.terrainData.size;
		Vector3 myPos = gameObject.transform.position;
		// Subtracts the terrain origin, then divides by size, giving 0 to 1 across the terrain.
		return Vector3.Scale(new Vector3(1/size.x, 1/size.y, 1/size.z), position - myPos);
    }

	public Vector3 TerrainToHeightPosition(Vector3 position)
	{
		// inverse HeightToTerrainPosition
		TerrainData terrainData = Terrain.terrainData;
		return new Vector3(position.x * terrainData.heightmapWidth, position.y, position.z * terrainData.heightmapHeight);
	}

	public Vector3 WorldToHeightPosition(Vector3 position)
	{
		// inverse HeightToWorldPosition
		TerrainData terrainData = Terrain.terrainData;
		position = WorldToTerrainPosition(position);
		return new Vector3(position.x * terrainData.heightmapWidth, position.y, position.z * terrainData.heightmapHeight);
	}

	public Vector3 WorldToAlphaPosition(Vector3 position)
    {
        // inverse AlphaToWorldPosition
		TerrainData terrainData = Terrain.terrainData;
        position = WorldToTerrainPosition(position);
		// Example: terrain origin x 100, size 500 and alphamap width 512 map world x 350 to (250 /
		// 500) * 512 = 256.
		return new Vector3(position.x * terrainData.alphamapWidth, position.y, position.z * terrainData.alphamapHeight);
    }

    public Vector3 AlphaToWorldPosition(Vector3 position)
    {
        // inverse WorldToAlphaPosition
		TerrainData terrainData = Terrain.terrainData;
		position = new Vector3(position.x / terrainData.alphamapWidth, position.y, position.z / terrainData.alphamapHeight);
        return TerrainToWorldPosition(position);
    }

    // TerrainData: A coordinate is used that extends from 0,0 to 1,1, regardless of the heightmap dimensions.
    public Vector3 HeightToTerrainPosition(Vector3 position)
    {
        // inverse TerrainToHeightPosition
		TerrainData terrainData = Terrain.terrainData;
		return new Vector3(position.x / terrainData.heightmapWidth, position.y, position.z / terrainData.heightmapHeight);
    }

    public Vector3 HeightToWorldPosition(Vector3 position)
    {
        // inverse WorldToHeightPosition
		TerrainData terrainData = Terrain.terrainData;
        Vector3 normalizedPos = new Vector3(position.x / terrainData.heightmapWidth, position.y, position.z / terrainData.heightmapHeight);
        return TerrainToWorldPosition(normalizedPos);
    }
    #endregion

    #region Initialization

    void BackupTerrainData()
    {
		TerrainData terrainData = Terrain.terrainData;
		OldHeightMap = terrainData.GetHeights(0, 0, terrainData.heightmapWidth, terrainData.heightmapHeight);
		OldAlphaMap = terrainData.GetAlphamaps(0, 0, terrainData.alphamapWidth, terrainData.alphamapHeight);
    }

	void RestoreTerrainData()
	{
		TerrainData terrainData = Terrain.terrainData;
		terrainData.SetHeights(0, 0, OldHeightMap);
		terrainData.SetAlphamaps(0, 0, OldAlphaMap);
	}

	void OnDestroy()
	{
		RestoreTerrainData();
	}

    void Awake()
    {
        ComponentReference.Init (this);
		// Backup runs after ComponentReference.Init, since it reads Terrain.
		BackupTerrainData();
    }
    #endregion
}
