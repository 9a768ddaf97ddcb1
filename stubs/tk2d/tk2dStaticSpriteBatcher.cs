// Stand-in for 2D Toolkit's tk2dStaticSpriteBatcher (many static sprites drawn as one mesh) and its
// tk2dBatchedSprite entries. Nothing is drawn: each batched sprite keeps its colour, and ForceBuild,
// which would rebuild the mesh from them, has nothing to rebuild.
using UnityEngine;

public class tk2dStaticSpriteBatcher : MonoBehaviour
{
	public tk2dBatchedSprite[] batchedSprites = new tk2dBatchedSprite[0];

	public void ForceBuild()
	{
	}
}

public class tk2dBatchedSprite
{
	public Color color = Color.white;
}
