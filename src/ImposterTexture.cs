/*
 * Holds an imposter render texture's placement, owner and usage times, and estimates its memory
 * from size.
 */
using UnityEngine;

[System.Serializable]
public class ImposterTexture {
	public int size;
	public RenderTexture texture;
	public ImposterProxy owner;
	public int x, y, h, w;
	public int createdTime;
	public int lastUsedTime;
	
	
	public float getMemoryAmount() {
		return 4.0f * 3 * (size * size) / 1048576.0f;
	}
}
