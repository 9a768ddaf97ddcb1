using UnityEngine;
using System;
using System.Collections.Generic;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;

/// <summary>
/// Holds the cube configs (CubesConfig.xml) and makes and removes the board's cubes and their scene objects
/// </summary>
public class CubeManager : MonoBehaviour
{
	public static CubeManager inst;

	//======== Inspector parameters ==============
	public Transform[] cubePrefabs;	// one per CubeType, in CubeType order

	public Dictionary<CubeType, CubeConfig> cubeConfigList;
	public List<GenericCube> cubeList;

	private SpawnPool cubePool;

	void Awake()
	{
		inst = this;
		cubeList = new List<GenericCube>();
		LoadCubeConfig();
	}

	void LoadCubeConfig()
	{
		cubeConfigList = new Dictionary<CubeType, CubeConfig>();
		string data = XML.LoadAppBundleXML("CubesConfig.xml");
		CubesConfigData configData = XML.DeserializeObject(data, "CubesConfigData") as CubesConfigData;
		foreach (CubeConfig config in configData.cubesConfig)
		{
			cubeConfigList[(CubeType)Enum.Parse(typeof(CubeType), config.Name)] = config;
		}
	}

	/// <summary>
	/// The tile layer (TileLayer) a cube type sits in
	/// </summary>
	int GetLayer(CubeType type)
	{
		return (int)(TileLayer)Enum.Parse(typeof(TileLayer), cubeConfigList[type].TileLayer);
	}

	/// <summary>
	/// The game screen's cube pool under "3_Cubes" (made again when the last one went with its scene)
	/// </summary>
	SpawnPool GetCubePool()
	{
		if (cubePool == null)
		{
			cubePool = PoolManager.Pools.Create("CubePool");
			cubePool.transform.parent = GameObject.Find("3_Cubes").transform;
			cubePool.transform.localPosition = Vector3.zero;
			cubePool.transform.localScale = Vector3.one;
			cubeList.Clear();
		}
		return cubePool;
	}

	/// <summary>
	/// Makes a cube at a board position, with its scene object at its tile's place
	/// </summary>
	public GenericCube SpawnCube(CubeType type, Vector2 positionInBoard)
	{
		GenericCube cube = new GenericCube();
		cube.Type = type;
		cube.PositionInBoard = positionInBoard;

		SpawnPool pool = GetCubePool();
		Transform sceneObject = pool.Spawn(cubePrefabs[(int)type], cube.PositionInScene, Quaternion.identity);
		sceneObject.parent = pool.transform;
		sceneObject.localScale = Vector3.one;
		sceneObject.localPosition = cube.PositionInScene;
		sceneObject.GetComponentInChildren<tk2dSprite>().renderer.enabled = true;
		sceneObject.GetComponent<CubeAnim>().pool = pool;
		cube.SceneObject = sceneObject;

		cubeList.Add(cube);
		return cube;
	}

	/// <summary>
	/// Makes a cube and puts it in its layer of the tile
	/// </summary>
	public GenericCube SpawnCubeInTile(CubeType type, GenericBoardTileData tile)
	{
		GenericCube cube = SpawnCube(type, tile.PositionInBoard);
		tile.LayerCubeData[GetLayer(type)] = cube;
		return cube;
	}

	/// <summary>
	/// Makes a cube for a tile that comes out of a portal: its scene object starts offsetY above the tile
	/// </summary>
	public GenericCube SpawnCubeInTileForPortal(CubeType type, NormalBoardTile tile, int offsetY)
	{
		GenericCube cube = SpawnCubeInTile(type, tile);
		cube.SceneObject.localPosition = cube.PositionInScene + new Vector3(0, offsetY, 0);
		return cube;
	}

	/// <summary>
	/// Makes a cube that drops in to a board position: its scene object starts height above the tile,
	/// hidden until it falls into the board (the board shows it)
	/// </summary>
	public GenericCube SpawnCubeForDrop(CubeType type, Vector2 positionInBoard, float height)
	{
		GenericCube cube = SpawnCube(type, positionInBoard);
		cube.SceneObject.localPosition = cube.PositionInScene + new Vector3(0, height, 0);
		cube.SceneObject.GetComponentInChildren<tk2dSprite>().renderer.enabled = false;
		return cube;
	}

	/// <summary>
	/// Gives the cube's scene object back to the pool; the cube has none afterwards
	/// </summary>
	public void DeSpawnCube(GenericCube cube)
	{
		if (cube == null)
			return;

		cubeList.Remove(cube);
		if (cube.SceneObject != null)
		{
			cube.SceneObject.GetComponent<CubeAnim>().Despawn();
		}
		cube.SceneObject = null;
	}

	public void SetAnimState(ANIM_STATE state, GenericCube cube)
	{
		if (cube != null && cube.SceneObject != null)
		{
			cube.SceneObject.GetComponent<CubeAnim>().SetAnimState(state, true);
		}
	}

	public void SetAllAnimState(ANIM_STATE state)
	{
		foreach (GenericCube cube in cubeList)
		{
			if (cube.SceneObject != null)
			{
				cube.SceneObject.GetComponent<CubeAnim>().SetAnimState(state, false);
			}
		}
	}

	/// <summary>
	/// A coloured bomb's fruit (AppleHBomb, AppleVBomb, AppleSurroundBomb -> Apple); other types stay
	/// </summary>
	public static CubeType ChangeBombTypeToNormal(CubeType type)
	{
		if (type >= CubeType.AppleHBomb && type <= CubeType.MangoSurroundBomb)
		{
			return (CubeType)(((int)type - (int)CubeType.AppleHBomb) % 7);
		}
		return type;
	}

	/// <summary>
	/// Both types are of one colour (a fruit or a bomb of it)
	/// </summary>
	public static bool CheckBombSameType(CubeType type1, CubeType type2)
	{
		return ChangeBombTypeToNormal(type1) == ChangeBombTypeToNormal(type2);
	}
}
